/*
 * Keeps a data grid's column names and row count beside the common settings, under the type name
 * "DATA GRID", and rebuilds a DataGridView from them. The Columns and Rows setters act on the
 * attached grid at once. LoadProperties builds a new grid in the order columns, rows, then the
 * base appearance. Events records the chosen event name in eventsCode and raises ChangeEvent, as
 * the other controls do.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace HMI_System
{
    #region Data Grid
    public class DataCtr : CommonCtr
    {

        #region HMI Manager events
        [NonSerialized]
        private DataChangeHandler change;
        public delegate void DataChangeHandler(string eventName);
        public event DataChangeHandler ChangeEvent
        {
            add
            {
                change += value;
            }
            remove
            {
                change -= value;
            }
        }

        public void OnChangeEvent(string ev)
        {
            if (change != null)
            {
                change(ev);
            }
        }
        #endregion

        private DataEvent events;

        public enum DataEvent
        {
            None,
            CellContentClick,
            Click,
            DblClick
        }


        public DataCtr()
            : base("DATA GRID")
        {
            events = DataEvent.None;
        }

        /// <summary>
        /// Both variable properties are hidden from the property grid for this control but still
        /// store their values in the base.
        /// </summary>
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

        public string[] columns;
        public int rows;
        

        /// <summary>
        /// Setting DblClick, for example, adds the key "DblClick" with empty code the first time
        /// and raises ChangeEvent("DblClick") every time.
        /// </summary>
        public DataEvent Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                if (!this.eventsCode.ContainsKey(events.ToString()))
                {
                    this.eventsCode.Add(events.ToString(), string.Empty);
                }
                OnChangeEvent(events.ToString());
            }
        }

        /// <summary>
        /// Replaces every column of the attached grid with one per name, using the name as both
        /// column name and header text; for example {"Id","Value"} gives two columns. The attached
        /// control must be a DataGridView or the cast throws.
        /// </summary>
        public string[] Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;
                if (this.Control != null)
                {
                    ((DataGridView)this.Control).Columns.Clear();
                    foreach (string col in columns)
                    {
                        ((DataGridView)this.Control).Columns.Add(col, col);
                    }
                }
            }
        }

        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                // Replaces all rows with this many empty ones, for example 3 gives three blank
                // rows. DataGridView rejects a count below 1, and any rows before it has columns.
                rows = value;
                if (this.Control != null)
                {
                    ((DataGridView)this.Control).Rows.Clear();
                    if (rows > 0 && ((DataGridView)this.Control).Columns.Count > 0)
                        ((DataGridView)this.Control).Rows.Add(rows);
                }
            }
        }

        public override void CreateProperties(Control ctr)
        {
            base.CreateProperties(ctr);
        }

        /// <summary>
        /// Columns are added without clearing first, so any columns ctr already has are kept
        /// alongside them.
        /// </summary>
        public override void LoadProperties(Control ctr)
        {
            if (columns != null)
            {
                foreach (string col in columns)
                {
                    ((DataGridView)ctr).Columns.Add(col, col);
                }
            }
            // Guard needed because Rows.Add(0) throws, as does Rows.Add on a grid with no columns.
            if (rows > 0 && ((DataGridView)ctr).Columns.Count > 0)
            {
                ((DataGridView)ctr).Rows.Add(rows);
            }
            // The base call runs last, so colors, font, text, location and size are applied to the
            // finished grid, and tracking of moves and resizes starts only after the grid is
            // built.
            base.LoadProperties(ctr);
        }

    }

    #endregion
}
