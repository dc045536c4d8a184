/*
 * Keeps the editable settings of a GraphComponents.BarGraph in plain fields, which are serialized
 * along with this object, while CommonCtr marks its control reference NonSerialized.
 * CreateProperties copies a live bar graph's settings into these fields and then lets the base
 * attach the control. LoadProperties does the reverse and pushes the fields onto a control.
 * Between those calls, each property setter writes both its field and the attached control, so
 * Control must already be a BarGraph. Alignment and graduation are kept as integer codes 0 to 3
 * that map onto the library's enums, and setting Events registers an empty code entry for that
 * event name and raises ChangeEvent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using PelvaLin.HMI.Controls;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Bar Graph Control
	/// </summary>
	[Serializable()] 
	public class BarGraphCtr  : CommonCtr 
	{
		#region General variables
		/// <summary>
		/// The true defaults of the two Show flags and vertical hold only until CreateProperties
		/// overwrites them from a control.
		/// </summary>
		private bool showRangeLines = true;
		private bool showRangeValues = true;
		private bool vertical = true;
		private BorderStyle borderStyle;
		private float aboveRangeValue; 
		private System.Drawing.Color aboveRangeColor;
		private float belowRangeValue; 
		private System.Drawing.Color belowRangeColor;
		private float maximun;
		private float minimun;
		/// <summary>
		/// Integer code for where the value text sits: 0 Right, 1 Left, 2 Up, 3 Down, the same
		/// mapping in the ValueAlignment setter, CreateProperties and LoadProperties.
		/// </summary>
		private int valueAlignment;
		/// <summary>
		/// Integer code for tick marks: 0 NoGraduation, 1 Small, 2 Medium, 3 Large.
		/// </summary>
		private int barGraduation;
		private System.Drawing.Color barColor;
		/// <summary>
		/// File path of the background image, not the bitmap; the bitmap is rebuilt from this path
		/// by the setter and by LoadProperties.
		/// </summary>
		private string image;
		private System.Windows.Forms.ImageLayout imageLayout;
		private EventsType myEvents;
		#endregion General variables

		/// <summary>
		/// Passes "BarGraph" to the base as the Type string, and the base also creates eventsCode.
		/// myEvents is assigned through the field, not the Events property, so construction
		/// registers no event entry and raises no ChangeEvent.
		/// </summary>
		public BarGraphCtr() 
			: base("BarGraph")
		{			
			this.myEvents = EventsType.None;			
		}

		#region Control Events
		public delegate void BarGraphChangeHandler(string type);					
		public event BarGraphChangeHandler ChangeEvent;
		/// <summary>
		/// Raises ChangeEvent with the event name; with no subscribers it does nothing.
		/// </summary>
		public void OnChangeEvent(string ev)
		{
			if (ChangeEvent != null)
				ChangeEvent(ev);			
		}

		[Browsable(false)]
		public EventsType Events
		{
			get
			{
				return myEvents;
			}
			// An empty code entry is added under the enum name, for example "Click", only when
			// that key is missing, so code already stored through CodeEvents is kept; subscribers
			// are then told the same name.
			set
			{				
				myEvents = value;
				if (!eventsCode.ContainsKey(myEvents.ToString ()))
					eventsCode.Add(myEvents.ToString (), string.Empty);
				OnChangeEvent(myEvents.ToString ());	
			}
		}

		/// <summary>
		/// Events
		/// </summary>
		public enum EventsType
		{
			None = 0,
			Click = 1
		}
		#endregion Control Events

		#region Propiedades		
		/// <summary>
		/// Border Style
		/// </summary>
		public BorderStyle BorderStyle
		{
			get
			{
				return borderStyle;
			}
			// Like the other setters below, this casts Control directly: with Control still null
			// the member assignment throws NullReferenceException, and a control of another type
			// throws InvalidCastException.
			set
			{
				borderStyle = value;
				((GraphComponents.BarGraph)this.Control).BorderStyle = borderStyle;
			}
		}

		/// <summary>
		/// BarColor
		/// </summary>
		public System.Drawing.Color BarColor
		{
			get
			{
				return barColor;
			}
			set
			{
				barColor = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.BarColor = barColor;
			}
		}

		/// <summary>
		/// Above Range Color
		/// </summary>
		public System.Drawing.Color AboveRangeColor
		{
			get
			{
				return aboveRangeColor;
			}
			set
			{
				aboveRangeColor = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.AboveRangeColor = aboveRangeColor;
			}
		}

		/// <summary>
		/// Below Range Color
		/// </summary>
		public System.Drawing.Color BelowRangeColor
		{
			get
			{
				return belowRangeColor;
			}
			set
			{
				belowRangeColor = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.BelowRangeColor = belowRangeColor;
			}
		}

		/// <summary>
		/// Bar Value
		/// </summary>
		[Description("Must be a float type variable")]				
		public float BarValue
		{
			// BarValue has no backing field; it reads and writes the control directly, so
			// CreateProperties does not capture it and LoadProperties does not restore it.
			get
			{
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				return bg.BarValue;
			}
			set
			{
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.BarValue = value;
			}
		}		

		/// <summary>
		/// Above Range Value
		/// </summary>
		public float AboveRangeValue
		{
			get
			{
				return aboveRangeValue;
			}
			set
			{
				aboveRangeValue = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.AboveRangeValue = aboveRangeValue;
			}
		}

		/// <summary>
		/// Below Range Value
		/// </summary>
		public float BelowRangeValue
		{
			get
			{
				return belowRangeValue;
			}
			set
			{
				belowRangeValue = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.BelowRangeValue = belowRangeValue;
			}
		}

		/// <summary>
		/// Maximun
		/// </summary>
		public float MaximunValue
		{
			get
			{
				return maximun;
			}
			set
			{
				maximun = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.MaximumValue = maximun;
			}
		}

		/// <summary>
		/// Minimun
		/// </summary>
		public float MinimunValue
		{
			get
			{
				return minimun;
			}
			set
			{
				minimun = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.MinimumValue = minimun;
			}
		}

		/// <summary>
		/// Show Range Lines
		/// </summary>
		public bool ShowRangeLines
		{
			get
			{
				return showRangeLines;
			}
			set
			{
				showRangeLines = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.ShowRangeLines = showRangeLines;
			}
		}

		/// <summary>
		/// Show Range Values
		/// </summary>
		public bool ShowRangeValues
		{
			get
			{
				return showRangeValues;
			}
			set
			{
				showRangeValues = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.ShowRangeValues = showRangeValues;
			}
		}

		/// <summary>
		/// Value Alignment
		/// </summary>
		public int ValueAlignment
		{
			get
			{
				return valueAlignment;
			}
			// The field keeps any integer, but only 0 to 3 change the control; setting 7 stores 7
			// and leaves the control's alignment as it was, and LoadProperties later skips 7 the
			// same way.
			set
			{
				valueAlignment = value;
				switch(valueAlignment)
				{
					case 0:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.ValueAlignment = GraphComponents.TextAlignment.Right;
						break;
					}
					case 1:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.ValueAlignment = GraphComponents.TextAlignment.Left;
						break;
					}
					case 2:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.ValueAlignment = GraphComponents.TextAlignment.Up;
						break;
					}
					case 3:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.ValueAlignment = GraphComponents.TextAlignment.Down;
						break;
					}
					default:
					{
						break; 
					}
				}
			}
		}

		/// <summary>
		/// Bar Graduation
		/// </summary>
		public int BarGraduation
		{
			get
			{
				return barGraduation;
			}
			// Same scheme as ValueAlignment: 2 stores 2 and sets Medium, while values outside 0 to
			// 3 are stored but never applied.
			set
			{
				barGraduation = value;
				switch(barGraduation)
				{
					case 0:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.BarGraduation = GraphComponents.Graduation.NoGraduation;
						break;
					}
					case 1:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.BarGraduation = GraphComponents.Graduation.Small; 
						break;
					}
					case 2:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.BarGraduation = GraphComponents.Graduation.Medium;
						break;
					}
					case 3:
					{
						GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
						bg.BarGraduation = GraphComponents.Graduation.Large; 
						break;
					}
					default: 
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Background Image
		/// </summary>
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string BackgroundImage
		{
			get 
			{ 
				return image; 
			}
			// The path is stored before loading, so it is kept even if the load fails and
			// LoadProperties will try it again. The old bitmap is disposed before the new file is
			// read, and an exception while reading or decoding leaves the control with no image.
			set
			{
				image = value;				
				try
				{					
					GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
					if (bg.BackgroundImage != null) bg.BackgroundImage.Dispose();
					bg.BackgroundImage = Image.FromFile(image);
				}
				catch
				{
					GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
					bg.BackgroundImage = null;
				}				
			} 			
		}

		/// <summary>
		/// Image Layout
		/// </summary>
		public ImageLayout ImageLayout
		{
			get
			{
				return imageLayout;
			}
			set
			{
				imageLayout = value;
				GraphComponents.BarGraph bg = (GraphComponents.BarGraph)this.Control;
				bg.BackgroundImageLayout = imageLayout;
			}
		}

		/// <summary>
		/// Vertical or Horizontal bargraph
		/// </summary>
		public bool Vertical
		{
			get
			{
				return vertical;
			}
			// true maps to Vertical and false to Horizontal; CreateProperties reads any
			// orientation other than Horizontal back as true.
			set
			{
				vertical = value;
				if (vertical)
				{
					((GraphComponents.BarGraph)this.Control).BarOrientation = GraphComponents.Orientation.Vertical;
				}
				else
				{
					((GraphComponents.BarGraph)this.Control).BarOrientation = GraphComponents.Orientation.Horizontal;
				}
			}
		}		
		#endregion Propiedades

		#region Methods
		/// <summary>
		/// Create and assign the properties to bargraph
		/// </summary>
		/// <param name="ctr">Control</param>
		public override void CreateProperties(Control ctr)
		{
			// Fields are written directly instead of through the setters, because the setters cast
			// Control, which base.CreateProperties attaches only at the end, along with the
			// LocationChanged and SizeChanged hooks.
			GraphComponents.BarGraph bg = (GraphComponents.BarGraph)ctr;

			this.borderStyle = bg.BorderStyle;
			this.barColor = bg.BarColor;
			this.imageLayout = bg.BackgroundImageLayout;
			this.aboveRangeValue = bg.AboveRangeValue;
			this.aboveRangeColor = bg.AboveRangeColor;
			this.belowRangeValue = bg.BelowRangeValue;
			this.belowRangeColor = bg.BelowRangeColor;
			this.maximun = bg.MaximumValue;
			this.minimun = bg.MinimumValue;
			this.showRangeLines = bg.ShowRangeLines;
			this.showRangeValues =	bg.ShowRangeValues;
			this.vertical = bg.BarOrientation != GraphComponents.Orientation.Horizontal;
			this.imageLayout = bg.BackgroundImageLayout;			

			// Inverse of the ValueAlignment setter's mapping; an alignment that no case names
			// leaves valueAlignment at its previous value.
			switch (bg.ValueAlignment)
			{
				case GraphComponents.TextAlignment.Right:
				{
					this.valueAlignment = 0;
					break;
				}
				case GraphComponents.TextAlignment.Left:
				{
					this.valueAlignment = 1;
					break;
				}
				case GraphComponents.TextAlignment.Up:
				{
					this.valueAlignment = 2;
					break;
				}
				case GraphComponents.TextAlignment.Down:
				{
					this.valueAlignment = 3;
					break;
				}
			}

			// Inverse of the BarGraduation mapping, with the same fall-through for unnamed values.
			switch (bg.BarGraduation)
			{
				case GraphComponents.Graduation.NoGraduation: 
				{
					this.barGraduation = 0;
					break;
				}
				case GraphComponents.Graduation.Small:
				{
					this.barGraduation = 1;
					break;
				}
				case GraphComponents.Graduation.Medium:
				{
					this.barGraduation = 2;
					break;
				}
				case GraphComponents.Graduation.Large:
				{
					this.barGraduation = 3;
					break;
				}
			}

			base.CreateProperties (ctr);			
		}

		/// <summary>
		/// Load and assign the properties to bargraph
		/// </summary>
		/// <param name="ctr">Control</param>
		public override void LoadProperties(Control ctr)
		{
			GraphComponents.BarGraph bg = (GraphComponents.BarGraph)ctr;

			// Border style and bar color go on first; base.LoadProperties then applies colors,
			// font, text, location, size, anchor and dock.
			bg.BorderStyle = this.borderStyle;
			bg.BarColor = this.barColor;
			// The base stores ctr as Control, so this call must come before the orientation,
			// alignment and graduation steps below, which write through this.Control rather than
			// bg.
			base.LoadProperties(ctr);

			try
			{
				// A null or empty path skips loading and leaves whatever image the control already
				// has; a path that fails to load clears it.
				if (this.image != null && this.image != string.Empty)
				{
					bg.BackgroundImage = Image.FromFile(image);
				}
			}
			catch
			{
				bg.BackgroundImage = null;
			}

			bg.BackgroundImageLayout = this.imageLayout;
			bg.AboveRangeValue = this.aboveRangeValue;
			bg.AboveRangeColor = this.aboveRangeColor;
			bg.BelowRangeValue = this.belowRangeValue;
			bg.BelowRangeColor = this.belowRangeColor;
			bg.MaximumValue = this.maximun;
			bg.MinimumValue = this.minimun;
			bg.ShowRangeLines = this.showRangeLines;
			bg.ShowRangeValues = this.showRangeValues;

			if (this.vertical)
			{
				((GraphComponents.BarGraph)this.Control).BarOrientation = GraphComponents.Orientation.Vertical;
			}
			else
			{
				((GraphComponents.BarGraph)this.Control).BarOrientation = GraphComponents.Orientation.Horizontal;
			}

			// Codes outside 0 to 3 leave the control's current alignment, and below its
			// graduation, untouched.
			switch(this.valueAlignment)
			{
				case 0:
				{
					((GraphComponents.BarGraph)this.Control).ValueAlignment = GraphComponents.TextAlignment.Right;
					break;
				}
				case 1:
				{
					((GraphComponents.BarGraph)this.Control).ValueAlignment = GraphComponents.TextAlignment.Left;
					break;
				}
				case 2:
				{
					((GraphComponents.BarGraph)this.Control).ValueAlignment = GraphComponents.TextAlignment.Up;
					break;
				}
				case 3:
				{
					((GraphComponents.BarGraph)this.Control).ValueAlignment = GraphComponents.TextAlignment.Down;
					break;
				}
			}

			switch(this.barGraduation)
			{
				case 0:
				{
					((GraphComponents.BarGraph)this.Control).BarGraduation = GraphComponents.Graduation.NoGraduation;
					break;
				}
				case 1:
				{
					((GraphComponents.BarGraph)this.Control).BarGraduation = GraphComponents.Graduation.Small;
					break;
				}
				case 2:
				{
					((GraphComponents.BarGraph)this.Control).BarGraduation = GraphComponents.Graduation.Medium;
					break;
				}
				case 3:
				{
					((GraphComponents.BarGraph)this.Control).BarGraduation = GraphComponents.Graduation.Large;
					break;
				}
				default: 
				{
					break;
				}
			}			
		}

		/// <summary>
		/// VariableValue, Text and ForeColor are hidden from the property grid for this control.
		/// Their get and set pass straight to the base.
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
		public override string Text
		{
			get 
			{ 
				return base.Text;
			}
			set
			{
				base.Text = value;
			} 			
		}

		[Browsable(false)]
		public override Color ForeColor
		{
			get 
			{ 
				return base.ForeColor;				
			}
			set
			{
				base.ForeColor = value;
			} 			
		}
		#endregion Methods
	}
}
