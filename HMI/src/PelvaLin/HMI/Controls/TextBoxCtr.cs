/*
 * Wraps a Windows Forms TextBox as an HMI designer element on CommonCtr. Border style, Multiline
 * and ScrollBars live in fields that mirror the control: CreateProperties captures them and the
 * text from a control, LoadProperties applies them back, and each setter pushes its value onto
 * Control at once. Choosing an event through Events adds an empty code entry to eventsCode when
 * none exists and raises ChangeEvent with the event's name. Unlike the rich text element, Variable
 * and VariableValue stay visible in the property grid.
 */
using System;
using System.Windows.Forms;
using Lorrerix.PLCEngine;

namespace PelvaLin.HMI.Controls
{
    public class TextBoxCtr : CommonCtr
    {
        public enum EventType
        {
            None,
            Click,
            DblClick,
            KeyDown,
            TextChanged
        };

        public delegate void ChangeDelegator(string ev);
        /// <summary>
        /// The field target keeps subscribers out of serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event ChangeDelegator ChangeEvent;

        private BorderStyle borderStyle;
        private EventType events;
        /// <summary>
        /// These defaults match a new TextBox until CreateProperties overwrites them from a real
        /// control.
        /// </summary>
        private bool multiline = false;
        private ScrollBars scrollBars = ScrollBars.None;

        public TextBoxCtr()
            : base("IHMIControl.Text")
        {
            events = EventType.None;
        }

        public void OnChangeEvent(string ev)
        {
            if (ChangeEvent != null)
                ChangeEvent(ev);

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
                // Code already stored for the event is never overwritten; only a missing key gets
                // an empty entry.
                if (!eventsCode.ContainsKey(events.ToString())) {
                  eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
            }
        }

        public bool Multiline
        {
            get
            {
                return multiline;
            }
            set
            {
                // Stored first, then forwarded to Control, which must be a TextBox for the cast to
                // succeed.
                multiline = value;
                ((TextBox)Control).Multiline = multiline;

            }
        }

        public ScrollBars ScrollBars
        {
            get
            {
                return scrollBars;
            }
            set
            {
                scrollBars = value;
                ((TextBox)Control).ScrollBars = scrollBars;
            }
        }

        public BorderStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }
            set
            {
                borderStyle = value;
                ((TextBox)Control).BorderStyle = borderStyle;
            }
        }

        public override void CreateProperties(Control ctr)
        {
            borderStyle = ((TextBox)ctr).BorderStyle;
            multiline = ((TextBox)ctr).Multiline;
            scrollBars = ((TextBox)ctr).ScrollBars;
            base.CreateProperties(ctr);
            // Copied after the base call, so whatever base.CreateProperties leaves in Text is
            // replaced by the control's text.
            Text = ((TextBox)ctr).Text;
            
        }

        /// <summary>
        /// Applies the three stored settings before delegating; Text is not pushed back here.
        /// </summary>
        public override void LoadProperties(Control ctr)
        {
            ((TextBox)ctr).BorderStyle = borderStyle;
            ((TextBox)ctr).Multiline = multiline;
            ((TextBox)ctr).ScrollBars = scrollBars;
            base.LoadProperties(ctr);
        }
        
    }
    
}
