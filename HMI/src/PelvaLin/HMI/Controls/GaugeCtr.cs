/*
 * Wraps an AGauge control for the HMI designer. MinValue, MaxValue and Value read and write
 * straight through to the gauge held in Control. Setting Events adds an empty code entry for an
 * event name it has not seen and then raises ChangeEvent with that name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AGaugeApp;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// AGauge wrapper
	/// </summary>
	public class GaugeCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		/// <summary>
		/// NonSerialized keeps the handlers of this event out of the wrapper's serialized state.
		/// </summary>
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventType
		{
			None, Click
		}
		private EventType events;

		public GaugeCtr()
			: base("AGauge")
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
				// This runs on every set, even when the event was already chosen; the name is
				// passed as text, such as Click.
				OnChangeEvent(events.ToString());
			}
		}

		public float MinValue
		{
			get
			{
				return ((AGauge)Control).MinValue;
			}
			set
			{
				((AGauge)Control).MinValue = value;
			}
		}

		public float MaxValue
		{
			get
			{
				return ((AGauge)Control).MaxValue;
			}
			set
			{
				((AGauge)Control).MaxValue = value;
			}
		}

		public float Value
		{
			get
			{
				return ((AGauge)Control).Value;
			}
			set
			{
				((AGauge)Control).Value = value;
			}
		}

	}
}
