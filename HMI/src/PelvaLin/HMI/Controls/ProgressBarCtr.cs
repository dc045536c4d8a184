/*
 * Exposes a WinForms ProgressBar through CommonCtr. The range, position and style properties read
 * and write the Control cast to ProgressBar, so they hold no state of their own. Events keeps
 * eventsCode and ChangeEvent subscribers in step as in the other wrappers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// ProgressBar wrapper
	/// </summary>
	public class ProgressBarCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		/// <summary>
		/// NonSerialized applies to the event's backing field, so subscribers are left out when the
		/// control is serialized.
		/// </summary>
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventType
		{
			None, Click
		}
		private EventType events;

		public ProgressBarCtr()
			: base("ProgressBar")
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

		public int Maximun
		{
			get
			{
				return ((ProgressBar)Control).Maximum;
			}
			set
			{
				((ProgressBar)Control).Maximum = value;
			}
		}

		public int Minimun
		{
			get
			{
				return ((ProgressBar)Control).Minimum;
			}
			set
			{
				((ProgressBar)Control).Minimum = value;
			}
		}

		/// <summary>
		/// WinForms throws ArgumentOutOfRangeException for a Value outside Minimum..Maximum. With
		/// Minimun 0 and Maximun 100, setting 150 fails, so the bounds must be set before Value.
		/// </summary>
		public int Value
		{
			get
			{
				return ((ProgressBar)Control).Value;
			}
			set
			{
				((ProgressBar)Control).Value = value;
			}
		}

		public ProgressBarStyle Style
		{
			get
			{
				return ((ProgressBar)Control).Style;
			}
			set
			{
				((ProgressBar)Control).Style = value;
			}
		}

	}
}
