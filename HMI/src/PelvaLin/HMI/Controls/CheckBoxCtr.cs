using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{

    /// <summary>
    /// Functionalities
    /// </summary>
    public class CheckBoxCtr : CommonCtr
    {
        #region Private members

        /// <summary>
        /// Text alignment
        /// </summary>
        private System.Drawing.ContentAlignment textAlligment;
        /// <summary>
        /// This mirrors CheckBox.Checked so LoadProperties can restore the checked state.
        /// </summary>
        private bool check;
        #endregion
        #region Delegates

        /// <summary>
        /// delegate to  ChangeEvent event
        /// </summary>
        public delegate void CheckChangedHandler(string eventName);

        /// <summary>
        /// Event to notify changes of the events mode
        /// </summary>
        [field: NonSerialized]
        public event CheckChangedHandler ChangeEvent;


        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckBoxCtr()
            : base("Checkbox")
        {
            // Assigning the field rather than the Events property adds no eventsCode entry and
            // raises no ChangeEvent during construction.
            events = EvenType.None;
        }

        /// <summary>
        /// The property is hidden from the property grid. Get and set only forward to the base
        /// member.
        /// </summary>
        [Browsable(false)]
        public override string VariableValue
        { 
          get { 
            return base.VariableValue;
           }
          set {
            base.VariableValue = value;
          }
        }

        /// <summary>
        /// Notifies a change of the events mode
        /// </summary>
        #region notification methods
        public void OnChangeEvent(string ev)
        {
            // With no subscribers ChangeEvent is null, and invoking it would throw.
            if (ChangeEvent != null)
            {
                ChangeEvent(ev);
            }
        }
        #endregion

        /// <summary>
        /// Events mode
        /// </summary>
        public enum EvenType
        {
            /// <summary>
            /// No events.
            /// </summary>
            None,
            /// <summary>
            /// Changed mode.
            /// </summary>
            CheckedChanged,

            /// <summary>
            /// Check mode.
            /// </summary>
            Click,

        }

        /// <summary>
        /// Events
        /// </summary>
        private EvenType events;

        /// <summary>
        /// Events mode set/get
        /// </summary>
        public EvenType Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // Each name ("None", "CheckedChanged", "Click") is added once with an empty code,
                // so an existing code survives reassignment. ChangeEvent is raised on every set.
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                OnChangeEvent(events.ToString());
            }

        }

        /// <summary>
        /// Sets the events mode, as the Events setter does
        /// </summary>
        public void SetEvents(EvenType ev)
        {
            Events = ev;
        }

        /// <summary>
        /// Text alignment set/get
        /// </summary>
        public System.Drawing.ContentAlignment TextAllignment
        {
            get
            {
                return textAlligment;
            }
            set
            {
                // Control must be a CheckBox, or this cast throws after the field has already
                // changed.
                textAlligment = value;
                ((CheckBox)Control).TextAlign = textAlligment;
            }
        }

        /// <summary>
        /// Check status
        /// </summary>
        public bool Checked
        {
            get
            {
                return this.check;
            }
            set
            {
                // Changing CheckBox.Checked raises the control's CheckedChanged event, so any
                // handlers on the control also run.
                this.check = value;
                ((CheckBox)Control).Checked = value;
            }
        }

        /// <summary>
        /// Specifies all properties of a control.
        /// </summary>
        /// <param name="ctr">the control.</param>
        public override void CreateProperties(Control ctr)
        {

            // Alignment and checked state are captured from the control so that LoadProperties can
            // apply them back.
            this.textAlligment = ((CheckBox)ctr).TextAlign;
             this.check = ((CheckBox)ctr).Checked;
            base.CreateProperties(ctr);
        }

        /// <summary>
        /// Specifies all properties of a control.
        /// </summary>
        /// <param name="ctr">the control.</param>
        public override void LoadProperties(Control ctr)
        {
            ((CheckBox)ctr).TextAlign = this.textAlligment;
            ((CheckBox)ctr).Checked = this.check;
            base.LoadProperties(ctr);
        }
    }
}
