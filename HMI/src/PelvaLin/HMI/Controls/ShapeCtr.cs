/*
 * Wraps a Shapes.ShapeControl as a screen control. Shape, BorderColor and BorderWidth pass
 * straight through to the Control cast to ShapeControl. Events, with None, Click or DblClick, adds
 * a code entry for the chosen event and raises ChangeEvent with its name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Shapes;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// ShapeControl wrapper
	/// </summary>
	public class ShapeCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventType
		{
			None, Click, DblClick
		}
		private EventType events;

		public ShapeCtr()
			: base("ShapeControl")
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
				// The field is set before the dictionary check, so listeners that read Events
				// inside ChangeEvent already see the new value.
				events = value;
				if (!eventsCode.ContainsKey(events.ToString()))
					eventsCode.Add(events.ToString(), string.Empty);
				OnChangeEvent(events.ToString());
			}
		}

		public ShapeType Shape
		{
			get
			{
				// The cast throws InvalidCastException if the base built a Control of another
				// type.
				return ((ShapeControl)Control).Shape;
			}
			set
			{
				((ShapeControl)Control).Shape = value;
			}
		}

		public Color BorderColor
		{
			get
			{
				return ((ShapeControl)Control).BorderColor;
			}
			set
			{
				((ShapeControl)Control).BorderColor = value;
			}
		}

		public int BorderWidth
		{
			get
			{
				return ((ShapeControl)Control).BorderWidth;
			}
			set
			{
				((ShapeControl)Control).BorderWidth = value;
			}
		}

	}
}
