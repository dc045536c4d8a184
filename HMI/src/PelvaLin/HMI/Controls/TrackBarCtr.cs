/*
 * Wraps a Windows Forms TrackBar as a CommonCtr and keeps a private copy of its range, position,
 * step sizes, tick spacing, orientation and tick style. Each property setter writes its field and
 * then the same property on the live Control, cast to TrackBar. CreateProperties reads a control's
 * settings into the fields, and LoadProperties writes them back onto a control; each then defers
 * to the base class, so the fields carry the settings between the two calls. Choosing an event
 * adds an empty handler entry under its name and notifies subscribers.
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

namespace PelvaLin.HMI.Controls
{
	public class TrackBarCtr : CommonCtr
	{
		private int maximun;
		private int minimun;
		private int value;
		private int largeChange;
		private int smallChange;
		private int tickFreq;
		private Orientation orientation;
		private TickStyle style;
		
		public delegate void ChangeDelegator(string ev);
		/// <summary>
		/// The attribute applies to the event's backing delegate field, so subscribers are left out
		/// when the object is serialized.
		/// </summary>
		[field: NonSerialized]
		public event ChangeDelegator ChangeEvent;
		/// <summary>
		/// Raises ChangeEvent with the given text; when there are no subscribers the call does
		/// nothing.
		/// </summary>
		public void OnChangeEvent(string ev)
		{
			if(ChangeEvent != null)
				ChangeEvent(ev);
		}
		/// <summary>
		/// The member name, taken with ToString, is both the key in eventsCode and the text passed
		/// to ChangeEvent.
		/// </summary>
		public enum EventType { None=0, Scroll=1 }
		private EventType events;

		
		public TrackBarCtr():base(StringDecryptor.DecodeString(1547347))
		{
			this.events = EventType.None;
		}
		
		/// <summary>
		/// Hidden from the property grid; reads and writes pass straight through to the base.
		/// </summary>
		[Browsable(false)]
		public override string VariableValue
		{
			get{return base.VariableValue;}
			set{base.VariableValue = value;}
		}
		
		public EventType Events
		{
			get{return this.events;}
			// Example: setting Scroll adds the key "Scroll" with an empty string if it is absent,
			// or keeps an existing entry, and then raises ChangeEvent("Scroll"). Setting it again
			// raises the event again and leaves the entry alone.
			set{
				this.events = value;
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
				((System.Windows.Forms.TrackBar)Control).Maximum = this.maximun;
				// The bar moves its position into the new range; the stored value follows it.
				this.value = ((System.Windows.Forms.TrackBar)Control).Value;
			}
		}
		
		public int Minimun{
			get{return this.minimun;}
			set{
				this.minimun = value;
				((System.Windows.Forms.TrackBar)Control).Minimum = this.minimun;
				// Raising the minimum can push the bar's position up. For example, a position of 2
				// with Minimun set to 4 leaves the bar, and so this field, at 4.
				this.value = ((System.Windows.Forms.TrackBar)Control).Value;
			}
		}
		
		public int Value{
			get{return this.value;}
			set{
				// TrackBar throws ArgumentOutOfRangeException for a value outside its Minimum to
				// Maximum range.
				this.value = value;
				((System.Windows.Forms.TrackBar)Control).Value = this.value;
			}
		}
		
		public int LargeChange{
			get{return this.largeChange;}
			set{
				this.largeChange = value;
				((System.Windows.Forms.TrackBar)Control).LargeChange = this.largeChange;
			}
		}
		
		public int SmallChange{
			get{return this.smallChange;}
			set{
				this.smallChange = value;
				((System.Windows.Forms.TrackBar)Control).SmallChange = this.smallChange;
			}
		}
		
		public int TickFrequency{
			get{return this.tickFreq;}
			set{
				this.tickFreq = value;
				((System.Windows.Forms.TrackBar)Control).TickFrequency = this.tickFreq;
			}
		}
		
		public Orientation Orientation{
			get{return this.orientation;}
			set{
				this.orientation = value;
				((System.Windows.Forms.TrackBar)Control).Orientation = this.orientation;
			}
		}
		
		public TickStyle TickStyle{
			get{return this.style;}
			set{
				this.style = value;
				((System.Windows.Forms.TrackBar)Control).TickStyle = this.style;
			}
		}
		
		/// <summary>
		/// ctr must be a TrackBar, or the cast throws InvalidCastException; its settings are copied
		/// into the fields before the base class does its part.
		/// </summary>
		public override void CreateProperties(Control ctr)
		{
			maximun = ((System.Windows.Forms.TrackBar)ctr).Maximum;
			minimun = ((System.Windows.Forms.TrackBar)ctr).Minimum;
			value = ((System.Windows.Forms.TrackBar)ctr).Value;
			largeChange = ((System.Windows.Forms.TrackBar)ctr).LargeChange;
			smallChange = ((System.Windows.Forms.TrackBar)ctr).SmallChange;
			tickFreq = ((System.Windows.Forms.TrackBar)ctr).TickFrequency;
			orientation = ((System.Windows.Forms.TrackBar)ctr).Orientation;
			style = ((System.Windows.Forms.TrackBar)ctr).TickStyle;
			base.CreateProperties(ctr);
		}
		/// <summary>
		/// Value is applied after the range, so the bar checks it against the restored limits.
		/// </summary>
		public override void LoadProperties(Control ctr)
		{
			((System.Windows.Forms.TrackBar)ctr).Maximum = maximun;
			((System.Windows.Forms.TrackBar)ctr).Minimum = minimun;
			((System.Windows.Forms.TrackBar)ctr).Value = value;
			((System.Windows.Forms.TrackBar)ctr).LargeChange = largeChange;
			((System.Windows.Forms.TrackBar)ctr).SmallChange = smallChange;
			((System.Windows.Forms.TrackBar)ctr).TickFrequency = tickFreq;
			((System.Windows.Forms.TrackBar)ctr).Orientation = orientation;
			((System.Windows.Forms.TrackBar)ctr).TickStyle = style;
			base.LoadProperties(ctr);
		}
	}
}
