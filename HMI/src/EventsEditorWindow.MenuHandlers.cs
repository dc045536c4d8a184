/*
 * Backs the designer window's menu and toolbar commands. Every designed control carries its
 * CommonCtr descriptor in Tag, and most handlers act on the first component in the designer's
 * ISelectionService, which they get from designServices. The Apply* handlers record which event a
 * selected control's code belongs to by writing into that descriptor. UpdatePropertyMenu shows
 * only the property items that fit the descriptor's type. OpenEventEditors first closes every open
 * EventEditorWindow, then opens one editor for each non-empty code entry held by the panel's
 * controls, the timers and the panel itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using PelvaLin.HMI.Controls;
using Lorrerix.Libraries.Forms.Docking;

public sealed partial class EventsEditorWindow : DockableWindow
{
	/// <summary>
	/// Signature for handlers that receive a code-edit request together with the path of the
	/// document to edit.
	/// </summary>
	public delegate void CodeEditRequestHandler(object sender, string documentPath);

        /// <summary>
        /// Fills newCTR from sourceCTR first and then pushes newCTR's values onto the live control,
        /// so the control shows whatever newCTR holds after the copies, including the shifted
        /// location; running the two halves in the other order would give the control stale values.
        /// </summary>
        private void CopyControlAppearance(Control control, CommonCtr sourceCTR, CommonCtr newCTR)
        {            
            // General Properties
            newCTR.BackColor = sourceCTR.BackColor;
            newCTR.Font = sourceCTR.Font;
            newCTR.ForeColor = sourceCTR.ForeColor;            
            // The copy is placed 20 pixels right and 20 down from the source so it does not cover
            // it; a source at (100, 50) gives (120, 70), while the size stays the same.
            newCTR.SetLocation(new Point(sourceCTR.Location.X + 20, sourceCTR.Location.Y + 20));
            newCTR.SetSize(new Size(sourceCTR.Size.Width, sourceCTR.Size.Height));
            newCTR.Text = sourceCTR.Text;
            // The variable binding and its value are copied as well, so the new control is bound
            // to the same variable as the source.
            newCTR.Variable = sourceCTR.Variable;
            newCTR.VariableValue = sourceCTR.VariableValue;
            newCTR.Visible = sourceCTR.Visible;

            // Show the control
            control.Visible = true;
            // Assigns the properties
            control.Text = newCTR.Text;
            control.Location = newCTR.Location;
            control.Size = newCTR.Size;
            control.BackColor = newCTR.BackColor;
            control.ForeColor = newCTR.ForeColor;
            control.Font = newCTR.Font;
        }       

        /// <summary>
        /// Picks the toolbox contents from the selected tab's caption by comparing it with three
        /// resource strings, and sets toolboxMode to 0, 1 or 2 to match. A caption that matches
        /// none of them leaves both the toolbox and toolboxMode as they were.
        /// </summary>
        void OnTabMouseDown(object sender, MouseEventArgs e)
        {
            string tabText = this.editorTabs.SelectedTab.Text;
            if (tabText == ResourceStrings.GetString(-444289995))
            {
                toolboxMode = 0;
                // Cleared before loading so the items from the previous tab do not pile up with
                // the new ones.
                toolbox.Items.Clear();
                this.ToolboxsvrcLoadToolboxItems(toolbox);
            }
            else if (tabText == ResourceStrings.GetString(-444289957))
            {
                toolboxMode = 1;
                toolbox.Items.Clear();
                this.Toolboxsvrc_Load_Miscellaneous(toolbox);
            }
            else if (tabText == ResourceStrings.GetString(-444289919))
            {
                toolboxMode = 2;
                toolbox.Items.Clear();
                this.LoadPlugInControls(toolbox);
                // Only this branch turns the toolbox on; the other two leave its Enabled state as
                // it was.
                toolbox.Enabled = true;
            }
        }
 
	/// <summary>
	/// Asks about unsaved changes only when HasUnsavedChanges is set. It never sets e.Cancel, so
	/// the window closes whichever answer is given.
	/// </summary>
	private void OnFormClosing(object sender, FormClosingEventArgs e)
	{		
            if (this.HasUnsavedChanges)
            {
                DialogResult result = MessageBox.Show(ResourceStrings.GetString(-444290879) + this.Text, ResourceStrings.GetString(-444286906), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		if (result == DialogResult.Yes)                    
                {
                    this.Save();
                    // The flag is cleared after the save so nothing else asks again for the same
                    // changes.
                    this.HasUnsavedChanges = false;
                }
                else
                    this.HasUnsavedChanges = false;
            }
	}
	
	/// <summary>
	/// Turns the events button on only when ProjectState.Database is set and non-empty; this
	/// handler never turns it off.
	/// </summary>
	private void EnableToolbarButton(object sender, EventArgs e)
	{
            if (ProjectState.Database != null && ProjectState.Database.Length > 0)
            {
		eventsToolButton.Enabled = true;
            }
	}

	private void HandleNoOp(object sender, EventArgs e)
	{
	}

        private void SendControlToFront(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            // With nothing selected the handler does nothing.
            if (selectionService.SelectionCount > 0)
            {
                // GetSelectedComponents returns a collection with no indexer, so it is copied into
                // an array sized by SelectionCount to reach the first entry.
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                // Only the first selected component is moved. A Timer is a component rather than a
                // Control, so the cast below could not handle it, and the form itself is left
                // where it is.
                if (components[0] is System.Windows.Forms.Timer || components[0] is System.Windows.Forms.Form)
                    return;
                Control ctrl = (Control)components[0];
                CommonCtr ctr = (CommonCtr)ctrl.Tag;
                // A null Tag is allowed; then only the on-screen order changes and nothing is
                // recorded in a descriptor.
                if (ctr != null)
                    ctr.Order = 1;
                ctrl.BringToFront();
            }
        }

        /// <summary>
        /// Mirrors SendControlToFront: same selection checks, but it stores Order 2 and moves the
        /// control behind its siblings.
        /// </summary>
        private void SendControlToBack(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                if (components[0] is System.Windows.Forms.Timer || components[0] is System.Windows.Forms.Form)
                    return;
                Control ctrl = (Control)components[0];
                CommonCtr ctr = (CommonCtr)ctrl.Tag;
                if (ctr != null)
                    ctr.Order = 2;
                ctrl.SendToBack();
            }
        }

        /// <summary>
        /// Enables the properties menu, hides every item, then shows only the items listed for the
        /// descriptor's type. Keys are resource ids that ResourceStrings turns into item names.
        /// </summary>
        private void UpdatePropertyMenu(CommonCtr ctr)
        {
            ToolStripItemCollection items = propertiesMenu.DropDownItems;
            propertiesMenu.Enabled = true;
            // Everything is hidden first so no item from the previous selection stays visible.
            foreach (ToolStripItem item in items)
                item.Visible = false;

            int[] visibleKeys;
            // The first matching type test wins. For example, a CheckBoxCtr gets two items, a
            // FormCtr six, and scroll bars, track bars and timers each get one item that the other
            // types do not share.
            if (ctr is FormCtr)
                visibleKeys = new int[] { -444293042, -444293016, -444292315, -444292276, -444292248, -444292217 };
            else if (ctr is ButtonCtr || ctr is BarGraphCtr || ctr is DDisplayCtr || ctr is GaugeCtr || ctr is GraphCtr || ctr is LedCtr || ctr is ProgressBarCtr || ctr is ToggleButtonCtr)
                visibleKeys = new int[] { -444293042 };
            else if (ctr is CheckBoxCtr || ctr is RadioButtonCtr)
                visibleKeys = new int[] { -444293042, -444292980 };
            else if (ctr is ComboBoxCtr || ctr is ListBoxCtr)
                visibleKeys = new int[] { -444293042, -444292935 };
            else if (ctr is DataCtr)
                visibleKeys = new int[] { -444293042, -444293016, -444292877 };
            else if (ctr is LabelCtr || ctr is PictureBoxCtr || ctr is ShapeCtr)
                visibleKeys = new int[] { -444293042, -444293016 };
            else if (ctr is RichTextBoxCtr || ctr is TextBoxCtr)
                visibleKeys = new int[] { -444293042, -444293016, -444292248, -444292165 };
            else if (ctr is HscrollCtr || ctr is TrackBarCtr || ctr is VscrollCtr)
                visibleKeys = new int[] { -444292193 };
            else if (ctr is TimerCtr)
                visibleKeys = new int[] { -444292126 };
            else
                return;

            // Each key is turned into an item name and the item is looked up by that name, so the
            // resource strings must match the menu item names.
            foreach (int key in visibleKeys)
                items[ResourceStrings.GetString(key)].Visible = true;
        }

        /// <summary>
        /// Sets the Click event on the descriptor of the first selected control by matching the
        /// control's runtime type to its descriptor type. Each descriptor has its own enum type, so
        /// the value must come from that descriptor's own enum. A control type not in the chain,
        /// such as a scroll bar, is left unchanged.
        /// </summary>
        private void ApplyClickEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];                
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    // The Tag must hold the descriptor type that matches the control type; any
                    // other type makes this cast throw.
                    FormCtr sctr = (FormCtr)ctrl.Tag;
                    sctr.Events = FormCtr.FormEventKind.Click;
                }
                else if (components[0] is System.Windows.Forms.Button)
                {
                    ButtonCtr ctr = (ButtonCtr)ctrl.Tag;
                    ctr.Events = ButtonCtr.EventsType.Click;
                }
                else if (components[0] is GraphComponents.BarGraph)
                {
                    BarGraphCtr bgctr = (BarGraphCtr)ctrl.Tag;
                    bgctr.Events = BarGraphCtr.EventsType.Click;
                }
                else if (components[0] is System.Windows.Forms.CheckBox)
                {
                    CheckBoxCtr ctr = (CheckBoxCtr)ctrl.Tag;
                    // CheckBoxCtr takes its event through SetEvents rather than through an Events
                    // property.
                    ctr.SetEvents(CheckBoxCtr.EvenType.Click);
                }
                else if (components[0] is System.Windows.Forms.ComboBox)
                {
                    ComboBoxCtr ctr = (ComboBoxCtr)ctrl.Tag;
                    ctr.Events = ComboBoxCtr.ComboBoxEventsType.Click;
                }
                else if (components[0] is System.Windows.Forms.DataGridView)                
                {
                    DataCtr ctr = (DataCtr)ctrl.Tag;
                    ctr.Events = DataCtr.DataEventKind.Click;
                }
                else if (components[0] is DigDisplay.DigitalDisplay)
                {
                    DDisplayCtr ctr = (DDisplayCtr)ctrl.Tag;
                    ctr.Events = DDisplayCtr.DisplayEventKind.Click;
                }
                else if (components[0] is AGaugeApp.AGauge)
                {
                    GaugeCtr ctr = (GaugeCtr)ctrl.Tag;
                    ctr.Events = GaugeCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.Label)
                {
                    LabelCtr ctr = (LabelCtr)ctrl.Tag;
                    ctr.Events = LabelCtr.EventType.Click;
                }
                else if (components[0] is GraphLed.GraphLed)
                {
                    LedCtr ctr = (LedCtr)ctrl.Tag;
                    ctr.Events = LedCtr.EventsType.Click;
                }
                else if (components[0] is System.Windows.Forms.ListBox)
                {
                    ListBoxCtr ctr = (ListBoxCtr)ctrl.Tag;
                    ctr.Events = ListBoxCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.PictureBox)
                {
                    PictureBoxCtr ctr = (PictureBoxCtr)ctrl.Tag;
                    ctr.Events = PictureBoxCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.ProgressBar)
                {
                    ProgressBarCtr ctr = (ProgressBarCtr)ctrl.Tag;
                    ctr.Events = ProgressBarCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.RadioButton)
                {
                    RadioButtonCtr ctr = (RadioButtonCtr)ctrl.Tag;
                    ctr.Events = RadioButtonCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.RichTextBox)
                {
                    RichTextBoxCtr ctr = (RichTextBoxCtr)ctrl.Tag;
                    ctr.Events = RichTextBoxCtr.EventType.Click;
                }
                else if (components[0] is Shapes.ShapeControl)
                {
                    ShapeCtr ctr = (ShapeCtr)ctrl.Tag;
                    ctr.Events = ShapeCtr.EventType.Click;
                }
                else if (components[0] is System.Windows.Forms.TextBox)
                {
                    TextBoxCtr ctr = (TextBoxCtr)ctrl.Tag;
                    ctr.Events = TextBoxCtr.EventType.Click;
                }
                else if (components[0] is ToggleButton.ToggleButton)
                {
                    ToggleButtonCtr ctr = (ToggleButtonCtr)ctrl.Tag;
                    ctr.Events = ToggleButtonCtr.EventsType.Click;
                }
            }
        }

        /// <summary>
        /// Same selection handling as ApplyClickEvent, but for double-click, which only forms,
        /// grids, labels, picture boxes, rich text boxes, shapes and text boxes accept. Any other
        /// control type is left unchanged.
        /// </summary>
        private void ApplyDoubleClickEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    FormCtr ctr = (FormCtr)ctrl.Tag;
                    ctr.Events = FormCtr.FormEventKind.DblClick;
                }
                else if (components[0] is System.Windows.Forms.DataGridView)
                {
                    DataCtr ctr = (DataCtr)ctrl.Tag;
                    ctr.Events = DataCtr.DataEventKind.DblClick;
                }
                else if (components[0] is System.Windows.Forms.Label)
                {
                    LabelCtr ctr = (LabelCtr)ctrl.Tag;
                    ctr.Events = LabelCtr.EventType.DblClick;
                }
                else if (components[0] is System.Windows.Forms.PictureBox)
                {
                    PictureBoxCtr ctr = (PictureBoxCtr)ctrl.Tag;
                    ctr.Events = PictureBoxCtr.EventType.DblClick;
                }
                else if (components[0] is System.Windows.Forms.RichTextBox)
                {
                    RichTextBoxCtr ctr = (RichTextBoxCtr)ctrl.Tag;
                    ctr.Events = RichTextBoxCtr.EventType.DblClick;
                }
                else if (components[0] is Shapes.ShapeControl)
                {
                    ShapeCtr ctr = (ShapeCtr)ctrl.Tag;
                    ctr.Events = ShapeCtr.EventType.DblClick;
                }
                else if (components[0] is System.Windows.Forms.TextBox)
                {
                    TextBoxCtr ctr = (TextBoxCtr)ctrl.Tag;
                    ctr.Events = TextBoxCtr.EventType.DblClick;
                }
            }
        }

        /// <summary>
        /// Sets CheckedChanged on check box or radio button descriptors; the check box again goes
        /// through SetEvents.
        /// </summary>
        private void ApplyCheckedChangedEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.CheckBox)                                    
                {
                        CheckBoxCtr ctr = (CheckBoxCtr)ctrl.Tag;
                        ctr.SetEvents(CheckBoxCtr.EvenType.CheckedChanged);
                }
                else if (components[0] is System.Windows.Forms.RadioButton)
                {
                    RadioButtonCtr ctr = (RadioButtonCtr)ctrl.Tag;
                    ctr.Events = RadioButtonCtr.EventType.CheckedChanged;
                }
            }
        }

        /// <summary>
        /// Sets SelectedIndexChanged, which only combo box and list box descriptors take.
        /// </summary>
        private void ApplySelectedIndexChangedEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.ComboBox)
                {
                    ComboBoxCtr ctr = (ComboBoxCtr)ctrl.Tag;
                    ctr.Events = ComboBoxCtr.ComboBoxEventsType.SelectedIndexChanged;
                }
                else if (components[0] is System.Windows.Forms.ListBox)
                {
                    ListBoxCtr ctr = (ListBoxCtr)ctrl.Tag;
                    ctr.Events = ListBoxCtr.EventType.SelectedIndexChanged;
                }
            }
        }

        /// <summary>
        /// Only a data grid's descriptor takes the cell-content-click event; any other selection is
        /// left unchanged.
        /// </summary>
        private void ApplyCellContentClickEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.DataGridView)
                {
                    DataCtr ctr = (DataCtr)ctrl.Tag;
                    ctr.Events = DataCtr.DataEventKind.CellContentClick;
                }
                                
            }
        }

        /// <summary>
        /// Form-only event: the FormClosing kind is written only when the form itself is selected.
        /// </summary>
        private void ApplyFormClosingEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    FormCtr ctr = (FormCtr)ctrl.Tag;
                    ctr.Events = FormCtr.FormEventKind.FormClosing;
                }
            }
        }

        /// <summary>
        /// Form-only event: the Global kind is written only when the form itself is selected.
        /// </summary>
        private void ApplyGlobalEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    FormCtr ctr = (FormCtr)ctrl.Tag;
                    ctr.Events = FormCtr.FormEventKind.Global;
                }
            }
        }

        /// <summary>
        /// Sets KeyDown for the form, rich text boxes and text boxes. RichTextBox does not derive
        /// from TextBox, so the order of these two tests does not change which branch runs.
        /// </summary>
        private void ApplyKeyDownEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    FormCtr ctr = (FormCtr)ctrl.Tag;
                    ctr.Events = FormCtr.FormEventKind.KeyDown;
                }
                else if (components[0] is System.Windows.Forms.RichTextBox)
                {
                    RichTextBoxCtr ctr = (RichTextBoxCtr)ctrl.Tag;
                    ctr.Events = RichTextBoxCtr.EventType.KeyDown;
                }
                else if (components[0] is System.Windows.Forms.TextBox)
                {
                    TextBoxCtr ctr = (TextBoxCtr)ctrl.Tag;
                    ctr.Events = TextBoxCtr.EventType.KeyDown;
                }
            }
        }

        /// <summary>
        /// Form-only event: the Load kind is written only when the form itself is selected.
        /// </summary>
        private void ApplyLoadEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.Form)
                {
                    FormCtr ctr = (FormCtr)ctrl.Tag;
                    ctr.Events = FormCtr.FormEventKind.Load;
                }                
            }
        }

        /// <summary>
        /// Sets Scroll on horizontal scroll bar, vertical scroll bar or track bar descriptors; the
        /// vertical scroll bar's enum is named ScrollEventKind.
        /// </summary>
        private void ApplyScrollEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.HScrollBar)
                {
                    HscrollCtr ctr = (HscrollCtr)ctrl.Tag;
                    ctr.Events = HscrollCtr.EventType.Scroll;
                }
                else if (components[0] is System.Windows.Forms.VScrollBar)
                {
                    VscrollCtr ctr = (VscrollCtr)ctrl.Tag;
                    ctr.Events = VscrollCtr.ScrollEventKind.Scroll;
                }
                else if (components[0] is System.Windows.Forms.TrackBar)
                {
                    TrackBarCtr ctr = (TrackBarCtr)ctrl.Tag;
                    ctr.Events = TrackBarCtr.EventType.Scroll;
                }
                
            }
        }

        /// <summary>
        /// Writes the same KeyDown value as ApplyKeyDownEvent, but only for the two text controls;
        /// a selected form is left unchanged.
        /// </summary>
        private void ApplyTextKeyDownEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                Control ctrl = (Control)components[0];
                if (components[0] is System.Windows.Forms.RichTextBox)
                {
                    RichTextBoxCtr ctr = (RichTextBoxCtr)ctrl.Tag;
                    ctr.Events = RichTextBoxCtr.EventType.KeyDown;
                }
                else if (components[0] is System.Windows.Forms.TextBox)
                {
                    TextBoxCtr ctr = (TextBoxCtr)ctrl.Tag;
                    ctr.Events = TextBoxCtr.EventType.KeyDown;
                }
            }          
        }

        /// <summary>
        /// A Timer is not a Control, so its Tag is read straight from the selected component
        /// instead of through a Control cast.
        /// </summary>
        private void ApplyTimerTickEvent(object sender, EventArgs e)
        {
            // Get the current designer selection service.            
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] components = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(components, 0);
                if (components[0] is System.Windows.Forms.Timer)
                {                    
                    System.Windows.Forms.Timer selectedTimer = (System.Windows.Forms.Timer)components[0];
                    TimerCtr timerCtr = (TimerCtr)selectedTimer.Tag;
                    timerCtr.Events = TimerCtr.EvenType.Tick;
                }
            }
        }

        private void HandleNoOpEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the code editors from scratch. It closes the open ones, collects every
        /// descriptor that can hold code, and opens one docked editor for each non-empty code
        /// entry.
        /// </summary>
        private void OpenEventEditors(object sender, EventArgs e)
        {
            // Open editors are gathered first and closed in a second loop, so Close never runs
            // while Contents is being enumerated.
            List<IDockableWindow> openWindows = new List<IDockableWindow>();
            foreach (IDockableWindow window in DockContainer.Contents)
                if (window is EventEditorWindow)
                    openWindows.Add(window);
            foreach (IDockableWindow window in openWindows)
                window.DockHandler.Close();

            // Each entry pairs the name shown on the editor tab with the control holding the code
            List<KeyValuePair<string, CommonCtr>> sources = new List<KeyValuePair<string, CommonCtr>>();
            Control panel = hmiPanel;
            foreach (Control child in panel.Controls)
            {
                // Every child on the panel must carry a CommonCtr in its Tag; any other Tag type
                // makes this cast throw.
                CommonCtr childCtr = (CommonCtr)child.Tag;
                sources.Add(new KeyValuePair<string, CommonCtr>(childCtr.Name, childCtr));
            }
            // Timers are components rather than Controls, so they can never be in panel.Controls;
            // they are taken from controlList instead.
            foreach (CommonCtr listed in controlList)
            {
                if (listed is TimerCtr)
                    sources.Add(new KeyValuePair<string, CommonCtr>(listed.Name, listed));
            }
            // The panel's own descriptor goes in last, so editors for form-level code open after
            // those for its controls.
            sources.Add(new KeyValuePair<string, CommonCtr>(panel.Name, (CommonCtr)panel.Tag));

            string separator = ResourceStrings.GetString(-444289870);
            foreach (KeyValuePair<string, CommonCtr> source in sources)
            {
                CommonCtr ctr = source.Value;
                foreach (KeyValuePair<string, string> code in ctr.eventsCode)
                {
                    // Null or empty code is skipped. For example, a button with Click code and no
                    // other code gets exactly one editor.
                    if (string.IsNullOrEmpty(code.Value))
                        continue;

                    EventEditorWindow editor = new EventEditorWindow();
                    // Both handlers are subscribed before the editor is shown. Activating the
                    // editor then refreshes the properties menu, and compile requests go to
                    // CompileScreenScript.
                    editor.Subscribe(new EventEditorWindow.ControlActivatedHandler(UpdatePropertyMenu));
                    editor.Subscribe(new EventEditorWindow.CompileRequestHandler(CompileScreenScript));
                    editor.Show(DockContainer);
                    // The tab caption is the source's name, the separator resource string, and
                    // then the event key, which tells apart several editors for the same control.
                    editor.TabText = source.Key + separator + code.Key;
                    editor.codeEditor.StartEditor(code.Value);
                    // The Tag links the editor back to the descriptor that owns the code it shows.
                    editor.Tag = ctr;
                }
            }
        }
}
