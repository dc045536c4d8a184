using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using InterCode;
using PelvaLin.HMI.Controls;
using Lorrerix.Libraries.Forms.Docking;

/// <summary>
/// Code editor document for one event of one control: its Tag is the control's CommonCtr, its tab
/// text the control's name and the event. What is typed is kept in the wrapper's eventsCode.
/// </summary>
public sealed class EventEditorWindow : DockableWindow
{
    public delegate void ControlAction(Control sender, HMICtr hmiCtr);
    public delegate void ControlActivatedHandler(CommonCtr ctr);
    public delegate void CompileRequestHandler(object sender);

    public event ControlAction ControlPropertiesChangedAction;
    public event ControlAction InitControlAction;
    private ControlActivatedHandler controlActivated;
    private CompileRequestHandler compileRequested;

    public ScriptEditor codeEditor;
    private ToolStrip toolStrip;
    private ToolStripButton compileButton;

    public EventEditorWindow()
    {
        codeEditor = new ScriptEditor();
        codeEditor.Dock = DockStyle.Fill;
        codeEditor.CodeChanged += new EventHandler(StoreCode);
        compileButton = new ToolStripButton("Compile", null, new EventHandler(CompileClick));
        toolStrip = new ToolStrip();
        toolStrip.Items.Add(compileButton);
        Controls.Add(codeEditor);
        Controls.Add(toolStrip);
        ShowHint = DockState.Document;
        ClientSize = new Size(600, 400);
        Enter += new EventHandler(ControlActivated);
    }

    /// <summary>
    /// Told when the editor becomes active, with the control whose code it holds.
    /// </summary>
    public void Subscribe(ControlActivatedHandler handler)
    {
        controlActivated += handler;
    }

    /// <summary>
    /// Told when the screen script is to be compiled; the sender is this editor.
    /// </summary>
    public void Subscribe(CompileRequestHandler handler)
    {
        compileRequested += handler;
    }

    /// <summary>
    /// The event this editor holds: its tab text less the control's name and the separator.
    /// </summary>
    private string EventKey
    {
        get
        {
            CommonCtr ctr = Tag as CommonCtr;
            string prefix = ctr == null ? string.Empty : ctr.Name + ResourceStrings.ue(-444289870);
            return TabText.StartsWith(prefix) ? TabText.Substring(prefix.Length) : TabText;
        }
    }

    private void StoreCode(object sender, EventArgs e)
    {
        CommonCtr ctr = Tag as CommonCtr;
        if (ctr != null)
            ctr.CodeEvents(EventKey, codeEditor.Code);
    }

    private void CompileClick(object sender, EventArgs e)
    {
        StoreCode(sender, e);
        if (compileRequested != null)
            compileRequested(this);
    }

    private void ControlActivated(object sender, EventArgs e)
    {
        if (controlActivated != null && Tag is CommonCtr)
            controlActivated((CommonCtr)Tag);
    }
}

/// <summary>
/// The script text with the compile errors below it and a status line.
/// </summary>
public sealed class ScriptEditor : UserControl
{
    public event EventHandler CodeChanged;
    public ToolStripStatusLabel tsMessage;
    private RichTextBox editor;
    private ListView errors;
    private StatusStrip statusStrip;
    private bool starting;

    public ScriptEditor()
    {
        editor = new RichTextBox();
        editor.Dock = DockStyle.Fill;
        editor.AcceptsTab = true;
        editor.WordWrap = false;
        editor.Font = new Font(FontFamily.GenericMonospace, 10F);
        editor.TextChanged += new EventHandler(EditorTextChanged);
        errors = new ListView();
        errors.Dock = DockStyle.Bottom;
        errors.Height = 90;
        errors.View = View.Details;
        errors.FullRowSelect = true;
        errors.Columns.Add("Line", 50);
        errors.Columns.Add("Column", 60);
        errors.Columns.Add("Error", 480);
        tsMessage = new ToolStripStatusLabel();
        statusStrip = new StatusStrip();
        statusStrip.Items.Add(tsMessage);
        Controls.Add(editor);
        Controls.Add(errors);
        Controls.Add(statusStrip);
    }

    public string Code
    {
        get { return editor.Text; }
    }

    /// <summary>
    /// Shows the code of the event; this is no change of it.
    /// </summary>
    public void StartEditor(string code)
    {
        starting = true;
        editor.Text = code == null ? string.Empty : code;
        starting = false;
    }

    /// <summary>
    /// Lists the errors of the last compile (empty lists clear them).
    /// </summary>
    public void LoadCompileErrors(List<string> descriptions, List<string> lines, List<string> columns)
    {
        errors.Items.Clear();
        for (int i = 0; i < descriptions.Count; i++)
        {
            ListViewItem item = new ListViewItem(i < lines.Count ? lines[i] : string.Empty);
            item.SubItems.Add(i < columns.Count ? columns[i] : string.Empty);
            item.SubItems.Add(descriptions[i]);
            errors.Items.Add(item);
        }
    }

    private void EditorTextChanged(object sender, EventArgs e)
    {
        if (!starting && CodeChanged != null)
            CodeChanged(this, e);
    }
}
