/*
 * Wraps an external control reached through the IHMIControl interface and keeps its settings as an
 * ArrayList that the control itself produces and consumes. CreateProperties stores the control and
 * asks it for its property list. ReadProperties later refreshes that list from the stored control,
 * and LoadProperties hands the list to a control to apply. Neither method calls the base class, so
 * the shared base properties are not captured or restored here.
 */
using System;
using System.Windows.Forms;
using Lorrerix.Docking;
using InterCode;
using PLCEngine;
using Lorrerix.IHMIControl;
using System.Collections;

namespace PelvaLin.HMI.Controls
{
    public class ExterCtr : CommonCtr
    {
        internal string Lib=string.Empty;
        internal string Id=string.Empty;
        public delegate void ExterChangeHandler(string ev);
        [NonSerializedAttribute()]
        private ExterChangeHandler _changeEvent;
        public event ExterChangeHandler ChangeEvent
        {
            add { _changeEvent += value; }
            remove { _changeEvent -= value; }
        }

        public void OnChangeEvent(string ev)
        {
            if (_changeEvent != null)
                _changeEvent(ev);
        }
        public enum ExterEventKind
        {
            None
        }
        ExterEventKind events;
        /// <summary>
        /// Created empty in the constructor, so LoadProperties has a list to pass even before any
        /// properties have been read.
        /// </summary>
        internal ArrayList propCol;

        public ExterCtr()
            : base("AdvExterCommonCtr")
        {
            events = ExterEventKind.None;
            propCol = new ArrayList();

        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public ExterEventKind Events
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
        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            IHMIControl ctrCommon=(IHMIControl)ctr;
            propCol=ctrCommon.GetControlProperties();
            // The control is stored here so that ReadProperties can query it later; ReadProperties
            // casts Control, so this call has to run first.
            Control = ctr;
        }
        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            IHMIControl ctrCommon = (IHMIControl)ctr;
            ctrCommon.SetControlProperties(propCol);
        }
        public void ReadProperties()
        {
            IHMIControl ctrCommon = (IHMIControl)Control;
            propCol = ctrCommon.GetControlProperties();
        }
    }
}
