/*
 * Wraps a WinForms RadioButton held by the base class, keeping its text alignment and checked
 * state in fields so they can be read from one control and applied to another. CreateProperties
 * copies the control's values into the fields, and LoadProperties writes them back to a given
 * control; both then call the base versions. The TextAllignment and Checked setters update the
 * field and then this.Control. Setting Events records the chosen event in the inherited eventsCode
 * map and raises ChangeEvent with the event's name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
namespace PelvaLin.HMI.Controls
{
    public class RadioButtonCtr : CommonCtr
    {
        public enum EventType
        {
            None = 0,
            CheckedChanged = 1,
            Click = 2
        }
        /// <summary>
        /// Handlers receive the event name as a string, for example "CheckedChanged".
        /// </summary>
        public delegate void ChangeDelegator(string ev);
        private ContentAlignment textAlligment;
        private bool check;
        /// <summary>
        /// Keeps the attached handlers out of field-based serialization of this control.
        /// </summary>
        [NonSerialized]
        private ChangeDelegator change;
        private EventType events;
        public RadioButtonCtr() : base(StringDecryptor.DecodeString(1547293))
        {
            events = EventType.None;
        }
        public event ChangeDelegator ChangeEvent
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // do not lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                change += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                change -= value;
            }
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
        public void OnChangeEvent(string ev)
        {
            // With no subscribers the call does nothing.
            if (change != null)
            {
                change(ev);
            }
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
                // An entry is added only when the name is missing, so code already stored for that
                // event is kept. For example, setting Click twice adds "Click" with an empty
                // string once, but raises "Click" both times.
                if (!eventsCode.ContainsKey(events.ToString()))
                {
                    eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
            }
        }

        public ContentAlignment TextAllignment
        {
            get
            {
                return textAlligment;
            }
            set
            {
                // The cast throws InvalidCastException if this.Control is not a RadioButton.
                textAlligment = value;
                  ((System.Windows.Forms.RadioButton)this.Control).TextAlign = textAlligment;
            }
        }

        public bool Checked
        {
            get
            {
                return check;
            }
            set
            {
                check = value;
                  ((System.Windows.Forms.RadioButton)this.Control).Checked = check;
            }
        }


        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            textAlligment =   ((System.Windows.Forms.RadioButton)ctr).TextAlign;
            check =   ((System.Windows.Forms.RadioButton)ctr).Checked;
            base.CreateProperties(ctr);

        }
        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            ((System.Windows.Forms.RadioButton)ctr).TextAlign = textAlligment;
            ((System.Windows.Forms.RadioButton)ctr).Checked = check;
            base.LoadProperties(ctr);
        }

    }
}
