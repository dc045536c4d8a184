/*
 * Keeps the column names and row count of a DataGridView as editable settings. Setting Columns
 * rebuilds the grid's columns from the array, and setting Rows clears the grid and adds that many
 * blank rows. LoadProperties replays both onto a grid, columns first. CreateProperties only hands
 * the control to the base class, so columns and rows are never read back from an existing grid.
 * Event kinds are registered and announced through ChangeEvent.
 */
using System;
using System.Windows.Forms;
using Lorrerix.Docking;
using InterCode;
using PLCEngine;

namespace PelvaLin.HMI.Controls
{
    public class DataCtr : CommonCtr
    {
        public delegate void DataChangeHandler(string ev);
        /// <summary>
        /// Serialization skips this field, so subscribers are not stored with the settings.
        /// </summary>
        [NonSerializedAttribute()] private DataChangeHandler _changeEvent;
        public event DataChangeHandler ChangeEvent
        {
            add { _changeEvent += value; }
            remove { _changeEvent -= value; }
        }
        public void OnChangeEvent(string ev)
        {
            if (_changeEvent != null)
                _changeEvent(ev);
        }
        /// <summary>
        /// These public fields back Columns and Rows. Writing a field directly skips the update of
        /// the grid that the properties perform.
        /// </summary>
        public string[] columns;
        public int rows; 

        public enum DataEventKind
        {
            None,CellContentClick,Click,DblClick
        }
        DataEventKind events;

        public DataCtr() : base("DataGridView")
        {
            events = DataEventKind.None;
        }
        [System.ComponentModel.BrowsableAttribute(false)]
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
        /// Hidden from the property grid, as VariableValue is; both pass through to the base class
        /// unchanged.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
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
        [System.ComponentModel.BrowsableAttribute(false)]
        public DataEventKind Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                // Only the first selection of a kind, for example CellContentClick, adds an empty
                // code entry, and later selections keep the stored code.
                if (!eventsCode.ContainsKey(events.ToString()))
                    eventsCode.Add(events.ToString(), string.Empty);
                OnChangeEvent(events.ToString());
            }
        }
        public string[] Columns
        {
            get { return columns; }
            set 
            {
                // Existing columns are cleared before the new ones are added, so setting {"A","B"}
                // after {"X"} leaves exactly A and B.
                columns = value;
                ((DataGridView)Control).Columns.Clear();
                // Each name serves as both the column name and the header text.
                foreach (string name in columns)
                {
                    ((DataGridView)Control).Columns.Add(name, name);
                }
            }
        }
        /// <summary>
        /// The setter replaces the rows instead of adding to them: setting 3 on a grid that has 5
        /// rows leaves 3 blank rows.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            set
            {
                rows = value;
                if (Control != null)
                {
                    ((DataGridView)Control).Rows.Clear();
                    // Rows.Add(int) needs a count of at least one, so zero leaves the grid empty.
                    if (rows > 0)
                        ((DataGridView)Control).Rows.Add(rows);
                }
            }
        }
        public override void CreateProperties(System.Windows.Forms.Control ctr)
        {
            // Only the base class reads the control here, and columns and rows keep their current
            // values.
            base.CreateProperties(ctr);
        }
        public override void LoadProperties(System.Windows.Forms.Control ctr)
        {
            // Columns go in before rows, because a DataGridView with no columns refuses new rows.
            // columns stays null until the Columns property is set.
            foreach (string name in columns ?? new string[0])
            {
                ((DataGridView)ctr).Columns.Add(name, name);
            }
            // Columns and rows are appended to whatever the grid already holds, because unlike the
            // Columns and Rows setters nothing is cleared here.
            if(rows>0)
            {
                ((DataGridView)ctr).Rows.Add(rows);
            }
            base.LoadProperties(ctr);
        }

    }

}
