/*
 * Describes a designed form under the type name "FORM", adding window settings and a background
 * picture path to the common settings. CreateProperties reads the window settings from a live Form
 * before the base captures colors, font, text and size. LoadProperties writes those settings back
 * before the base reapplies its values; because the type name is "FORM", the base never moves the
 * form. Picture, ControlBox, MaximizeBox, MinimizeBox and FormBorderStyle also update an attached
 * form at once, while the other setters only store their value. Events records the event name in
 * eventsCode and raises ChangeEvent.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace HMI_System
{    
    #region Form

    public class FormCtr : CommonCtr
    {
        #region HMI Manager events
        [NonSerialized]
        private FormChangeHandler change;
        public delegate void FormChangeHandler(string eventName);
        public event FormChangeHandler ChangeEvent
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

        private FormEvent events;

        public enum FormEvent
        {
            None,
            Click,
            DblClick,
            FormClosing,
            Global,
            KeyDown,
            Load
        }

        public FormEvent Events
        {
            get
            {
                return events;
            }
            // Setting Load, for example, adds "Load" with empty code only if it is absent, so code
            // already written for it survives, then notifies subscribers with "Load".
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

        /// <summary>
        /// Both variable properties are hidden from the property grid for forms while still storing
        /// their values in the base.
        /// </summary>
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

        private string backgrounImage = null;
        private bool controlBox = false;
        private bool maximizeBox = false;
        private bool minimizeBox = false;
        private double opacity = 0.0;
        private bool startUpPage = false;
        private FormStartPosition startPos;
        private FormBorderStyle border;
        private FormWindowState state;
        private bool topMost = false;
        /// <summary>
        /// This field is separate from the base class's location field, and its property hides the
        /// base Location; the base skips location for forms, so this value is only stored and read
        /// here.
        /// </summary>
        private Point location;

        public FormCtr()
            : base("FORM")
        { 
            events = FormEvent.None;
        }

        public string Picture
        {
            get
            {
                return backgrounImage;
            }
            set
            {
                backgrounImage = value;
                try
                {
                    if (this.Control != null)
                    {
                        // The new image is assigned first, and only then is the previous one
                        // disposed.
                        Image old = ((Form)this.Control).BackgroundImage;
                        ((Form)this.Control).BackgroundImage = Image.FromFile(backgrounImage);
                        if (old != null)
                            old.Dispose();
                    }
                }
                catch
                {
                    // Any load failure, such as a missing file, an unreadable image or an empty
                    // path, clears the form's picture while the path stays stored.
                    if (this.Control != null)
                    {
                        ((Form)this.Control).BackgroundImage = null;
                    }
                }
            }
        }

        public bool ControlBox
        {
            get
            {
                return controlBox;
            }
            set
            {
                controlBox = value;
                // The attached control must be a Form, or the cast throws.
                if (this.Control != null)
                {
                    ((Form)this.Control).ControlBox = controlBox;
                }
            }
        }

        public bool MaximizeBox
        {
            get
            {
                return maximizeBox;
            }
            set
            {
                maximizeBox = value;
                if (this.Control != null)
                {
                    ((Form)this.Control).MaximizeBox = maximizeBox;
                }
            }
        }

        public bool MinimizeBox
        {
            get
            {
                return minimizeBox;
            }
            set
            {
                minimizeBox = value;
                if (this.Control != null)
                {
                    ((Form)this.Control).MinimizeBox = minimizeBox;
                }

            }
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        public bool TopMost
        {
            get
            {
                return topMost;
            }
            set
            {
                topMost = value;
            }
        }       

        public FormStartPosition FormStartPosition
        {
            get
            {
                return startPos;
            }
            set
            {
                startPos = value;
            }
        }

        public FormBorderStyle FormBorderStyle
        {
            get
            {
                return border;
            }
            set
            {
                border = value;
                if (this.Control != null)
                {
                    ((Form)this.Control).FormBorderStyle = border;
                }
            }
        }

        public FormWindowState FormWindowsState
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        [Description("Sets if this form will be opened by default. Only one is allowed in the same project.")]
        [DisplayName("StartUpPage")]
        public bool StartUpPage
        {
            get
            {
                return startUpPage;
            }
            set
            {
                startUpPage = value;
            }
        }

        public Point Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }      
               
        /// <summary>
        /// Starts with an empty picture path and a Maximized window state whatever the form
        /// currently shows, and copies the box, start position and border settings. It then lets
        /// the base capture the shared values and attach tracking.
        /// </summary>
        public override void CreateProperties(Control ctr)
        {
            backgrounImage = string.Empty;
            controlBox = ((Form)ctr).ControlBox;
            maximizeBox = ((Form)ctr).MaximizeBox;
            minimizeBox = ((Form)ctr).MinimizeBox;            
            startPos = ((Form)ctr).StartPosition;
            border = ((Form)ctr).FormBorderStyle;
            state = FormWindowState.Maximized;
            base.CreateProperties(ctr);
        }

        /// <summary>
        /// A null ctr throws at the first assignment below, before the base's null check is
        /// reached.
        /// </summary>
        public override void LoadProperties(Control ctr)
        {
            ((Form)ctr).ControlBox = this.controlBox;
            ((Form)ctr).MaximizeBox = this.maximizeBox;
            ((Form)ctr).MinimizeBox = this.minimizeBox;            
            ((Form)ctr).StartPosition = this.startPos;
            ((Form)ctr).FormBorderStyle = this.border;
            try
            {
                // Null or empty paths skip loading; any failure while loading a file is swallowed,
                // leaving the form with whatever background it had.
                if (this.backgrounImage != null && this.backgrounImage != string.Empty)
                {
                    ((Form)ctr).BackgroundImage = Image.FromFile(this.backgrounImage);
                }
            }
            catch { }
            // The base runs last and writes colors, font, text and size; location is skipped
            // because the type name is "FORM".
            base.LoadProperties(ctr);
        }

    }
    #endregion
}
