using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// PictureBox wrapper
	/// </summary>
	public class PictureBoxCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventType
		{
			None, Click, DblClick
		}
		private EventType events;
		private string image = string.Empty;

		public PictureBoxCtr()
			: base("PictureBox")
		{
			events = EventType.None;
		}

		public void OnChangeEvent(string ev)
		{
			if (ChangeEvent != null)
				ChangeEvent(ev);
		}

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

		/// <summary>
		/// A new event name gets an empty code entry; code already written for it is kept.
		/// </summary>
		[Browsable(false)]
		public EventType Events
		{
			get
			{
				return events;
			}
			set
			{
				events = value;
				if (!eventsCode.ContainsKey(events.ToString()))
					eventsCode.Add(events.ToString(), string.Empty);
				OnChangeEvent(events.ToString());
			}
		}

		public PictureBoxSizeMode SizeMode
		{
			get
			{
				return ((PictureBox)Control).SizeMode;
			}
			set
			{
				((PictureBox)Control).SizeMode = value;
			}
		}

		public BorderStyle BorderStyle
		{
			get
			{
				return ((PictureBox)Control).BorderStyle;
			}
			set
			{
				((PictureBox)Control).BorderStyle = value;
			}
		}

		/// <summary>
		/// Path of the picture, kept so that it is saved with the screen.
		/// </summary>
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Picture
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
				try
				{
					((PictureBox)Control).Image = Image.FromFile(image);
				}
				catch
				{
					((PictureBox)Control).Image = null;
				}
			}
		}

	}
}
