/*
 * Models a combo box within the CommonCtr scheme, adding a list of item strings and a third event
 * kind, SelectedIndexChanged. Variable and VariableValue are overridden only to hide them from the
 * property grid, passing straight to the base. CreateProperties and LoadProperties add nothing to
 * the base's capture and restore.
 */
using System.Windows.Forms;
using System.ComponentModel;
using PelvaLin.HMI.Controls;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Combo Box Control
	/// </summary>
	public class ComboBoxCtr  : CommonCtr 
	{
		#region General variables
		/// <summary>
		/// The setter stores the array reference it receives, so later changes to that array show
		/// through here.
		/// </summary>
		private string[] items;
		private ComboBoxEventsType myEvents;
		#endregion General variables

		public ComboBoxCtr() 
			: base("ComboBox")
		{			
			this.myEvents = ComboBoxEventsType.None;			
		}

		#region Control Events
		public delegate void ComboBoxChangeHandler(string type);					
		public event ComboBoxChangeHandler ChangeEvent;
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

		[Browsable(false)]
		public override string Variable
		{
			get
			{
				return base.Variable;
			}
			set
			{
				base.Variable = value;
			}
		}

		[Browsable(false)]
		public ComboBoxEventsType Events
		{
			get
			{
				return myEvents;
			}
			set
			{
				// Keys in eventsCode are the enum names, such as "SelectedIndexChanged"; an
				// existing entry is never overwritten here.
				myEvents = value;
				if (!eventsCode.ContainsKey(myEvents.ToString ()))
					eventsCode.Add(myEvents.ToString (), string.Empty);
				OnChangeEvent(myEvents.ToString ());
			}
		}

		/// <summary>
		/// Events
		/// </summary>
		public enum ComboBoxEventsType
		{
			None = 0,
			Click = 1,
			SelectedIndexChanged=2
		}
		#endregion Control Events

		#region Properties
		/// <summary>
		/// Items
		/// </summary>
		public string[] Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
		#endregion Properties

		public override void CreateProperties(Control ctr)
		{
			base.CreateProperties(ctr);
		}

		public override void LoadProperties(Control ctr)
		{
			base.LoadProperties(ctr);
		} 
	}
}
