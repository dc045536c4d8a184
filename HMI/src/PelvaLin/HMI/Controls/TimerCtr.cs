/*
 * Describes a timer as an HMI designer object on CommonCtr; none of its setters touch Control, so
 * it has no visible counterpart of its own. Interval, which starts at 100, and Enabled are plain
 * stored values for whatever reads them later. Selecting Tick or None through Events creates an
 * empty entry in eventsCode when missing and raises ChangeEvent with the event's name. Variable
 * and VariableValue pass to the base unchanged but are hidden from the property grid.
 */
using System;
using System.Windows.Forms;
using Lorrerix.PLCEngine;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{
    public class TimerCtr : CommonCtr
    {
        public enum EvenType
        {
            None,
            Tick
        };

        public delegate void TimerChangeHandler(string ev);
        /// <summary>
        /// The field target keeps subscribers out of serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event TimerChangeHandler ChangeEvent;
        private EvenType events;

        private int interval = 100;
        private bool enabled = false;

        public TimerCtr()
            : base("Tools.TimerObj")
        {
            events = EvenType.None;
        }

        public void OnChangeEvent(string ev)

        {
            if (ChangeEvent != null)
                ChangeEvent(ev);

        }

        /// <summary>
        /// Hidden from the property grid; reads and writes go straight to CommonCtr.
        /// </summary>
        [BrowsableAttribute(false)]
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

        [BrowsableAttribute(false)]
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



        public EvenType Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // Only a missing key is added, so code already written for Tick survives
                // reselecting it.
                if (!eventsCode.ContainsKey(events.ToString())) {
                  eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
            }
        }

        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                // No range check is made; any int, zero or negative included, is stored as given.
                interval = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        
        public override void CreateProperties(Control ctr)
        {
            // Resets the interval to 100 whatever the passed control holds; Enabled keeps its
            // current value.
            interval = 100;
            base.CreateProperties(ctr);
        }

        public override void LoadProperties(Control ctr)
        {
            // Nothing timer-specific is restored; Interval and Enabled come only from the fields.
            base.LoadProperties(ctr);

        }
        
    }
    
}
