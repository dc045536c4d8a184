/*
 * Edits one HMI screen on a docking design surface. It opens a code editor per component event and
 * builds and compiles the screen script when an editor asks. It keeps controlList in step with
 * components added to or deleted from the surface, fills the toolbox, and saves and reloads the
 * screen in the project file. controlList is the shared state: entry 0 is the screen's own
 * wrapper, which Save writes first, CompileScreenScript skips when declaring and reads for screen
 * events, and LoadScreen maps the saved screen entry onto. Editors opened through OpenEventEditor
 * or OpenTimerEventEditor call back into ApplyControlBounds, ApplyControlProperties,
 * UpdatePropertyMenu and CompileScreenScript. Save turns each wrapper into an HMICtr through
 * ToHMICtr, and LoadScreen reverses it through ApplySaved; both use the same screenFields,
 * listProps and event-name tables, so changing a table changes both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using PelvaLin.HMI.Controls;
using PelvaLin.HMI.Script;
using InterCode;
using Lorrerix.IHMIControl;
using Lorrerix.Libraries.Forms.Docking;

public sealed partial class EventsEditorWindow : DockableWindow
{
    /// <summary>
    /// Each per-event wrapper here passes its key unchanged to OpenEventEditor, where it becomes
    /// both the editor's tab-text suffix and the key looked up in the wrapper's eventsCode.
    /// </summary>
    void OpenMouseDownEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenMouseUpEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenMouseMoveEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenKeyDownEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenKeyUpEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenClickEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenDoubleClickEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    /// <summary>
    /// Used as an editor's InitControlAction and by LoadScreen before ApplySaved. It copies the
    /// saved layout and look onto the control and always makes it visible, whatever was saved.
    /// </summary>
    void ApplyControlProperties(Control sender, HMICtr hmiCtr)
    {
        sender.Visible = true;
        sender.Name = hmiCtr.name;
        sender.Text = hmiCtr.text;
        sender.Location = hmiCtr.location;
        sender.Size = hmiCtr.size;
        sender.BackColor = hmiCtr.backColor;
        sender.ForeColor = hmiCtr.foreColor;
        // The Font constructor throws ArgumentException for a zero or negative size, so every
        // entry passed here needs a positive fontSize.
        sender.Font = new Font(hmiCtr.fontName, hmiCtr.fontSize, hmiCtr.fontStyle);
        // Anchor and Dock are set after Location and Size; a Dock other than None then lets the
        // parent lay the control out over the values just set.
        sender.Anchor = hmiCtr.anchor;
        sender.Dock = hmiCtr.dock;
    }

    /// <summary>
    /// Used as an editor's ControlPropertiesChangedAction; unlike ApplyControlProperties it touches
    /// only size and position.
    /// </summary>
    void ApplyControlBounds(Control sender, HMICtr hmiCtr)
    {
        sender.Size = hmiCtr.size;
        sender.Location = hmiCtr.location;
    }

    /// <summary>
    /// Tick goes to the timer variant because the selected component is a Timer, not a Control;
    /// OpenEventEditor's cast to Control would throw InvalidCastException for it.
    /// </summary>
    void OpenTimerTickEditor(string cmd)
    {
        OpenTimerEventEditor(cmd);
    }

    void OpenLoadEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenShownEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenResizeEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenPaintEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenEnterEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenLeaveEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenValueChangedEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenCheckedChangedEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenTextChangedEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenSelectedIndexChangedEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenDragEnterEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenDragDropEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenFocusEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenValidatingEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenActivatedEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenClosingEditor(string cmd)
    {
        OpenEventEditor(cmd);
    }

    void OpenEventEditor(string cmd)
    {
        // The same key is also skipped when CompileScreenScript gathers event blocks, so it never
        // gets an editor or a script block.
        if (cmd != ResourceStrings.ue(-444289881))
        {
            // Only the first selected component is used. It must be a Control whose Tag holds a
            // CommonCtr, otherwise a cast here throws.
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] selComps = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(selComps, 0);
                Control selCtr = (Control)selComps[0];
                CommonCtr commonCtr = (CommonCtr)selCtr.Tag;
                bool exists = false;
                // An editor is identified only by its tab text, the wrapper name plus a separator
                // plus the event key, so a second request for the same control and event shows the
                // existing tab instead of opening another.
                foreach (IDockableWindow win in DockContainer.Contents)
                {
                    EventEditorWindow existingCodeEditor = win as EventEditorWindow;
                    if (existingCodeEditor != null && existingCodeEditor.TabText == commonCtr.Name + ResourceStrings.ue(-444289870) + cmd)
                    {
                        exists = true;
                        existingCodeEditor.Show();
                        break;
                    }
                }

                if (!exists)
                {
                    // A new editor is wired to both actions and both subscriptions. Its Tag shares
                    // the selected control's wrapper, which CompileScreenScript reads back from
                    // the sender.
                    EventEditorWindow ce = new EventEditorWindow();
                    ce.ControlPropertiesChangedAction += ApplyControlBounds;
                    ce.InitControlAction += ApplyControlProperties;
                    ce.Subscribe(new EventEditorWindow.ControlActivatedHandler(UpdatePropertyMenu));
                    ce.Subscribe(new EventEditorWindow.CompileRequestHandler(CompileScreenScript));
                    ce.Show(DockContainer);
                    // TabText is the value later searches compare against, so renaming a wrapper
                    // leaves its open editors unmatched for the new name.
                    ce.TabText = commonCtr.Name + ResourceStrings.ue(-444289870) + cmd;
                    // The editor starts from the wrapper's stored code for this event; the text is
                    // not copied back here.
                    ce.codeEditor.StartEditor(commonCtr.eventsCode[cmd]);
                    ce.Tag = selCtr.Tag;
                }
            }
        }
    }

    /// <summary>
    /// Builds the whole screen script as one string in a fixed order: declarations of wrappers and
    /// plug-in controls, a separator, their initialisation, the screen's own event code, and
    /// finally only the requesting editor's wrapper's event blocks. It then compiles that text and
    /// maps any errors onto the editor's own lines.
    /// </summary>
    void CompileScreenScript(object sender)
    {
        string screenScript = string.Empty;
        // n is read once and both loops start at 1, so the screen wrapper at index 0 is never
        // declared or initialised here.
        int n = controlList.Count;
        for (int i = 1; i < n; i++)
        {
            CommonCtr comp = controlList[i];
            // Wrappers of this type get a declaration with a different prefix, and ExterCtr
            // wrappers get none.
            if (comp.Type == ResourceStrings.ue(-444286064))
            {
                screenScript = screenScript + ResourceStrings.ue(-444289161) + comp.Name + ResourceStrings.ue(-444289148);
            }
            else if (!(comp is ExterCtr))
            {
                screenScript = screenScript + comp.Type + ResourceStrings.ue(-444289138) + comp.Name + ResourceStrings.ue(-444289148);
            }
        }

        // controlTypeList gathers each plug-in ProductName once; the same list goes to both Code
        // and Compile.
        List<String> controlTypeList = new List<string>();
        foreach (Control c in hmiPanel.Controls)
        {
            if (c is IHMIControl)
            {
                IHMIControl p = (IHMIControl)c;
                // Renames the panel control to its NameId, so the control's Name matches the
                // identifier written into the script.
                c.Name = p.NameId;

                screenScript = screenScript + c.ProductName + ResourceStrings.ue(-444289870) + c.ProductName + ResourceStrings.ue(-444289138) + p.NameId + ResourceStrings.ue(-444289148);
                if (!controlTypeList.Contains(c.ProductName))
                {
                    controlTypeList.Add(c.ProductName);
                }
            }
        }
        screenScript += ResourceStrings.ue(-444289130);

        // sender must be an EventEditorWindow whose Tag holds a CommonCtr, as the open methods
        // set; otherwise the cast throws.
        CommonCtr commonCtr = (CommonCtr)((EventEditorWindow)sender).Tag;

        for (int i = 1; i < n; i++)
        {
            CommonCtr comp = controlList[i];
            if (!(comp is ExterCtr))
            {
                if (comp.Type != ResourceStrings.ue(-444286064))
                {
                    screenScript = screenScript + comp.Name + ResourceStrings.ue(-444289073) + comp.Type + ResourceStrings.ue(-444289064) + comp.Name + ResourceStrings.ue(-444289035);
                }
                else
                {
                    // A wrapper of the timer type must be a TimerCtr, since its Interval is
                    // written into the script.
                    TimerCtr tm = (TimerCtr)comp;
                    screenScript = screenScript + comp.Name + ResourceStrings.ue(-444289535);
                    screenScript = screenScript + comp.Name + ResourceStrings.ue(-444289512) + tm.Interval.ToString() + ResourceStrings.ue(-444289148);
                    screenScript = screenScript + comp.Name + ResourceStrings.ue(-444289494);
                    // Only the timer being edited gets this extra statement: editing Timer1's code
                    // adds it for Timer1, and Timer2 is initialised without it.
                    if (commonCtr.Name == comp.Name)
                    {
                        screenScript = screenScript + comp.Name + ResourceStrings.ue(-444289468) + comp.Name + ResourceStrings.ue(-444289435);
                    }
                }
            }
        }

        // A second pass over the panel emits initialisation for each plug-in, using the NameId
        // values applied to Name in the first pass.
        foreach (Control c in hmiPanel.Controls)
        {
            if (c is IHMIControl)
            {
                IHMIControl p = (IHMIControl)c;
                screenScript = screenScript + p.NameId + ResourceStrings.ue(-444289073) + c.ProductName + ResourceStrings.ue(-444289870) + c.ProductName + ResourceStrings.ue(-444289064) + p.NameId + ResourceStrings.ue(-444289035);
            }
        }
        screenScript += ResourceStrings.ue(-444289419);

        // The screen wrapper's code for this key is included in every compile, whichever control
        // is being edited. Null or empty code leaves only the surrounding text.
        CommonCtr hmiCommonCtr = controlList[0];
        if (hmiCommonCtr.eventsCode.ContainsKey(ResourceStrings.ue(-444292261)))
        {
            screenScript += ResourceStrings.ue(-444289407);
            string code = hmiCommonCtr.eventsCode[ResourceStrings.ue(-444292261)];
            if (code != null && code != string.Empty)
            {
                screenScript += code;
            }
            screenScript += ResourceStrings.ue(-444289379);
        }
        screenScript += ResourceStrings.ue(-444289368);

        // Only the edited wrapper's events are emitted. Four keys each get their own header
        // ending, any other key gets the general one, and the skipped key and the screen's key get
        // nothing.
        foreach (KeyValuePair<String, String> block in commonCtr.eventsCode)
        {
            if (block.Key != ResourceStrings.ue(-444289881))
            {
                if (block.Key == ResourceStrings.ue(-444289345))
                {
                    screenScript = screenScript + ResourceStrings.ue(-444289331) + commonCtr.Name + ResourceStrings.ue(-444289312) + block.Key + ResourceStrings.ue(-444289304);
                    screenScript = screenScript + block.Value + ResourceStrings.ue(-444290814);
                }
                else if (block.Key == ResourceStrings.ue(-444290802))
                {
                    screenScript = screenScript + ResourceStrings.ue(-444289331) + commonCtr.Name + ResourceStrings.ue(-444289312) + block.Key + ResourceStrings.ue(-444290779);
                    screenScript = screenScript + block.Value + ResourceStrings.ue(-444290814);
                }
                else if (block.Key == ResourceStrings.ue(-444292178))
                {
                    screenScript = screenScript + ResourceStrings.ue(-444289331) + commonCtr.Name + ResourceStrings.ue(-444289312) + block.Key + ResourceStrings.ue(-444290740);
                    screenScript = screenScript + block.Value + ResourceStrings.ue(-444290814);
                }
                else if (block.Key == ResourceStrings.ue(-444292113))
                {
                    screenScript = screenScript + ResourceStrings.ue(-444289331) + commonCtr.Name + ResourceStrings.ue(-444289312) + block.Key + ResourceStrings.ue(-444290711);
                    screenScript = screenScript + block.Value + ResourceStrings.ue(-444290814);
                }
                else if (block.Key != ResourceStrings.ue(-444292261))
                {
                    screenScript = screenScript + ResourceStrings.ue(-444289331) + commonCtr.Name + ResourceStrings.ue(-444289312) + block.Key + ResourceStrings.ue(-444290673);
                    screenScript = screenScript + block.Value + ResourceStrings.ue(-444290814);
                }
            }
        }

        // A new engine is created for every compile and kept in the scriptEngine field.
        scriptEngine = new ScriptEng(null, null);
        scriptEngine.Code(screenScript, controlTypeList);

        // Compile needs a Form; a throwaway one is used and is closed and disposed when the using
        // block ends.
        using (Form xForm = new Form())
        {
            bool sucess = scriptEngine.Compile(xForm, true, controlTypeList);
            xForm.Close();

            // ec is the engine's own list, so the line numbers rewritten below are changed in
            // scriptEngine.errorList itself.
            List<string> ec = scriptEngine.errorList;
            // On success the editor's errors are cleared and the first description is shown, so a
            // successful compile must leave at least one entry in errorListDesc.
            if (!sucess)
            {
                // Script lines count from the start of the screen script; the editor's from its own code.
                int first = screenScript.Substring(0, screenScript.IndexOf(((EventEditorWindow)sender).codeEditor.Code)).Split('\n').Length - 1;
                for (int k = 0; k < ec.Count; k++)
                {
                    // Each error entry must be a decimal line number, or int.Parse throws
                    // FormatException.
                    ec[k] = (int.Parse(ec[k]) - first).ToString();
                }
                ((EventEditorWindow)sender).codeEditor.LoadCompileErrors(scriptEngine.errorListDesc, ec, scriptEngine.errorColList);
                ((EventEditorWindow)sender).codeEditor.Focus();
                ((EventEditorWindow)sender).codeEditor.tsMessage.Text = ResourceStrings.ue(-444290661);
            }
            else
            {
                ((EventEditorWindow)sender).codeEditor.LoadCompileErrors(new List<string>(), new List<string>(), new List<string>());
                ((EventEditorWindow)sender).codeEditor.tsMessage.Text = scriptEngine.errorListDesc[0];
            }
        }
    }

    /// <summary>
    /// Same flow as OpenEventEditor, except that the first selected component must be a Timer whose
    /// Tag holds the TimerCtr attached in OnComponentAdded.
    /// </summary>
    void OpenTimerEventEditor(string cmd)
    {
        if (cmd != ResourceStrings.ue(-444289881))
        {
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] selComps = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(selComps, 0);
                System.Windows.Forms.Timer selCtr = (System.Windows.Forms.Timer)selComps[0];
                CommonCtr commonCtr = (CommonCtr)selCtr.Tag;
                bool exists = false;
                EventEditorWindow existingCodeEditor;
                foreach (IDockableWindow win in DockContainer.Contents)
                {
                    existingCodeEditor = win as EventEditorWindow;
                    if (existingCodeEditor != null && existingCodeEditor.TabText == commonCtr.Name + ResourceStrings.ue(-444289870) + cmd)
                    {
                        exists = true;
                        existingCodeEditor.Show();
                        break;
                    }
                }

                if (!exists)
                {
                    EventEditorWindow ce = new EventEditorWindow();
                    ce.ControlPropertiesChangedAction += ApplyControlBounds;
                    ce.InitControlAction += ApplyControlProperties;
                    ce.Subscribe(new EventEditorWindow.ControlActivatedHandler(UpdatePropertyMenu));
                    ce.Subscribe(new EventEditorWindow.CompileRequestHandler(CompileScreenScript));
                    ce.Show(DockContainer);
                    ce.TabText = commonCtr.Name + ResourceStrings.ue(-444289870) + cmd;
                    ce.codeEditor.StartEditor(commonCtr.eventsCode[cmd]);
                    ce.Tag = selCtr.Tag;
                }
            }
        }
    }

    /// <summary>
    /// Unlike OpenEventEditor, this adds both callbacks, once each, to every docked editor visited
    /// during the search.
    /// </summary>
    void OpenEventEditorAttachingHandlers(string cmd)
    {
        if (cmd != ResourceStrings.ue(-444289881))
        {
            ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
            if (selectionService.SelectionCount > 0)
            {
                object[] selComps = new object[selectionService.SelectionCount];
                selectionService.GetSelectedComponents().CopyTo(selComps, 0);
                Control selCtr = (Control)selComps[0];
                CommonCtr commonCtr = (CommonCtr)selCtr.Tag;
                bool exists = false;
                foreach (IDockableWindow win in DockContainer.Contents)
                {
                    EventEditorWindow existingCodeEditor = win as EventEditorWindow;
                    if (existingCodeEditor == null) continue;
                    // Removing before adding leaves exactly one subscription per visited editor
                    // however often it is visited; removing a handler that was never added has no
                    // effect.
                    existingCodeEditor.ControlPropertiesChangedAction -= ApplyControlBounds;
                    existingCodeEditor.ControlPropertiesChangedAction += ApplyControlBounds;
                    existingCodeEditor.InitControlAction -= ApplyControlProperties;
                    existingCodeEditor.InitControlAction += ApplyControlProperties;
                    if (existingCodeEditor.TabText == commonCtr.Name + ResourceStrings.ue(-444289870) + cmd)
                    {
                        exists = true;
                        existingCodeEditor.Show();
                        break;
                    }
                }

                if (!exists)
                {
                    // Editors created here get only the two actions, not UpdatePropertyMenu or
                    // CompileScreenScript.
                    EventEditorWindow ce = new EventEditorWindow();
                    ce.ControlPropertiesChangedAction += ApplyControlBounds;
                    ce.InitControlAction += ApplyControlProperties;
                    ce.Show(DockContainer);
                    ce.TabText = commonCtr.Name + ResourceStrings.ue(-444289870) + cmd;
                    ce.codeEditor.StartEditor(commonCtr.eventsCode[cmd]);
                    ce.Tag = selCtr.Tag;
                }
            }
        }
    }

    /// <summary>
    /// Runs only when ProjectState.ProjectFilePath is set; otherwise it shows a message.
    /// </summary>
    void ShowScreenPreview(object sender, EventArgs e)
    {
        if (ProjectState.ProjectFilePath != null)
        {
            // Each plug-in ProductName on the panel is listed once, and the list is given to the
            // runtime form before it is shown.
            List<string> filesList = new List<string>();
            foreach (Control c in hmiPanel.Controls)
            {
                if (c is IHMIControl && !filesList.Contains(c.ProductName))
                {
                    filesList.Add(c.ProductName);
                }
            }

            MainForm2 runForm = new MainForm2();
            runForm.openScreenNames = filesList;
            runForm.Show();
            // The PLC connection is made before the screen being edited is opened by its key.
            runForm.ConnectToPlc();
            runForm.OpenScreen(screenKey);
            return;
        }
        MessageBox.Show(ResourceStrings.ue(-444290648));
    }

    /// <summary>
    /// Removes, for each selected component, the first controlList entry whose name matches it,
    /// then runs the designer's Delete command.
    /// </summary>
    void DeleteSelectedControl(object sender, EventArgs e)
    {
        ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
        if (selectionService.SelectionCount > 0)
        {
            object[] selComps = new object[selectionService.SelectionCount];
            selectionService.GetSelectedComponents().CopyTo(selComps, 0);
            foreach (object selComp in selComps)
            {
                string name = string.Empty;
                // A timer without a Tag keeps an empty name for the search below.
                if (selComp is System.Windows.Forms.Timer)
                {
                    System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)selComp;
                    if (timer.Tag != null)
                    {
                        CommonCtr timerCtr = (CommonCtr)timer.Tag;
                        name = timerCtr.Name;
                    }
                }
                else
                {
                    Control selCtr = (Control)selComp;
                    CommonCtr commonCtr = (CommonCtr)selCtr.Tag;
                    name = commonCtr.Name;
                }

                // Returning here also skips the Delete command, so a selection containing the
                // component with this name deletes nothing on the surface.
                if (name == ResourceStrings.ue(-444286836))
                {
                    return;
                }

                bool found = false;
                int index = -1;
                // Only the first wrapper with the matching name is removed, so duplicate names
                // leave later entries in the list.
                for (int i = 0; i < controlList.Count; i++)
                {
                    CommonCtr comp = controlList[i];
                    if (comp.Name == name)
                    {
                        found = true;
                        index = i;
                        break;
                    }
                }
                if (found)
                {
                    controlList.RemoveAt(index);
                }
            }
        }
        // Runs whether or not anything was selected.
        commandRouter.GlobalInvoke(StandardCommands.Delete);
    }

    /// <summary>
    /// Enables the events button on every selection change. ProjectState.SelectedComponents is replaced only when
    /// something is selected, so clearing the selection leaves the previous array in place.
    /// </summary>
    void UpdateSelectionState(object sender, EventArgs e)
    {
        eventsToolButton.Enabled = true;
        ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
        if (selectionService.SelectionCount > 0)
        {
            // A new array is built each time, so holders of the previous array keep the old
            // selection.
            ProjectState.SelectedComponents = new object[selectionService.SelectionCount];
            selectionService.GetSelectedComponents().CopyTo(ProjectState.SelectedComponents, 0);
        }
    }

    /// <summary>
    /// Wrappers of the controls placed on the canvas join the screen's list.
    /// </summary>
    void AddControl(CommonCtr ctr)
    {
        controlList.Add(ctr);
        // Any added wrapper marks the screen as changed until the next Save.
        HasUnsavedChanges = true;
    }

    /// <summary>
    /// A control created on the surface takes its site's name (Mono's controls do not read it
    /// from the site). A timer is a component, not a control, so the canvas does not wrap it: it
    /// gets its TimerCtr here.
    /// </summary>
    void OnComponentAdded(object sender, ComponentEventArgs e)
    {
        Control control = e.Component as Control;
        if (control != null && control.Name.Length == 0)
            control.Name = e.Component.Site.Name;
        System.Windows.Forms.Timer timer = e.Component as System.Windows.Forms.Timer;
        // The Tag check means a timer is wrapped only once; LoadScreen reads this Tag straight
        // after creating a timer.
        if (timer != null && timer.Tag == null)
        {
            TimerCtr timerCtr = new TimerCtr();
            timerCtr.SetName(timer.Site.Name);
            // When the timer's wrapper reports a chosen event, OpenEditorForEvent opens the
            // matching editor.
            timerCtr.ChangeEvent += new TimerCtr.TimerChangeHandler(OpenEditorForEvent);
            timer.Tag = timerCtr;
            controlList.Add(timerCtr);
            HasUnsavedChanges = true;
        }
    }

    /// <summary>
    /// A wrapper reports the event chosen for its control: its code editor opens.
    /// </summary>
    void OpenEditorForEvent(string ev)
    {
        // The screen is marked changed even when no editor ends up opening.
        HasUnsavedChanges = true;
        // Every case except Tick ends in OpenEventEditor with ev unchanged; Tick is the only one
        // taking the timer path.
        switch (ev)
        {
            case "Click": OpenClickEditor(ev); break;
            case "DblClick": OpenDoubleClickEditor(ev); break;
            case "KeyDown": OpenKeyDownEditor(ev); break;
            case "Load": OpenLoadEditor(ev); break;
            case "FormClosing": OpenClosingEditor(ev); break;
            case "CheckedChanged": OpenCheckedChangedEditor(ev); break;
            case "SelectedIndexChanged": OpenSelectedIndexChangedEditor(ev); break;
            case "TextChanged": OpenTextChangedEditor(ev); break;
            case "Scroll": OpenValueChangedEditor(ev); break;
            case "Tick": OpenTimerTickEditor(ev); break;
            default: OpenEventEditor(ev); break;
        }
    }

    void SaveClick(object sender, EventArgs e)
    {
        Save();
    }

    /// <summary>
    /// Standard controls. The timer is not offered: Mono's design surface fails selecting a
    /// component that is not a control (a timer of a saved screen still loads).
    /// </summary>
    static readonly Type[] standardControls = { typeof(Button), typeof(CheckBox), typeof(ComboBox), typeof(DataGridView), typeof(HScrollBar), typeof(Label), typeof(ListBox), typeof(PictureBox), typeof(ProgressBar), typeof(RadioButton), typeof(RichTextBox), typeof(TextBox), typeof(TrackBar), typeof(VScrollBar) };

    /// <summary>
    /// Gauges, displays, shapes and the chart.
    /// </summary>
    static readonly Type[] miscellaneousControls = { typeof(GraphComponents.BarGraph), typeof(DigDisplay.DigitalDisplay), typeof(AGaugeApp.AGauge), typeof(Shapes.ShapeControl), typeof(GraphLed.GraphLed), typeof(ToggleButton.ToggleButton), typeof(System.Windows.Forms.DataVisualization.Charting.Chart) };

    /// <summary>
    /// Fills the toolbox from standardControls, one item per type, in array order.
    /// </summary>
    void ToolboxsvrcLoadToolboxItems(IToolboxService toolboxService)
    {
        foreach (Type t in standardControls)
            toolboxService.AddToolboxItem(new ToolboxItem(t));
    }

    /// <summary>
    /// Fills the toolbox from miscellaneousControls, one item per type, in array order.
    /// </summary>
    void Toolboxsvrc_Load_Miscellaneous(IToolboxService toolboxService)
    {
        foreach (Type t in miscellaneousControls)
            toolboxService.AddToolboxItem(new ToolboxItem(t));
    }

    /// <summary>
    /// Plug-in controls: every IHMIControl in the DLLs beside the program.
    /// </summary>
    void LoadPlugInControls(IToolboxService toolboxService)
    {
        // Every DLL in the program's start-up folder is scanned, including those that hold no
        // controls.
        foreach (string dll in System.IO.Directory.GetFiles(System.Windows.Forms.Application.StartupPath, "*.dll"))
        {
            // Any failure while loading or reading one DLL is ignored, and the scan goes on with
            // the next file.
            try
            {
                // Only public, concrete types that are both an IHMIControl and a Control become
                // items.
                foreach (Type t in System.Reflection.Assembly.LoadFrom(dll).GetExportedTypes())
                    if (typeof(IHMIControl).IsAssignableFrom(t) && typeof(Control).IsAssignableFrom(t) && !t.IsAbstract)
                        toolboxService.AddToolboxItem(new ToolboxItem(t));
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// HMICtr fields and the wrapper or control properties they hold, in the order they are
    /// applied (a range before its value).
    /// </summary>
    static readonly string[,] screenFields = {
        { "text", "Text" }, { "size", "Size" }, { "backColor", "BackColor" }, { "foreColor", "ForeColor" },
        { "anchor", "Anchor" }, { "dock", "Dock" }, { "variable", "Variable" }, { "variableValue", "VariableValue" },
        { "order", "Order" }, { "textAlligment", "TextAlign" }, { "check", "Checked" }, { "check", "On" },
        { "borderStyle", "BorderStyle" }, { "items", "Items" }, { "items", "Columns" }, { "rows", "Rows" },
        { "maximun", "Maximum" }, { "minimun", "Minimum" }, { "value", "Value" }, { "multiline", "Multiline" },
        { "scrollBars", "ScrollBars" }, { "style", "Style" }, { "imageLayout", "BackgroundImageLayout" },
        { "sizeMode", "SizeMode" }, { "largeChange", "LargeChange" }, { "smallChange", "SmallChange" },
        { "tickFreq", "TickFrequency" }, { "orientation", "Orientation" }, { "tickstyle", "TickStyle" },
        { "interval", "Interval" }, { "interval", "RefreshInterval" }, { "enabled", "Enabled" },
        { "controlBox", "ControlBox" }, { "controlBox", "Interlocked" }, { "maximizeBox", "MaximizeBox" },
        { "minimizeBox", "MinimizeBox" }, { "opacity", "Opacity" }, { "topMost", "TopMost" },
        { "startPos", "FormStartPosition" }, { "border", "FormBorderStyle" }, { "state", "FormWindowsState" },
        { "startUpPage", "StartUpPage" }, { "location", "Location" } };

    /// <summary>
    /// The properties MainScreen.BuildScreen reads from listaProp, by index, for each control type.
    /// </summary>
    static readonly Dictionary<string, string[]> listProps = new Dictionary<string, string[]>() {
        { "BarGraph", new string[] { "AboveRangeColor", "AboveRangeValue", "BackgroundImage", "BarColor", "BarGraduation", "BarValue", "BelowRangeColor", "BelowRangeValue", "MaximumValue", "MinimumValue", "ShowRangeLines", "ShowRangeValues", "ValueAlignment", "Vertical" } },
        { "DigitalDisplay", new string[] { "TotalCharCount", "TextAllignment", "BackColor_1", "BackColor_2" } },
        { "AGauge", new string[] { "BaseArcColor", "BaseArcRadius", "BaseArcStart", "BaseArcSweep", "BaseArcWidth", "Center", "MaxValue", "MinValue", "NeedleColor1", "NeedleColor2", "NeedleRadius", "NeedleType", "NeedleWidth", "RangesColor", "RangesEnabled", "RangesEndValue", "RangesInnerRadius", "RangesOuterRadius", "RangesStartValue", "ScaleLinesInterColor", "ScaleLinesInterInnerRadius", "ScaleLinesInterOuterRadius", "ScaleLinesInterWidth", "ScaleLinesMajorColor", "ScaleLinesMajorInnerRadius", "ScaleLinesMajorOuterRadius", "ScaleLinesMajorStepValue", "ScaleLinesMajorWidth", "ScaleLinesMinorColor", "ScaleLinesMinorInnerRadius", "ScaleLinesMinorNumOf", "ScaleLinesMinorOuterRadius", "ScaleLinesMinorWidth", "ScaleNumbersColor", "ScaleNumbersFormat", "ScaleNumbersRadius", "ScaleNumbersRotation", "ScaleNumbersStartScaleLine", "ScaleNumbersStepScaleLines", "Value" } },
        { "ShapeControl", new string[] { "BackColor", "BorderColor", "BorderWidth", "CenterColor", "Shape", "SurroundColor", "UseGradient" } } };

    /// <summary>
    /// The wrapper's property of that name, else the control's.
    /// </summary>
    static System.Reflection.PropertyInfo FindProperty(CommonCtr ctr, string name, out object owner)
    {
        // owner starts as the wrapper. It switches to the control only when the wrapper lacks a
        // readable property of that name and a control exists, so callers must read the value from
        // owner, not from ctr. Null is returned when neither has the property.
        owner = ctr;
        System.Reflection.PropertyInfo p = ctr.GetType().GetProperty(name);
        if ((p == null || !p.CanRead) && ctr.Control != null)
        {
            owner = ctr.Control;
            p = ctr.Control.GetType().GetProperty(name);
        }
        return p;
    }

    /// <summary>
    /// The screen entry in the form MainScreen.BuildScreen reads: its type key, the fixed name
    /// "screen", and the event keys that its handlers call.
    /// </summary>
    static string[,] screenEvents = { { "DblClick", "doubleClick" }, { "Load", "EventLoad" } };
    /// <summary>
    /// Each row pairs an editor event key with its saved key; ToHMICtr maps the first column to the
    /// second, and LoadScreen maps back. For example, Tick is saved as OnTimer and loaded back as
    /// Tick.
    /// </summary>
    static string[,] controlEvents = { { "DblClick", "DoubleClick" }, { "Tick", "OnTimer" } };

    static HMICtr ToHMICtr(CommonCtr ctr)
    {
        Control c = ctr.Control;
        // The entry is named after the control when there is one, otherwise after the wrapper, as
        // for a timer or the screen.
        HMICtr h = new HMICtr(c != null ? c.Name : ctr.Name);
        // When the wrapper is none of the three special kinds, the control must be non-null, since
        // its runtime type name becomes the type.
        h.type = ctr is FormCtr ? "HMIScrStruct" : ctr is ExterCtr ? "ScriptVariable" : ctr is TimerCtr ? "Timer" : c.GetType().Name;
        object owner;
        // Each first-column name must be a public HMICtr field. A property is copied only when its
        // type equals the field type exactly, and a row sharing a field with an earlier one
        // overwrites it: if both Checked and On exist, On's value is kept.
        for (int i = 0; i < screenFields.GetLength(0); i++)
        {
            System.Reflection.FieldInfo f = typeof(HMICtr).GetField(screenFields[i, 0]);
            System.Reflection.PropertyInfo p = FindProperty(ctr, screenFields[i, 1], out owner);
            if (p != null && p.CanRead && p.PropertyType == f.FieldType)
                f.SetValue(h, p.GetValue(owner, null));
        }
        if (ctr.Font != null)
        {
            h.fontName = ctr.Font.Name;
            h.fontSize = ctr.Font.Size;
            h.fontStyle = ctr.Font.Style;
        }
        // Picture, when the wrapper has it, must hold a string; it goes to the background image
        // for the screen and to the image for any other control.
        System.Reflection.PropertyInfo picture = ctr.GetType().GetProperty("Picture");
        if (picture != null)
        {
            if (ctr is FormCtr)
                h.backgrounImage = (string)picture.GetValue(ctr, null);
            else
                h.image = (string)picture.GetValue(ctr, null);
        }
        string[,] events = ctr is FormCtr ? screenEvents : controlEvents;
        foreach (KeyValuePair<string, string> code in ctr.eventsCode)
        {
            string key = code.Key;
            for (int i = 0; i < events.GetLength(0); i++)
                if (key == events[i, 0])
                    key = events[i, 1];
            // Entries under the key None are not saved.
            if (code.Key != "None")
                h.eventsCode[key] = code.Value;
        }
        if (ctr is FormCtr)
        {
            h.name = "screen";
            h.visible = true;
        }
        else if (ctr is ExterCtr)
        {
            ((ExterCtr)ctr).ReadProperties();
            h.variable = ((ExterCtr)ctr).Lib;
            h.fontName = "ScriptVariable";
            h.listaProp = ((ExterCtr)ctr).propCol;
        }
        else if (listProps.ContainsKey(h.type))
        {
            // Values are stored by position in listProps order, and each listed name must exist on
            // the wrapper or the control, since a missing one leaves p null.
            foreach (string name in listProps[h.type])
            {
                System.Reflection.PropertyInfo p = FindProperty(ctr, name, out owner);
                h.listaProp.Add(p.GetValue(owner, null));
            }
        }
        return h;
    }

    /// <summary>
    /// Writes the designed screen into the project file under this screen's key, entry 0 the
    /// screen itself.
    /// </summary>
    public void Save()
    {
        // The whole project file is read first, so other screens are kept and only this screen's
        // key is replaced.
        ProgramData data = new ProgramDataLoader().LoadProgramData(projectFile);
        List<HMICtr> screen = new List<HMICtr>();
        // Entries keep controlList order, so the screen wrapper is saved first.
        foreach (CommonCtr ctr in controlList)
            screen.Add(ToHMICtr(ctr));
        data.HMIScreens[screenKey] = screen;
        data.SaveProgramData(projectFile);
        HasUnsavedChanges = false;
    }

    /// <summary>
    /// Sets the wrapper's or the control's properties from a saved entry.
    /// </summary>
    static void ApplySaved(object target, HMICtr h, string type)
    {
        // Uses the same table as ToHMICtr, so rows are applied in its order. A TrackBar saved with
        // Maximum 200 and Value 150 gets Maximum first; setting Value first would exceed the
        // default range and fail.
        for (int i = 0; i < screenFields.GetLength(0); i++)
        {
            System.Reflection.FieldInfo f = typeof(HMICtr).GetField(screenFields[i, 0]);
            System.Reflection.PropertyInfo p = target.GetType().GetProperty(screenFields[i, 1]);
            // A row is applied only when the property is writable, has exactly the field's type,
            // and the saved value is non-null and differs from the current one; a failing setter
            // is ignored.
            if (p != null && p.CanWrite && p.PropertyType == f.FieldType && f.GetValue(h) != null && !f.GetValue(h).Equals(p.GetValue(target, null)))
            {
                try { p.SetValue(target, f.GetValue(h), null); }
                catch { }
            }
        }
        // List values are applied only when their count equals the table's count for that type,
        // and each must be an instance of the property's type.
        if (listProps.ContainsKey(type) && h.listaProp.Count == listProps[type].Length)
        {
            for (int i = 0; i < h.listaProp.Count; i++)
            {
                System.Reflection.PropertyInfo p = target.GetType().GetProperty(listProps[type][i]);
                if (p != null && p.CanWrite && p.PropertyType.IsInstanceOfType(h.listaProp[i]))
                    p.SetValue(target, h.listaProp[i], null);
            }
        }
        System.Reflection.PropertyInfo picture = target.GetType().GetProperty("Picture");
        // The screen restores its background image, other controls their image; an empty or null
        // path leaves Picture alone.
        string path = type == "HMIScrStruct" ? h.backgrounImage : h.image;
        if (picture != null && !string.IsNullOrEmpty(path))
            picture.SetValue(target, path, null);
    }

    /// <summary>
    /// Puts the saved screen back on the canvas: each control is created on the surface with its
    /// saved properties, gets its wrapper as a placed control does, and the wrapper takes the
    /// saved values and event code.
    /// </summary>
    void LoadScreen()
    {
        ProgramData data = new ProgramDataLoader().LoadProgramData(projectFile);
        // A project without this screen's key leaves the canvas as it is.
        if (!data.HMIScreens.ContainsKey(screenKey))
            return;
        IDesignerHost host = (IDesignerHost)designServices.GetService(typeof(IDesignerHost));
        foreach (HMICtr h in data.HMIScreens[screenKey])
        {
            CommonCtr ctr;
            string[,] events = controlEvents;
            // The saved screen entry is applied to the existing wrapper at index 0 and resizes the
            // panel, and its events use the screen's key table.
            if (h.type == "HMIScrStruct")
            {
                ctr = controlList[0];
                hmiPanel.Size = h.size;
                events = screenEvents;
            }
            else if (h.type == "Timer")
            {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)host.CreateComponent(typeof(System.Windows.Forms.Timer), h.name);
                // The timer's wrapper must already be on its Tag when CreateComponent returns, as
                // OnComponentAdded attaches it.
                ctr = (CommonCtr)timer.Tag;
            }
            else
            {
                Type type;
                // The type comes from a DLL in the start-up folder named after the variable, in a
                // namespace of the same name: a variable Foo loads Foo.dll and type Foo.Foo.
                if (h.type == "ScriptVariable")
                    type = System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, h.variable + ".dll")).GetType(h.variable + "." + h.variable);
                else
                {
                    // Other type names are matched only against the two built-in toolbox arrays;
                    // an entry whose type is not found is skipped with no control or wrapper.
                    Predicate<Type> named = delegate(Type t) { return t.Name == h.type; };
                    type = Array.Find(standardControls, named) ?? Array.Find(miscellaneousControls, named);
                }
                if (type == null)
                    continue;
                Control control = (Control)host.CreateComponent(type, h.name);
                if (h.type == "ScriptVariable")
                {
                    ((IHMIControl)control).SetControlProperties(h.listaProp);
                }
                else
                {
                    ApplyControlProperties(control, h);
                    ApplySaved(control, h, h.type);
                }
                hmiPanel.Controls.Add(control);
                // The wrapper is read from the Tag after the control joins the panel.
                ctr = (CommonCtr)control.Tag;
                // An ExterCtr wrapper gets neither saved wrapper values nor event code here.
                if (ctr is ExterCtr)
                    continue;
            }
            ApplySaved(ctr, h, h.type);
            foreach (KeyValuePair<string, string> code in h.eventsCode)
            {
                string key = code.Key;
                // Saved event keys are mapped back to editor keys: EventLoad becomes Load for the
                // screen, OnTimer becomes Tick for a timer.
                for (int i = 0; i < events.GetLength(0); i++)
                    if (key == events[i, 1])
                        key = events[i, 0];
                ctr.CodeEvents(key, code.Value);
            }
        }
    }
}
