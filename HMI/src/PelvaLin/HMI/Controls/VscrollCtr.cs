/*
 * Wraps a WinForms VScrollBar held in the base control and mirrors its Maximum, Minimum and Value
 * in its own fields. CreateProperties copies a bar's values into the fields, and LoadProperties
 * writes them back onto a bar. Between those calls the property setters push each change straight
 * to the live bar. Setting Events registers the chosen kind and raises ChangeEvent with the kind's
 * name.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Lorrerix.Docking;

namespace PelvaLin.HMI.Controls
{
    public class VscrollCtr : CommonCtr
    {
        public delegate void ScrollChangeHandler(string ev);

        int maximun;
        int minimun;
        int value;

        public enum ScrollEventKind
        {
            None,
            Scroll 
        }
        /// <summary>
        /// The attribute targets the compiler-made delegate field, so subscribed handlers are left
        /// out when the control is serialized.
        /// </summary>
        [field: NonSerialized]
        public event ScrollChangeHandler ChangeEvent;
        private ScrollEventKind events;
        public VscrollCtr()
            : base("PelvaLin.HMI.Controls.VscrollCtr")
        {
            this.events = VscrollCtr.ScrollEventKind.None;
        }
        /// <summary>
        /// Nothing happens when no handler is subscribed.
        /// </summary>
        public void OnChangeEvent(string ev)
        {
            if (ChangeEvent != null) ChangeEvent(ev);
        }
       
        /// <summary>
        /// Hidden from the property grid; reading and writing pass straight to the base.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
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
        public ScrollEventKind Events
        {
            get
            {
                return this.events;
            }
            set
            {
                this.events = value;
                // An entry is added, with empty code, only when the kind's name is missing, so
                // code already stored for that kind is kept.
                if (!eventsCode.ContainsKey(this.events.ToString()))
                    eventsCode.Add(this.events.ToString(), System.String.Empty);
                this.OnChangeEvent(this.events.ToString());
            }
        }

        public int Maximun
        {
            get
            {
                return maximun;
            }
            set
            {
                this.maximun = value;
                ((VScrollBar)this.Control).Maximum = maximun;
                // The bar moves its position into the new range; the stored value follows it.
                this.value = ((VScrollBar)this.Control).Value;
            }
        }

        public int Minimun
        {
            get
            {
                return minimun;
            }
            set
            {
                this.minimun = value;
                ((VScrollBar)this.Control).Minimum = minimun;
                this.value = ((VScrollBar)this.Control).Value;
            }
        }

        public int Value
        {
            get
            {
                return this.value;
            }
            set
            {
                ((VScrollBar)this.Control).Value = value;
                this.value = value;
            }
        }



        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            // Reads the bar's current settings into the fields that the properties and
            // LoadProperties use.
            maximun = ((VScrollBar)ctr).Maximum;
            minimun = ((VScrollBar)ctr).Minimum;
            value= ((VScrollBar)ctr).Value;
            base.CreateProperties(ctr);
        }

        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            ((VScrollBar)ctr).Maximum= maximun;
            ((VScrollBar)ctr).Minimum= minimun;
            ((VScrollBar)ctr).Value = value;
            base.LoadProperties(ctr);
        }
    }
}
