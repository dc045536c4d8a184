/*
 * Wraps a Windows Forms RichTextBox as an HMI designer element built on CommonCtr. The border
 * style lives in a field that mirrors the live control: CreateProperties copies it from a control,
 * LoadProperties writes it back, and the BorderStyle setter pushes it at once. Choosing an event
 * through Events adds an empty code slot to the inherited eventsCode dictionary and tells
 * ChangeEvent subscribers the event's name. The variable-binding properties pass straight to the
 * base but are hidden from the property grid.
 */
using System;
using System.Windows.Forms;
using Lorrerix.PLCEngine;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{
    public class RichTextBoxCtr : CommonCtr
    {
        /// <summary>
        /// Listeners get these names as strings through ToString, and the same strings are the keys
        /// into eventsCode.
        /// </summary>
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
        /// The field target keeps the event's backing delegate, and so every subscriber, out of
        /// serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event ChangeDelegator ChangeEvent;

        private BorderStyle borderStyle;
        private EventType events;

        public RichTextBoxCtr()
            : base("IHMIControl.RichTextbox")
        {
            events = EventType.None;
        }

        public void OnChangeEvent(string ev)

        {
            // With no subscriber the call does nothing.
            if (ChangeEvent != null)
                ChangeEvent(ev);

        }
        /// <summary>
        /// Hidden from the property grid; reads and writes go straight to CommonCtr.
        /// </summary>
        [BrowsableAttribute(false)]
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
        [BrowsableAttribute(false)]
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

        public EventType Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // An existing key is left alone, so reselecting an event keeps code already
                // written for it; choosing None also gets a slot.
                if (!eventsCode.ContainsKey(events.ToString())) {
                  eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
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
                // Casts Control to RichTextBox, so the setter throws InvalidCastException if the
                // base holds another control type.
                borderStyle = value;
                ((RichTextBox)Control).BorderStyle = borderStyle;
            }
        }

        public override void CreateProperties(Control ctr)
        {
            // The control's value is read before base.CreateProperties runs, so the field matches
            // the designer control.
            borderStyle = ((RichTextBox)ctr).BorderStyle;
            base.CreateProperties(ctr);
        }

        public override void LoadProperties(Control ctr)
        {
            ((RichTextBox)ctr).BorderStyle = borderStyle;
            base.LoadProperties(ctr);
        }
        
    }
    
}
