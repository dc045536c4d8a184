using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// ToggleButton.ToggleButton wrapper; its text colour is the fore colour
	/// </summary>
	public class ToggleButtonCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventsType
		{
			None, Click
		}
		private EventsType events;

		public ToggleButtonCtr()
			: base("ToggleButton")
		{
			events = EventsType.None;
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
		public EventsType Events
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

		public bool On
		{
			get
			{
				return ((ToggleButton.ToggleButton)Control).On;
			}
			set
			{
				((ToggleButton.ToggleButton)Control).On = value;
			}
		}

		public bool Interlocked
		{
			get
			{
				return ((ToggleButton.ToggleButton)Control).Interlocked;
			}
			set
			{
				((ToggleButton.ToggleButton)Control).Interlocked = value;
			}
		}

	}
}
