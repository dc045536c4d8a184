/*
 * Wraps a Windows Forms VScrollBar as a CommonCtr and mirrors its Maximum, Minimum and Value in
 * private fields. Setters update the field and then the live Control, cast to VScrollBar.
 * CreateProperties copies a control's settings into the fields, and LoadProperties writes them
 * back; in both, the base class handles the rest afterwards. Selecting an event adds an empty
 * entry under its name to eventsCode and raises ChangeEvent with that name.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Net.Sockets;

namespace HMI_System
{
	public class VscrollCtr : CommonCtr
	{
		private int maximun;
		private int minimun;
		private int value;

		public delegate void VscrollChangeHandler(string ev);
		/// <summary>
		/// The attribute applies to the event's backing field, so subscribers are kept out of
		/// serialization.
		/// </summary>
		[field: NonSerialized]
		public event VscrollChangeHandler ChangeEvent;
		public void OnChangeEvent(string ev)
		{
			if(ChangeEvent != null)
				ChangeEvent(ev);
		}
		
		public enum VscrollEvents { None=0, Scroll=1 }
		private VscrollEvents events;

		public VscrollCtr():base(StringDecryptor.DecodeString(1547330))
		{
			this.events = VscrollEvents.None;
		}
		
		[Browsable(false)]
		public override string VariableValue
		{
			get{return base.VariableValue;}
			set{base.VariableValue = value;}
		}
		
		public VscrollEvents Events
		{
			get{return this.events;}
			set{
				this.events = value;
				// An entry already present for the name keeps its contents; only a missing name is
				// added, with an empty string.
				if(!this.eventsCode.ContainsKey(this.events.ToString()))
				{
					this.eventsCode.Add(this.events.ToString(),String.Empty);
				}
				this.OnChangeEvent(this.events.ToString());
			}
		}
		
		public int Maximun{
			get{return this.maximun;}
			set{
				this.maximun = value;
				((System.Windows.Forms.VScrollBar)Control).Maximum = this.maximun;
			}
		}
		
		public int Minimun{
			get{return this.minimun;}
			set{
				this.minimun = value;
				((System.Windows.Forms.VScrollBar)Control).Minimum = this.minimun;
			}
		}
		
		public int Value{
			get{return this.value;}
			// VScrollBar throws ArgumentOutOfRangeException when the value lies outside Minimum to
			// Maximum.
			set{
				this.value = value;
				((System.Windows.Forms.VScrollBar)Control).Value = this.value;
			}
		}
		
		public override void CreateProperties(Control ctr)
		{
			this.maximun = ((System.Windows.Forms.VScrollBar)ctr).Maximum;
			this.minimun = ((System.Windows.Forms.VScrollBar)ctr).Minimum;
			this.value = ((System.Windows.Forms.VScrollBar)ctr).Value;
			base.CreateProperties(ctr);
		}
		
		/// <summary>
		/// The range is set first and Value last, so the position is checked against the restored
		/// range; ctr must be a VScrollBar, or the cast throws.
		/// </summary>
		public override void LoadProperties(Control ctr)
		{
			((System.Windows.Forms.VScrollBar)ctr).Maximum = this.maximun;
			((System.Windows.Forms.VScrollBar)ctr).Minimum = this.minimun;
			((System.Windows.Forms.VScrollBar)ctr).Value = this.value;
			base.LoadProperties(ctr);
		}
	}
}
