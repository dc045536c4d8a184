/*
 * Describes a bar chart element built on CommonCtr with the type name "BAR CHART". Choosing a
 * value for Events first makes sure the shared eventsCode table has an entry for that event name.
 * It then notifies any ChangeEvent subscribers with the name. Capturing properties from a live
 * control and reapplying them later is left entirely to the base class.
 */
using System;
using System.Windows.Forms;
namespace PelvaLin.HMI.Controls
{
    #region Bar graph

    public class GraphCtr : CommonCtr
    {
        #region HMI Manager events
        /// <summary>
        /// The subscriber list is marked to be left out of serialization, so handlers are not
        /// stored with the control's settings.
        /// </summary>
        [NonSerialized]
        private ChangeDelegator change;
        public delegate void ChangeDelegator(string eventName);
        public event ChangeDelegator ChangeEvent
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

        public void OnChangeEvent(string ev)
        {
            if (change != null)
            {
                change(ev);
            }
        }
        #endregion

        private EventType events;

        public enum EventType
        {
            None,            
            Click            
        }
                

        public GraphCtr()
            : base("BAR CHART")
        {
            events = EventType.None;
        }

        public EventType Events
        {
            get
            {
                return events;
            }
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
