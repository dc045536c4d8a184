using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Label wrapper
	/// </summary>
	public class LabelCtr : CommonCtr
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

		public LabelCtr()
			: base("Label")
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

		public ContentAlignment TextAllignment
		{
			get
			{
				return ((Label)Control).TextAlign;
			}
			set
			{
				((Label)Control).TextAlign = value;
			}
		}

		public BorderStyle BorderStyle
		{
			get
			{
				return ((Label)Control).BorderStyle;
			}
			set
			{
				((Label)Control).BorderStyle = value;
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
					((Label)Control).Image = Image.FromFile(image);
				}
				catch
				{
					((Label)Control).Image = null;
				}
			}
		}

	}
}
