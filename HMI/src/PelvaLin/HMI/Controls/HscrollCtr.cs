/*
 * Wraps a Windows Forms HScrollBar for the HMI, keeping its own copy of the maximum, minimum and
 * position in fields and pushing every property set onto the bar held in the base class's Control.
 * CreateProperties copies a bar's current limits and position into those fields, and
 * LoadProperties writes them back onto a given bar before the base step runs. Setting Events
 * registers the event name in eventsCode with empty code and raises ChangeEvent with that name.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using InterCode;
namespace PelvaLin.HMI.Controls {
    public class HscrollCtr : CommonCtr {

        private int maximun;

        private int minimun;

        private int value;

        public delegate void ChangeDelegator(string evento);
        [field: NonSerialized]
        public event ChangeDelegator ChangeEvent;

        public enum EventType {
            None = 0,
            Scroll = 1
        }
        private EventType events;
        public HscrollCtr()
            : base(StringDecryptor.DecodeString(1547475)) {

            // No event is selected until Events is set.
            events = EventType.None;

        }
        public void OnChangeEvent(string ev) {
            // Nothing happens when no handler is attached.
            if (ChangeEvent != null) {

                ChangeEvent(ev);
            }
        }
        public EventType Events {
            set {
                events = value;
                // The name is added only once, so re-selecting an event keeps any code already
                // stored for it; ChangeEvent still fires each time.
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                OnChangeEvent(events.ToString());
            }
            get {
                return events;
            }
        }

        /// <summary>
        /// Only forwards to the base, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public override string VariableValue {
            set {
                base.VariableValue = value;

            }
            get {
                return base.VariableValue;
            }
        }

        #region Propiedades
        public int Maximun {
            set {
                maximun = value;
                ((HScrollBar)Control).Maximum = maximun;
                // The bar moves its position into the new range; the stored value follows it.
                this.value = ((HScrollBar)Control).Value;
            }
            get {
                return maximun;
            }
        }
        public int Minimun {
            set {
                minimun = value;
                ((HScrollBar)Control).Minimum = minimun;
                // As with Maximun, the bar may pull its position into the new range, so the field
                // is re-read from it.
                this.value = ((HScrollBar)Control).Value;
            }
            get {
                return minimun;
            }
        }
        public int Value {
            set {
                // The value must lie within the bar's Minimum..Maximum, or HScrollBar throws
                // ArgumentOutOfRangeException.
                this.value = value;
                ((HScrollBar)Control).Value = this.value;
            }
            get {
                return value;
            }
        }
        #endregion
        public override void CreateProperties(Control ctr) {
            maximun = ((HScrollBar)ctr).Maximum;
            minimun = ((HScrollBar)ctr).Minimum;
            value = ((HScrollBar)ctr).Value;
            // The fields take the bar's current settings before the base class handles the rest of
            // the control.
            base.CreateProperties(ctr);
        }
        public override void LoadProperties(Control ctr) {
            ((HScrollBar)ctr).Maximum = maximun;
            ((HScrollBar)ctr).Minimum = minimun;
            ((HScrollBar)ctr).Value = value;
            base.LoadProperties(ctr);
        }
    }

}
