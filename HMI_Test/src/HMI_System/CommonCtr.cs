/*
 * Stores the editable state of one designed control apart from the WinForms control it describes,
 * so the state can be captured from a live control and reapplied to a new one. CreateProperties
 * copies colors, font, text, size and, unless the type name is "FORM", location from a control,
 * then tracks its moves and resizes. LoadProperties pushes the stored values onto a control and
 * starts the same tracking. Until either runs, the attached control is null and the property
 * setters only store their value. eventsCode maps event names to the code written for them and is
 * filled by the derived controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace HMI_System
{
    public class CommonCtr
    {
        private string text = null;
        private Point location;
        private Size size;
        /// <summary>
        /// Type name given by the derived constructor; the value "FORM" switches off location
        /// handling in CreateProperties and LoadProperties.
        /// </summary>
        private string type = null;        
        [NonSerialized]
        private Control control;        
        private string name = null;
        private Color backColor;
        private Color foreColor;
        private Font font;
        private string variable = string.Empty;
        private string variableValue = string.Empty;
        private bool visible = true;
        
        /// <summary>
        /// Created empty in the constructor; keys are event names, such as those set through the
        /// derived Events properties, and values are code text, empty until written.
        /// </summary>
        public Dictionary<string, string> eventsCode;


        public CommonCtr(string name)
        {            
            this.type = name;
            this.eventsCode = new Dictionary<string, string>();            
        }

        [Category("Variable")]
        [Description("The control will be linked with the selected variable")]
        [Browsable(true)]
        [TypeConverter(typeof(VariableConverter))]
        [DefaultValue("")]
        [DisplayName("Linked Variable")]
        public virtual string Variable
        {
            get
            {
                return variable;
            }
            set
            {
                variable = value;
            }
        }

        [DefaultValue("")]
        [Description("Sets value to set in the variable linked with this control")]
        [Category("Variable")]
        [Browsable(true)]        
        [DisplayName("Variable value")]
        public virtual string VariableValue
        {
            get
            {
                return variableValue;
            }
            set
            {
                variableValue = value;
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }
        }
        public void SetName(string n)
        {
            name = n;
        }
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        public Point Location
        {
            get
            {
                return this.location;
            }
        }
        public Size Size
        {
            get
            {
                return this.size;
            }
        }
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
                // The value reaches the live control only once one is attached; before that it
                // waits for LoadProperties to apply it.
                if (control != null)
                {
                    control.Font = font;
                }
            }
        }
        public Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                this.foreColor = value;
                if (control != null)
                {
                    control.ForeColor = foreColor;
                }
            }
        }
        public Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                this.backColor = value;
                if (control != null)
                {
                    control.BackColor = backColor;
                }
            }
        }
        
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                if (control != null)
                {
                    control.Text = value;
                }
            }
        }       
        
        /// <summary>
        /// Unlike the other appearance setters, this one only stores the flag and does not touch
        /// the attached control.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }

        /// <summary>
        /// Inserts or replaces the code for an event name, so calling it twice for "Click" leaves
        /// only the second code.
        /// </summary>
        public void CodeEvents(string ev, string code)
        {
            if (eventsCode.ContainsKey(ev))
            {
                eventsCode[ev] = code;
            }
            else
            {
                eventsCode.Add(ev, code);
            }
        }

        [Browsable(false)]
        public Control Control
        {
            get
            {
                return this.control;
            }
            set
            {
                control = value;                
            }
        }

        /// <summary>
        /// Subscribed in CreateProperties and LoadProperties so the stored size follows the control
        /// whenever it is resized.
        /// </summary>
        private void control_SizeChanged(object sender, EventArgs e)
        {
            this.size = ((Control)sender).Size;
        }

        private void control_LocationChanged(object sender, EventArgs e)
        {
            this.location = ((Control)sender).Location;
        }

        public void SetSize(Size size)
        {
            this.size = size;
        }        
        
        public void SetLocation(Point location)
        {
            this.location = location;
        }        

        public virtual void CreateProperties(Control ctr)
        {
            // The control is kept so later setters can reach it; a null control throws at the
            // first property read below.
            this.control = ctr;
            backColor = ctr.BackColor;
            foreColor = ctr.ForeColor;
            font = ctr.Font;
            text = ctr.Text;
            // Forms skip location, so their position is neither read from nor written to the form
            // by this class.
            if (type != "FORM")
            {
                location = ctr.Location;
            }            
            size = ctr.Size;           
            
            //actualizar propiedades
            control.LocationChanged += control_LocationChanged;
            control.SizeChanged += control_SizeChanged;
            
        }

        /// <summary>
        /// A null control is ignored, leaving all stored values and the previously attached control
        /// in place.
        /// </summary>
        public virtual void LoadProperties(Control ctr)
        {
            if (ctr != null)
            {
                control = ctr;
                control.BackColor = backColor;
                control.ForeColor = foreColor;
                control.Font = font;
                control.Text = text;
                if (type != "FORM")
                {
                    control.Location = this.location;
                }                
                control.Size = this.size;
                
                //actualizar propiedades
                control.LocationChanged += control_LocationChanged;
                control.SizeChanged += control_SizeChanged;
                
            }
        }
    }
}
