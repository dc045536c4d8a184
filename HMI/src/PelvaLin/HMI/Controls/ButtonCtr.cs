/*
 * Models a WinForms Button within the CommonCtr scheme, adding text alignment and a picture loaded
 * from a file path. Setters update the attached Button at once, so Control must be a Button when
 * they run, and Events registers an empty code entry before raising ChangeEvent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using PelvaLin.HMI.Controls;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Button Control
	/// </summary>
	[Serializable()] 
	public class ButtonCtr : CommonCtr 
	{    
		#region General variables
		private string image;
		private ContentAlignment textAlligment;
		private EventsType myEvents;
		#endregion General variables

		public ButtonCtr() 
			: base("Button")
		{           			
			this.myEvents = EventsType.None;			
		}

		#region Control Events
		public delegate void ButtonChangeHandler(string type);					
		public event ButtonChangeHandler ChangeEvent;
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
			// Code already stored for the event name is kept; only a missing key gets an empty
			// entry.
			set
			{	
				myEvents = value;
				if (!eventsCode.ContainsKey(myEvents.ToString ()))
					eventsCode.Add(myEvents.ToString (), string.Empty);
				OnChangeEvent(myEvents.ToString ());			
			}
		}

		public enum EventsType
		{
			None = 0,
			Click = 1
		}
		#endregion Control Events

		#region Properties		
		/// <summary>
		/// Text Alligment
		/// </summary>
		public ContentAlignment TextAllignment
		{
			get
			{
				return textAlligment; 
			}
			set
			{
				textAlligment = value;
				((Button)Control).TextAlign = textAlligment;
			} 			
		}
		
		/// <summary>
		/// Picture
		/// </summary>
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Picture
		{
			get 
			{ 
				return image; 
			}
			// Disposes the old image before loading; any exception while loading leaves no image,
			// though the path stays stored.
			set
			{
				image = value;
				try
				{
					if (((Button)Control).Image != null) ((Button)Control).Image.Dispose();
					((Button)Control).Image = Image.FromFile(image);
				}
				catch
				{
					((Button)Control).Image = null;
				}
				
			} 			
		}
		#endregion Properties

		#region Methods
		public override void CreateProperties(Control ctr)
		{
			Button button = (Button)ctr;
			this.textAlligment = button.TextAlign;
			// The button's existing Image is not captured; the path starts empty, so
			// LoadProperties skips loading until Picture is set.
			this.image = string.Empty;
			base.CreateProperties(ctr);
		}

		public override void LoadProperties(Control ctr)
		{
			Button button = (Button)ctr;
			button.TextAlign = this.textAlligment;
			// Runs after TextAlign and before the image, and stores ctr as Control for later
			// setters.
			base.LoadProperties(ctr);

			try
			{
				if (this.image != null && this.image != string.Empty)
				{
					button.Image = Image.FromFile(image);
				}
				
			}
			catch
			{
				button.Image = null;
			}
		} 
		#endregion Methods
	}
}
