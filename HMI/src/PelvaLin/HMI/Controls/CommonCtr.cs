using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Common properties to all controls
	/// </summary>
	[Serializable()] 
	public class CommonCtr
	{
		#region General variables
		private string text;
		private Point location;
		private Size size;
		private string variable = string.Empty;
		private string variableValue = string.Empty;
		private bool visible = true;
		private string type;
		/// <summary>
		/// Not serialised; after loading saved settings, LoadProperties must reattach a live
		/// control.
		/// </summary>
		[NonSerialized()]
		private Control control;
		private string name;		
		private Color backColor;
		private Color foreColor;
		private Font font;		
		/// <summary>
		/// Maps an event name, as the subclasses' enum name strings, to its script code.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> eventsCode;
		private int order;
		private DockStyle dock;
		private AnchorStyles anchor;
		#endregion General variables

		/// <summary>
		/// Initialices the class
		/// </summary>
		/// <param name="name">Name</param>
		public CommonCtr(string name)
		{
			this.type = name;     
			eventsCode = new System.Collections.Generic.Dictionary<string, string>();   
		}					
 
		#region Properties
		/// <summary>
		/// Dock
		/// </summary>
		[DisplayName("Dock")]				
		[Description("Gets or sets which control borders are docked to its parent control and determines how a control is resized with its parent.")]                
		public virtual DockStyle Dock
		{
			get
			{
				return dock;
			}
			set
			{
				dock = value;
				// With no control attached, setters only store the value.
				if (control != null)
				{
					control.Dock = dock;
				}
			}
		}

		/// <summary>
		/// Anchor
		/// </summary>
		[Description("Gets or sets the edges of the container to which a control is bound and determines how a control is resized with its parent.")]
		[DisplayName("Anchor")]                
		public virtual AnchorStyles Anchor
		{
			get
			{
				return anchor;
			}
			set
			{
				anchor = value;
				if (control != null)
				{
					control.Anchor = anchor;
				}
			}
		}

		/// <summary>
		/// Variable which will be managed by control
		/// </summary>
		[TypeConverter(typeof(VariableConverter))]
		[Description("The control will be linked with the selected variable")]                
        [Browsable(true), DisplayName("Linked Variable"), DefaultValue(""), Category("Variable")]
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

		/// <summary>
		/// Variable value. This will be set in the linked variable
		/// </summary>
		[Browsable(true), DisplayName("Variable value"), DefaultValue(""), Category("Variable")]
		[Description("Sets value to set in the variable linked with this control")]               
		public virtual string VariableValue
		{
			get
			{
				return variableValue;
			}
			set
			{												
				this.variableValue = value;				
			}
		}

		/// <summary>
		/// Control type
		/// </summary>
		public string Type
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// Define the name to control
		/// </summary>
		/// <param name="n">Name</param>
		public void SetName(string n)
		{
			name = n;
		}

		/// <summary>
		/// Control name
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Location
		/// </summary>
		public System.Drawing.Point Location
		{
			// There is no setter; the value changes only through SetLocation or the control's
			// LocationChanged.
			get
			{
				return location;
			}
		}		

		/// <summary>
		/// Size
		/// </summary>
		public System.Drawing.Size Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
				if (control != null)
				{
					control.Size = size;
				}
			}
		}

		/// <summary>
		/// Font
		/// </summary>
		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				if (control != null)
				{
					control.Font = font;
				}
			}
		}

		/// <summary>
		/// Fore Color
		/// </summary>
		public virtual System.Drawing.Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				foreColor = value;
				if (control != null)
				{
					control.ForeColor = foreColor;
				}
			}
		}

		/// <summary>
		/// Back Color
		/// </summary>
		public virtual System.Drawing.Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
				if (control != null)
				{
					control.BackColor = backColor;
				}
			}
		}

		/// <summary>
		/// Text
		/// </summary>
		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				if (control != null)
				{
					control.Text = value;
				}
			}
		}

		/// <summary>
		/// Visible
		/// </summary>
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				// Only stored; never applied to or read from the control.
				visible = value;
			}
		}

		/// <summary>
		/// Replaces any existing code for the event.
		/// </summary>
		public void CodeEvents(string ev, string code)
		{
			if(eventsCode.ContainsKey(ev))
				eventsCode[ev] = code;
			else
				eventsCode.Add(ev, code);
		}

		[Browsable(false)]		
		public Control Control
		{
			get
			{
				return control;
			}
			set
			{
				control = value;				
			}
		}

		[Browsable(false)]		
		public int Order
		{
			get
			{
				return order;
			}
			set
			{
				order = value;
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Keeps the stored size and location in step as the control is moved or resized on the
		/// designer.
		/// </summary>
		private void control_SizeChanged(object sender, EventArgs e)
		{
			size = ((Control)sender).Size;
		}

		private void control_LocationChanged(object sender, EventArgs e)
		{
			location = ((Control)sender).Location;
		}

		/// <summary>
		/// Determines the size of the control
		/// </summary>
		/// <param name="siz">Size</param>
		public void SetSize(Size siz)
		{
			size = siz;
		}

		/// <summary>
		/// Determines the location of the control
		/// </summary>
		/// <param name="poin">Point with location inside of the control panel</param>
		public void SetLocation(Point poin)
		{					
			location = poin;
		}

		/// <summary>
		/// Create the control properties. This will override the properties to assign from the control in the form
		/// </summary>
		public virtual void CreateProperties(Control ctr)
		{
			control = ctr;
			backColor = ctr.BackColor;
			foreColor = ctr.ForeColor;
			anchor = ctr.Anchor;
			dock = ctr.Dock;
			font = ctr.Font;
			text = ctr.Text;
			// Radio buttons keep their stored location and are not moved.
			if (type != "radioButton")
			{
				location = ctr.Location;
			}
			size = ctr.Size;
			// Each call adds another pair of handlers. Repeated handlers write the same value.
			control.LocationChanged += new EventHandler(control_LocationChanged);
			control.SizeChanged += new EventHandler(control_SizeChanged);
		}

		/// <summary>
		/// Load the control properties into the control
		/// </summary>
		public virtual void LoadProperties(Control ctr)
		{
			// A null control is ignored and Control is left as it was.
			if (ctr != null)
			{
				control = ctr;
				ctr.BackColor = backColor;
				ctr.ForeColor = foreColor;
				ctr.Font = font;
				ctr.Text = text;
				if (type != "radioButton")
				{
					ctr.Location = location;
				}
				ctr.Size = size;
				// Hooked before Anchor and Dock are applied, so resizing caused by docking updates
				// the stored size.
				control.LocationChanged += new EventHandler(control_LocationChanged);
				control.SizeChanged += new EventHandler(control_SizeChanged);
				control.Anchor = anchor;
				control.Dock = dock;
			}
		}
		#endregion Methods
	}
}
