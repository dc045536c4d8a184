/*
 * Holds the editable settings of a designed form: window buttons, border, start position,
 * background picture, opacity, window state, location, a startup flag and a refresh interval for
 * its controls. CreateProperties fills the fields from a live Form, and LoadProperties applies
 * part of them back to a Form. The setters for ControlBox, MaximizeBox, MinimizeBox,
 * FormBorderStyle and Picture also update the wrapped Control when one is present. Opacity,
 * TopMost, window state, location, StartUpPage and RefreshInterval are never written to a Form
 * here, and start position reaches the Form only through LoadProperties.
 */
using System;
using System.Windows.Forms;
using Lorrerix.Docking;
using InterCode;
using PLCEngine;
using System.Drawing;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{
    public class FormCtr : CommonCtr
    {
        #region PRIVATES

        private bool startUpPage;

        /// <summary>
        /// Path of the background picture file; an empty or null path means no picture is loaded.
        /// </summary>
        private string backgrounImage;
        private bool controlBox;

        /*new properties*/
        private bool maximizeBox;
        private bool minimizeBox;
        private double opacity;
        private FormStartPosition startPos;
        private FormBorderStyle border;
        private FormWindowState state;
        private bool topMost;
        private Point location;

        /// <summary>
        /// Value in milliseconds with a default of 250; the setter keeps it between 1 and 60000.
        /// </summary>
        private int refreshInterval=250;

        #endregion

        #region EVENTS
        /// <summary>
        /// Esta implementacion corresponden a codigo que puede ser
        /// introducido por el usuario
        /// </summary>
        public delegate void FormChangeHandler(string ev);
        /// <summary>
        /// Serialization skips this field, so subscribers are not stored with the form settings.
        /// </summary>
        [NonSerializedAttribute()]
        private FormChangeHandler _changeEvent;
        public event FormChangeHandler ChangeEvent
        {
            add { _changeEvent += value; }
            remove { _changeEvent -= value; }
        }

        public void OnChangeEvent(string ev)
        {
            if (_changeEvent != null)
                _changeEvent(ev);
        }


        #endregion



        public enum FormEventKind
        {
            None,Click, DblClick, FormClosing, Global,KeyDown,Load
        }
        FormEventKind events;

        public FormCtr()
            : base("AdvFormCommonCtr")
        {
            events = FormEventKind.None;

        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public FormEventKind Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // An empty code entry is added only the first time a kind such as FormClosing is
                // chosen, so code already written for that kind is kept.
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                OnChangeEvent(events.ToString());
            }
        }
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
        [System.ComponentModel.BrowsableAttribute(false)]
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
        /// <summary>
        /// Anchor and Dock are hidden from the property grid, and their values pass through to the
        /// base class unchanged.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public override AnchorStyles Anchor
        {
            get
            {
                return base.Anchor;
            }
            set
            {
                base.Anchor = value;
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                base.Dock = value;
            }
        }
        /// <summary>
        /// FileNameEditor gives this property a file-browse button in the property grid.
        /// </summary>
        [System.ComponentModel.EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Picture
        {
            get { return backgrounImage; }
            set
            {
                backgrounImage = value;
                try
                {
                    if (Control != null)
                    {
                        // The old picture is disposed before the new one loads. If the load then
                        // fails, the catch has to clear the property so that the form does not
                        // keep a disposed image.
                        if (((Form)Control).BackgroundImage != null) ((Form)Control).BackgroundImage.Dispose();
                        ((Form)Control).BackgroundImage = Image.FromFile(backgrounImage);
                    }
                }
                catch
                {
                    // Reached when the path is null or empty or the file is missing or unreadable,
                    // since Image.FromFile throws in each of these cases; the form is then left
                    // with no background.
                    if (Control != null)
                    {
                        ((Form)Control).BackgroundImage = null;
                    }
                }
            }
        }
        public bool ControlBox
        {
            get { return controlBox; }
            set
            {
                controlBox = value;
                if (Control != null)
                {
                    ((Form)Control).ControlBox = controlBox;
                }
            }
        }

        /* new properties*/
        public bool MaximizeBox
        {
            get
            {
                return maximizeBox;
            }
            set
            {
                maximizeBox = value;
                if (Control != null)
                {
                    ((Form)Control).MaximizeBox = maximizeBox;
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
                if(Control!=null)
                {
                    ((Form)Control).MinimizeBox=minimizeBox;
                }
            }
        }

        /// <summary>
        /// The value is only stored; the Form's own Opacity is not changed here or in
        /// LoadProperties.
        /// </summary>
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

        /// <summary>
        /// The value is only stored and is never applied to the Form by this class.
        /// </summary>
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
                if(Control!=null)
                {
                    ((Form)Control).FormBorderStyle = border;
                }
            }
        }

        /// <summary>
        /// The value is only stored; CreateProperties sets it to Maximized, and LoadProperties does
        /// not apply it.
        /// </summary>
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

        /// <summary>
        /// Only the flag is kept here; nothing in this class checks how many forms have it set.
        /// </summary>
        [DisplayName("StartUpPage")]
        [Description("Sets if this form will be opened by default. Only one is allowed in the same project.")]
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

        /// <summary>
        /// The value is only stored and is not applied to the Form here or in LoadProperties.
        /// </summary>
        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        [DisplayName("Refresh Interval")]
        [Description("Time interval to refresh controls (in msec.)")]
        public int RefreshInterval
        {
            get { return refreshInterval; }
            set
            {
                refreshInterval = value;
                // Out-of-range values are clamped instead of rejected: 0 becomes 1 and 90000
                // becomes 60000.
                if (refreshInterval < 1)
                    refreshInterval = 1;
                if (refreshInterval > 60000)
                    refreshInterval = 60000;
            }
        }
        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            // The picture path is not read from the form, so a freshly captured form starts with
            // no picture.
            backgrounImage = string.Empty;
            controlBox = ((Form)ctr).ControlBox;

            maximizeBox = ((Form)ctr).MaximizeBox;
            minimizeBox = ((Form)ctr).MinimizeBox;
            startPos = ((Form)ctr).StartPosition;
            border = ((Form)ctr).FormBorderStyle;
            opacity = ((Form)ctr).Opacity;
            // Set to Maximized instead of being read from the form's current state.
            state = FormWindowState.Maximized;
            base.CreateProperties(ctr);

        }
        /// <summary>
        /// Applies the window buttons, start position, border and picture; opacity, TopMost, window
        /// state and location are not applied.
        /// </summary>
        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            ((Form)ctr).ControlBox = controlBox;

            ((Form)ctr).MaximizeBox = maximizeBox;
            ((Form)ctr).MinimizeBox = minimizeBox;
            ((Form)ctr).StartPosition = startPos;
            ((Form)ctr).FormBorderStyle = border;
            try
            {
                // A null or empty path leaves the current background untouched. A failed load is
                // swallowed so that the base properties still load, and unlike the Picture setter
                // this path does not dispose any earlier image.
                if (backgrounImage != null && backgrounImage != string.Empty)
                    ((Form)ctr).BackgroundImage = Image.FromFile(backgrounImage);
            }
            catch { }
            base.LoadProperties(ctr);
        }

    }
}
