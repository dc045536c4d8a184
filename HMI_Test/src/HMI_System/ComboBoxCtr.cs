/*
 * Holds the design-time settings of a combo box under the type name "COMBO BOX": the item list,
 * the chosen event, and the colors, text and geometry inherited from CommonCtr. Setting Events
 * adds the event name to eventsCode with empty code when the name is new, keeping any code already
 * written. It then raises ChangeEvent with that name. The linked-variable properties are
 * overridden only to hide them from the property grid.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
namespace HMI_System
{
    #region Combo Box

    public class ComboBoxCtr : CommonCtr
    {
        private string[] items;

        #region HMI Manager events
        [NonSerialized]
        private ComboBoxChangeHandler change;
        public delegate void ComboBoxChangeHandler(string eventName);
        public event ComboBoxChangeHandler ChangeEvent
        {
            add
            {
                change += value;
            }
            remove
            {
                change -= value;
            }
        }

        /// <summary>
        /// With no subscribers the delegate is null and the call does nothing; each subscriber
        /// receives the event name as a string.
        /// </summary>
        public void OnChangeEvent(string ev)
        {
            if (change != null)
            {
                change(ev);
            }
        }
        #endregion

        private ComboBoxEvent events;

        public enum ComboBoxEvent
        {
            None,            
            Click,
            SelectedIndexChanged
        }


        public ComboBoxCtr()
            : base("COMBO BOX")
        {
            events = ComboBoxEvent.None;
        }

        [Browsable(false)]
        public override string VariableValue
        {
            get
            {
                return base.VariableValue;
            }
            set
            {
                base.VariableValue = value;
            }
        }

        [Browsable(false)]
        public override string Variable
        {
            get
            {
                return base.Variable;
            }
            set
            {
                base.Variable = value;
            }
        }      

        public ComboBoxEvent Events
        {
            get
            {
                return events;
            }
            // For example, choosing SelectedIndexChanged twice adds the key once with empty code;
            // the second time the stored code is kept, but subscribers are still notified.
            set
            {
                events = value;
                if (!this.eventsCode.ContainsKey(events.ToString()))
                {
                    this.eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
            }
        }

        public string[] Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        public override void CreateProperties(Control ctr)
        {
            base.CreateProperties(ctr);
        }

        public override void LoadProperties(Control ctr)
        {
            base.LoadProperties(ctr);
        }

    }
    #endregion
}
