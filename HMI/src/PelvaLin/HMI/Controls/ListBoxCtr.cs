/*
 * Adapts a WinForms ListBox to the CommonCtr screen-control model. The base receives the kind name
 * "ListBox", and Control is read back as a ListBox. Choosing an entry in Events records a code
 * slot in eventsCode and notifies ChangeEvent listeners.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// ListBox wrapper
	/// </summary>
	public class ListBoxCtr : CommonCtr
	{
		public delegate void ChangeDelegator(string ev);
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;

		public enum EventType
		{
			None, Click, SelectedIndexChanged
		}
		private EventType events;

		public ListBoxCtr()
			: base("ListBox")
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
				// Picking SelectedIndexChanged adds the key "SelectedIndexChanged" with empty
				// code, then raises ChangeEvent("SelectedIndexChanged"). Picking None adds a
				// "None" key the same way.
				if (!eventsCode.ContainsKey(events.ToString()))
					eventsCode.Add(events.ToString(), string.Empty);
				OnChangeEvent(events.ToString());
			}
		}

		public BorderStyle BorderStyle
		{
			get
			{
				return ((ListBox)Control).BorderStyle;
			}
			set
			{
				((ListBox)Control).BorderStyle = value;
			}
		}

	}
}
