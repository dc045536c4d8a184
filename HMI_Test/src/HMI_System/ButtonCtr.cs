using System;
using System.Windows.Forms;

namespace HMI_System
{
    /// <summary>
    /// Functionalities
    /// </summary>
    public class ButtonCtr : CommonCtr
    {
        #region Private members

        /// <summary>
        /// Image location
        /// </summary>
        private String image;

        /// <summary>
        /// Text alignment inside button
        /// </summary>
        private System.Drawing.ContentAlignment textAlligment;
        #endregion
        #region Delegates

        /// <summary>
        /// delegate to  ChangeEvent event
        /// </summary>
        public delegate void ChangeHandler(string eventName);

        /// <summary>
        /// Event to notify changes of the events mode
        /// </summary>
        public event ChangeHandler ChangeEvent;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ButtonCtr()
            : base("Button")
        {
            // Assigning the field rather than the Events property adds no eventsCode entry and
            // raises no ChangeEvent during construction.
            events = ButtonEvents.None;
        }

        #region notification methods

        /// <summary>
        /// Notifies a change of the events mode
        /// </summary>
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
        public enum ButtonEvents
        {
            /// <summary>
            /// No events.
            /// </summary>
            None,
            /// <summary>
            /// Click.
            /// </summary>
            Click,
        }

        /// <summary>
        /// Events mode -> event
        /// </summary>
        private ButtonEvents events;

        /// <summary>
        /// Events mode set/get
        /// </summary>
        public ButtonEvents Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // A mode name is added only once, with an empty code. Setting Click twice leaves
                // one "Click" key and keeps any code already stored. ChangeEvent is raised on
                // every set, even when the value is unchanged.
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                OnChangeEvent(events.ToString());

            }
        }

        /// <summary>
        /// Text alignment inside the button set/get
        /// </summary>
        public System.Drawing.ContentAlignment TextAllignment
        {
            get
            {
                return textAlligment;
            }
            set
            {
                // Control must be a Button, or this cast throws after the field has already
                // changed.
                textAlligment = value;
                ((Button)Control).TextAlign = textAlligment;
            }
        }

        /// <summary>
        ///  Image location Set/Get
        /// </summary>
        public string Picture
        {
            get
            {
                return image;
            }
            set
            {
                // The path is kept even when loading fails. Any exception from FromFile, including
                // a missing file, a bad format, or a null or empty path, clears the image instead
                // of propagating.
                image = value;
		try
                {
                    System.Drawing.Image old = ((Button)Control).Image;
                    ((Button)Control).Image = System.Drawing.Image.FromFile(image);
                    if (old != null)
                        old.Dispose();
                }
                catch
                {
                    ((Button)Control).Image = null;
                }

            }
        }


        /// <summary>
        /// Specifies all properties of a control.
        /// </summary>
        /// <param name="ctr">the control.</param>
        public override void CreateProperties(Control ctr)
        {
            // An Image object keeps no file path, so the picture path cannot be read back from the
            // control and starts empty.
            this.textAlligment = ((Button)ctr).TextAlign;
            this.image = string.Empty;
            base.CreateProperties(ctr);
        }

        /// <summary>
        /// Specifies all properties of a control.
        /// </summary>
        /// <param name="ctr">the control.</param>
        public override void LoadProperties(Control ctr)
        {
            //Properties
            ((Button)ctr).TextAlign = this.textAlligment;
            base.LoadProperties(ctr);
            try
            {
                // A null or empty path skips loading and leaves the control's current image as it
                // is. A failed load clears the image.
                if (image != null && image != String.Empty)
                {
                    ((Button)ctr).Image = System.Drawing.Image.FromFile(image);
                }
            }
            catch
            {
                ((Button)ctr).Image = null;
            }
        }
    }
}
