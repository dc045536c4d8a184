/*
 * Wraps a DigitalDisplay control with a settings object that holds its character count, left or
 * right alignment and two background colours, so they can be edited as properties apart from the
 * live control. CreateProperties copies these values out of a control into the fields, and
 * LoadProperties writes the fields back into a control. Each setter also pushes its new value
 * straight into the wrapped Control. Choosing an event kind registers an empty code entry under
 * its name and raises ChangeEvent with that name.
 */
using System;
using System.Windows.Forms;
using Lorrerix.Docking;
using InterCode;
using PLCEngine;
using DigDisplay;
using System.Drawing;

namespace PelvaLin.HMI.Controls
{
    public class DDisplayCtr : CommonCtr
    {
        private int numDigits;
        private int textAlligment;
        private Color backcolor1;
        private Color backcolor2;
        public delegate void DisplayChangeHandler(string ev);
        /// <summary>
        /// The attribute makes serialization skip the subscriber list, so handlers are not stored
        /// along with the settings.
        /// </summary>
        [NonSerializedAttribute()]
        private DisplayChangeHandler _changeEvent;
        public event DisplayChangeHandler ChangeEvent
        {
            add { _changeEvent += value; }
            remove { _changeEvent -= value; }
        }
        public void OnChangeEvent(string ev)
        {
            if (_changeEvent != null)
                _changeEvent(ev);
        }
        public enum DisplayEventKind
        {
            None, Click
        }
        DisplayEventKind events;

        public DDisplayCtr() : base("DDisplayControl")
        {
            events = DisplayEventKind.None;
        }
        /// <summary>
        /// Browsable(false) hides this from the property grid, and get and set pass straight
        /// through to the base class.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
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
        /// <summary>
        /// Hidden from the property grid, because the display's own colours are set through
        /// BackColor1 and BackColor2.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        /// <summary>
        /// The setter casts Control to DigitalDisplay on every set, so the wrapped control must be
        /// in place before it is assigned, and the same holds for BackColor2, NumCharacters and
        /// TextAllignment.
        /// </summary>
        public Color BackColor1
        {
            get { return backcolor1; }
            set
            {
                backcolor1 = value;
                ((DigitalDisplay)Control).BackColor_1 = backcolor1;
            }
        }
        public Color BackColor2
        {
            get { return backcolor2; }
            set
            {
                backcolor2 = value;
                ((DigitalDisplay)Control).BackColor_2 = backcolor2;
            }
        }
        public int NumCharacters
        {
            get { return numDigits; }
            set 
            {
                numDigits = value;
                ((DigitalDisplay)Control).TotalCharCount = numDigits;
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public DisplayEventKind Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // An empty code entry is added only the first time a kind is chosen, so choosing
                // Click again keeps whatever code is already stored under "Click".
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                // Raised on every set, even when the kind has not changed.
                OnChangeEvent(events.ToString());
            }
        }
        /// <summary>
        /// Stores 0 for left alignment and 1 for right alignment.
        /// </summary>
        public int TextAllignment
        {
            get
            {
                return textAlligment;
            }
            set
            {
                textAlligment = value;
                // Any other number is reset through the property itself. Setting 5 first stores 5,
                // then the nested set of 0 stores 0 and aligns the display left.
                if (textAlligment == 0)
                    ((DigitalDisplay)Control).TextAlignment = DigitalDisplay.Alignment.Left;
                else if (textAlligment == 1)
                    ((DigitalDisplay)Control).TextAlignment = DigitalDisplay.Alignment.Right;
                else TextAllignment=0;
            }
        }
        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            // Reads the live control's state into the fields before the base class records its own
            // properties.
            numDigits = ((DigitalDisplay)ctr).TotalCharCount;
            // Any alignment other than Left is recorded as 1.
            if (((DigitalDisplay)ctr).TextAlignment == DigitalDisplay.Alignment.Left)
                textAlligment = 0;
            else textAlligment = 1;
            backcolor1 = ((DigitalDisplay)ctr).BackColor_1;
            backcolor2 = ((DigitalDisplay)ctr).BackColor_2;
            base.CreateProperties(ctr);
        }
        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            ((DigitalDisplay)ctr).TotalCharCount = numDigits;
            ((DigitalDisplay)ctr).BackColor_1 = backcolor1;
            ((DigitalDisplay)ctr).BackColor_2 = backcolor2;
            // Any stored value other than 0 aligns right, which matches how CreateProperties maps
            // alignments.
            if (textAlligment == 0)
                ((DigitalDisplay)ctr).TextAlignment = DigitalDisplay.Alignment.Left;
            else ((DigitalDisplay)ctr).TextAlignment = DigitalDisplay.Alignment.Right;
            base.LoadProperties(ctr);
        }
        
    }

}
