/*
 * Builds an operator screen at run time from a list of HMICtr descriptions and then keeps it in
 * step with the controller. BuildScreen makes a WinForms control for each description and wires
 * its events. It then writes C# script text in which every control becomes a field bound in Init,
 * and hands that text to ScriptEng to compile. Initialize runs and the refresh timer starts only
 * when compilation succeeds. Control events write bound values through the SetVar overloads and
 * then run the script method named "<control>_<event>". Each timer tick reads values back through
 * CommUtils into every control that holds a variable name, and all reads and writes happen only
 * while MainForm reports run mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using PelvaLin.HMI.Script;
using InterCode;
using Lorrerix.PLCEngine;

/// <summary>
/// Description of HMI.
/// </summary>
public sealed class MainScreen : Form
{
    /// <summary>
    /// Owns tmrHMI, because the timer is created with this container, so disposing the container in
    /// Dispose also stops and releases the timer.
    /// </summary>
    private IContainer components;
    /// <summary>
    /// Refresh timer for bound controls. It starts at 500 ms, is overwritten by the screen
    /// description's interval, and is enabled only after the script compiles.
    /// </summary>
    private System.Windows.Forms.Timer tmrHMI;
    /// <summary>
    /// Compiled script engine for this screen. It stays null until BuildScreen creates it, so every
    /// event handler below returns early until then.
    /// </summary>
    private ScriptEng EventScrpt;
    /// <summary>
    /// Subscribers for screen names that the script raises through ScreenCallEvent. It is changed
    /// only through the synchronized add and remove methods.
    /// </summary>
    private MessageHandler VarTrigEvent;
    private CommUtils Comm;
    /// <summary>
    /// Maps variable names, and keys of the form "out&lt;module&gt;_&lt;point&gt;", to the integer
    /// index that CommUtils takes for reads and forces.
    /// </summary>
    private Dictionary<string, int> myOnLineVars;
    /// <summary>
    /// Controls refreshed on every tick. It is rebuilt empty on each BuildScreen call, and only
    /// controls whose description names a variable are added.
    /// </summary>
    private List<Control> frmHMIControls;
    /// <summary>
    /// Maps a counter address string, the part of a clrVariables entry before its comma, to the
    /// position passed to Comm.varCNT.
    /// </summary>
    private Dictionary<string, int> myVarCNT;
    /// <summary>
    /// Filled from the same program data as myVarCNT whenever a project file path is set.
    /// </summary>
    private Dictionary<string, int> myVarTMR;
    /// <summary>
    /// Source of run mode for every read, write and tick. It must be set by BuildScreen before any
    /// event or timer tick arrives.
    /// </summary>
    private MainForm2 MainForm;

    /// <summary>
    /// Signature shared by the screen-name subscribers and RaiseMessage; the string is the name the
    /// script passes up.
    /// </summary>
    public delegate void MessageHandler(string msg);

    /// <summary>
    /// Creates only the designer parts: the timer and the form-level events. The screen has no
    /// controls until BuildScreen runs.
    /// </summary>
    public MainScreen()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Releases the designer container only on an explicit dispose, not on finalization. The base
    /// class then tears down the form and its child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing == true)
        {
            // Disposing the container also disposes tmrHMI, so no tick can reach a disposed form
            // after this.
            if (components != null) components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets form defaults and hooks the form-level events. BuildScreen later overwrites size, text,
    /// position and timer interval from the screen description. KeyPreview is turned on so that the
    /// form sees keys before the focused control.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MainScreen));
        tmrHMI = new System.Windows.Forms.Timer(components);
        SuspendLayout();
        // 
        // tmrHMI
        // 
        tmrHMI.Interval = 500;
        tmrHMI.Tick += new EventHandler(tmrHMI_Tick);
        // 
        // frmHMI
        // 
        AutoScaleDimensions = new SizeF(8F, 16F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(389, 330);
        Icon = (Icon)resources.GetObject("$this.Icon");
        KeyPreview = true;
        Margin = new Padding(4, 4, 4, 4);
        Name = "frmHMI";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "frmHMI";
        Load += new EventHandler(FrmHMILoad);
        DoubleClick += new EventHandler(frmHMI_DoubleClick);
        Click += new EventHandler(FrmHMIClick);
        FormClosing += new FormClosingEventHandler(FrmHMIFormClosing);
        KeyDown += new KeyEventHandler(Form_KeyDown);
        ResumeLayout(false);
    }

    /// <summary>
    /// The Synchronized attribute locks on this instance, so handlers added and removed from
    /// different threads are not lost when the delegate is combined.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddMessageHandler(MessageHandler handler)
    {
        VarTrigEvent += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveMessageHandler(MessageHandler handler)
    {
        // Removing a handler that was never added leaves the delegate unchanged.
        VarTrigEvent -= handler;
    }

    /// <summary>
    /// Does nothing when nobody has subscribed. Otherwise every subscriber receives msg
    /// synchronously, in the order it was added.
    /// </summary>
    public void RaiseMessage(string msg)
    {
        if (VarTrigEvent != null)
        {
            VarTrigEvent(msg);
        }
    }

    /// <summary>
    /// Returns true only when the generated script compiles. ControlsIn must hold at least one
    /// entry, because entry 0 is treated as the screen itself. The script loops skip entry 0 for
    /// field declarations, and Initialize takes its EventLoad code from entry 0.
    /// </summary>
    public bool BuildScreen(List<HMICtr> ControlsIn, MainForm2 MainFormIn, CommUtils Comm)
    {
        string errorTxt;
        bool Valid;

        // The communication object is kept for SetVar and the readers, and is also handed to the
        // script engine further down.
        this.Comm = Comm;
        // A fresh list on each call, so only controls built in this call are refreshed by the
        // timer.
        frmHMIControls = new List<Control>();
        MainForm = MainFormIn;

        // The three maps are reloaded only when ProjectState.ProjectFilePath is set. Otherwise they keep what
        // they held before, which is null on a fresh form. SetVar and the readers dereference
        // myOnLineVars as soon as ProjectState.clrVariables holds the requested name.
        if (ProjectState.ProjectFilePath != null)
        {
            // Loads the program data once per build. Its maps supply the indices that turn
            // variable names into CommUtils slots.
            ProgramData program = new ProgramDataLoader().LoadProgramData(ProjectState.ProjectFilePath);

            myOnLineVars = program.OnLineVars;
            myVarCNT = program.varCNT;
            myVarTMR = program.varTMR;
        }

        // First pass: create and configure each control. Z-order and script generation wait until
        // every control exists.
        foreach (HMICtr HMIControl in ControlsIn)
        {
            switch (HMIControl.type)
            {
                // This entry describes the form itself, so its properties go onto this window
                // rather than onto a new control.
                case "HMIScrStruct":
                    Name = HMIControl.name;
                    Text = HMIControl.text;
                    Size = HMIControl.size;
                    BackColor = HMIControl.backColor;
                    ForeColor = HMIControl.foreColor;

                    // The font is built from name, size and style. An unknown font name makes GDI+
                    // substitute a fallback family rather than fail.
                    Font sccFont = new Font(HMIControl.fontName, HMIControl.fontSize, HMIControl.fontStyle);
                    Font = sccFont;

                    // A missing or unreadable background image is ignored and leaves the form
                    // without one. Image.FromFile keeps the file open while the image is alive.
                    try { BackgroundImage = Image.FromFile(HMIControl.backgrounImage); }
                    catch { }

                    ControlBox = HMIControl.controlBox;
                    MaximizeBox = HMIControl.maximizeBox;
                    MinimizeBox = HMIControl.minimizeBox;
                    StartPosition = HMIControl.startPos;
                    // WindowState is applied before Location, so a normal-state window ends at the
                    // stored location.
                    WindowState = HMIControl.state;
                    Opacity = HMIControl.opacity;

                    Visible = HMIControl.visible;
                    TopMost = HMIControl.topMost;
                    
                    Location = HMIControl.location;

                    // The refresh period comes from the screen description. The WinForms timer
                    // rejects values of zero or less with ArgumentOutOfRangeException, which stops
                    // the build here.
                    tmrHMI.Interval = HMIControl.interval;

                    break;
                // Buttons keep their whole HMICtr in Tag, so hmiButton_Click can read variable and
                // variableValue. Because of that Tag, buttons are never added to the refresh list.
                case "Button":
                    {
                        Button hmiButton = new Button();
                        hmiButton.Click += (new EventHandler(hmiButton_Click));
                        // AssignProperties sets the common properties first, so the type-specific
                        // settings after it take precedence.
                        AssignProperties(hmiButton, HMIControl);
                        hmiButton.TextAlign = HMIControl.textAlligment;
                        // An empty or missing image path simply leaves the button without an
                        // image.
                        try { hmiButton.Image = Image.FromFile(HMIControl.image); }
                        catch { }
                        hmiButton.Tag = HMIControl;
                        Controls.Add(hmiButton);
                        // Size and location are applied again once the control is parented, so the
                        // stored geometry is what remains after Controls.Add.
                        BoundPropsToForm(hmiButton, HMIControl);
                        break;
                    }

                case "CheckBox":
                    {
                        var chkControl = new CheckBox();
                        // CheckedChanged is hooked before Checked is set at the line below. A
                        // stored check of true therefore fires the handler during the build, but
                        // Tag is still unset and the script engine does not exist yet, so nothing
                        // is forced or run.
                        chkControl.CheckedChanged += (new EventHandler(chkControl_CheckedChanged));
                        chkControl.Click += (new EventHandler(chkControl_Click));
                        AssignProperties(chkControl, HMIControl);
                        chkControl.TextAlign = HMIControl.textAlligment;
                        // Setting false on a new box raises no CheckedChanged, since the default
                        // is already unchecked.
                        chkControl.Checked = HMIControl.check;
                        Controls.Add(chkControl);
                        BoundPropsToForm(chkControl, HMIControl);

                        // Only boxes naming a variable get a string Tag and join the refresh list;
                        // the tick then writes GetVarBool into Checked.
                        if (HMIControl.variable != String.Empty)
                        {
                            chkControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(chkControl);
                        }
                        break;
                    }

                case "ComboBox":
                    {
                        ComboBox cmbcControl = new ComboBox();
                        cmbcControl.Click += (new EventHandler(cmbcControl_Click));

                        cmbcControl.SelectedIndexChanged += (new EventHandler(cmbcControl_SelectedIndexChanged));

                        AssignProperties(cmbcControl, HMIControl);
                        if (HMIControl.items != null)
                        {
                            // Items are added as given. Selecting one raises SelectedIndexChanged,
                            // which runs the script but forces no variable.
                            cmbcControl.Items.AddRange(HMIControl.items);
                        }

                        Controls.Add(cmbcControl);
                        BoundPropsToForm(cmbcControl, HMIControl);
                        break;
                    }

                case "DataGridView":
                    {
                        DataGridView dgvControl = new DataGridView();
                        dgvControl.CellContentClick += (new DataGridViewCellEventHandler(dgvControl_CellContentClick));
                        dgvControl.Click += (new EventHandler(dgvControl_Click));
                        dgvControl.DoubleClick += (new EventHandler(dgvControl_DoubleClick));

                        AssignProperties(dgvControl, HMIControl);
                        if (HMIControl.items != null)
                        {
                            // Each item becomes one column whose name and header are the same
                            // text. An item list of Speed and Temp gives two columns with those
                            // headers.
                            foreach (string Item in HMIControl.items)
                            {
                                dgvControl.Columns.Add(Item, Item);
                            }
                        }
                        if (HMIControl.rows > 0)
                        {
                            // Adds that many empty rows. The grid needs at least one column for
                            // this, otherwise Rows.Add throws and the build stops.
                            dgvControl.Rows.Add(HMIControl.rows);
                        }
                        Controls.Add(dgvControl);
                        BoundPropsToForm(dgvControl, HMIControl);

                        break;
                    }

                case "HScrollBar":
                    {
                        HScrollBar hscrControl = new HScrollBar();
                        // Scroll is the only event hooked here. It writes the bar's Value to the
                        // bound variable and then runs "<name>_Scroll".
                        hscrControl.Scroll += (new ScrollEventHandler(hscrControl_Scroll));

                        AssignProperties(hscrControl, HMIControl);

                        // Maximum and Minimum are set before Value, because Value must fall inside
                        // Minimum..Maximum. Otherwise the setter throws
                        // ArgumentOutOfRangeException and BuildScreen stops.
                        hscrControl.Maximum = HMIControl.maximun;
                        hscrControl.Minimum = HMIControl.minimun;
                        hscrControl.Value = HMIControl.value;

                        Controls.Add(hscrControl);
                        BoundPropsToForm(hscrControl, HMIControl);

                        // A bound scroll bar is refreshed each tick from GetVarInt, so values
                        // outside its range throw and are skipped by the tick's catch.
                        if (HMIControl.variable != String.Empty)
                        {
                            hscrControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(hscrControl);
                        }
                        break;
                    }
                case "Label":
                    {
                        // Labels never write to the controller; when bound, the tick replaces
                        // their Text with GetVar's string.
                        Label lblControl = new Label();
                        lblControl.Click += (new EventHandler(lblControl_Click));
                        lblControl.DoubleClick += (new EventHandler(lblControl_DoubleClick));

                        AssignProperties(lblControl, HMIControl);

                        // An image path that is empty or cannot be loaded leaves the label without
                        // an image.
                        try { lblControl.Image = Image.FromFile(HMIControl.image); }
                        catch { }
                        lblControl.TextAlign = HMIControl.textAlligment;
                        lblControl.BorderStyle = HMIControl.borderStyle;
                        Controls.Add(lblControl);
                        BoundPropsToForm(lblControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            lblControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(lblControl);
                        }
                        break;
                    }

                case "ListBox":
                    {
                        ListBox lstControl = new ListBox();
                        lstControl.Click += (new EventHandler(lstControl_Click));
                        lstControl.SelectedIndexChanged += (new EventHandler(lstControl_SelectedIndexChanged));

                        AssignProperties(lstControl, HMIControl);
                        // List boxes are never bound to a variable, so they only raise script
                        // events.
                        lstControl.BorderStyle = HMIControl.borderStyle;
                        if (HMIControl.items != null)
                        {
                            lstControl.Items.AddRange(HMIControl.items);
                        }
                        Controls.Add(lstControl);
                        BoundPropsToForm(lstControl, HMIControl);

                        break;
                    }

                case "PictureBox":
                    {
                        PictureBox pcbControl = new PictureBox();

                        AssignProperties(pcbControl, HMIControl);

                        pcbControl.Click += (new EventHandler(pcbControl_Click));
                        pcbControl.DoubleClick += (new EventHandler(pcbControl_DoubleClick));

                        // The PictureBox has no text binding; it only shows the stored images and
                        // raises click events to the script.
                        pcbControl.BackgroundImageLayout = HMIControl.imageLayout;
                        pcbControl.BorderStyle = HMIControl.borderStyle;
                        pcbControl.SizeMode = HMIControl.sizeMode;

                        // Each image is loaded only when its path is neither null nor empty, and a
                        // load failure leaves that image unset.
                        try { if ((HMIControl.backgrounImage != null) && (HMIControl.backgrounImage != string.Empty)) pcbControl.BackgroundImage = Image.FromFile(HMIControl.backgrounImage); }
                        catch { }
                        try { if ((HMIControl.image != null) && (HMIControl.image != string.Empty)) pcbControl.Image = Image.FromFile(HMIControl.image); }
                        catch { }

                        Controls.Add(pcbControl);
                        BoundPropsToForm(pcbControl, HMIControl);

                        break;
                    }

                case "ProgressBar":
                    {
                        ProgressBar prcControl = new ProgressBar();
                        prcControl.Click += (new EventHandler(prcControl_Click));

                        AssignProperties(prcControl, HMIControl);

                        // Style is applied before the range. Value must then lie within
                        // Minimum..Maximum or the build stops with ArgumentOutOfRangeException.
                        prcControl.Style = HMIControl.style;
                        prcControl.Maximum = HMIControl.maximun;
                        prcControl.Minimum = HMIControl.minimun;
                        prcControl.Value = HMIControl.value;

                        Controls.Add(prcControl);
                        BoundPropsToForm(prcControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            prcControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(prcControl);
                        }
                        break;
                    }

                case "RadioButton":
                    {
                        var rbtControl = new RadioButton();
                        AssignProperties(rbtControl, HMIControl);
                        // Click and CheckedChanged are hooked before Checked is set. A stored
                        // check of true fires the handler now, but with Tag unset and no script
                        // engine it does nothing.
                        rbtControl.Click += (new EventHandler(rbtControl_Click));
                        rbtControl.CheckedChanged += (new EventHandler(rbtControl_CheckedChanged));
                        rbtControl.TextAlign = HMIControl.textAlligment;
                        // Checking a radio button clears the others on the same form. If several
                        // descriptions store check as true, only the last one built stays checked.
                        rbtControl.Checked = HMIControl.check;
                        Controls.Add(rbtControl);
                        BoundPropsToForm(rbtControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            rbtControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(rbtControl);
                        }
                        break;
                    }

                case "RichTextBox":
                    {
                        RichTextBox rtbControl = new RichTextBox();
                        // The anonymous delegates only forward to the named handlers. They cannot
                        // be unhooked later, since no reference to them is kept.
                        rtbControl.Click += delegate(object sender, EventArgs ev){rtbControl_Click(sender, ev);};
                        rtbControl.DoubleClick += delegate(object sender, EventArgs ev) { rtbControl_DoubleClick(sender, ev); };
                        rtbControl.KeyDown += delegate(object sender, KeyEventArgs ev) { rtbControl_KeyDown(sender, ev); };
                        rtbControl.TextChanged += delegate(object sender, EventArgs ev) { rtbControl_TextChanged(sender, ev); };
                        AssignProperties(rtbControl, HMIControl);
                        rtbControl.BorderStyle = HMIControl.borderStyle;
                        // Text is set after TextChanged is hooked, so the handler runs once during
                        // the build and returns because the script engine does not exist yet.
                        rtbControl.Text = HMIControl.text;
                        Controls.Add(rtbControl);
                        BoundPropsToForm(rtbControl, HMIControl);
                        break;
                    }

                case "TextBox":
                    {
                        TextBox tbxControl = new TextBox();                            
                        AssignProperties(tbxControl, HMIControl);

                        // The text-change handler is hooked before Text is assigned below, but Tag
                        // is set only afterwards, so the initial text is not forced to any
                        // variable.
                        tbxControl.Click += delegate(object sender, EventArgs ev) { TextBox_Click(sender, ev); };
                        tbxControl.DoubleClick += delegate(object sender, EventArgs ev) { TextBox_DoubleClick(sender, ev); };
                        tbxControl.KeyDown += delegate(object sender, KeyEventArgs ev) { TextBox_KeyDown(sender, ev); };
                        tbxControl.TextChanged += delegate(object sender, EventArgs ev) { TextBox_TextChanged(sender, ev); };
                        tbxControl.BorderStyle = HMIControl.borderStyle;
                        // Multiline is set before Text, so text containing line breaks is kept as
                        // separate lines.
                        tbxControl.Multiline = HMIControl.multiline;
                        tbxControl.ScrollBars = HMIControl.scrollBars;
                        tbxControl.Text = HMIControl.text;
                        Controls.Add(tbxControl);
                        BoundPropsToForm(tbxControl, HMIControl);

                        // A bound text box works both ways. The tick writes GetVar's string into
                        // Text, and a change of text goes back through SetVar(string) from
                        // TextChanged.
                        if (HMIControl.variable != String.Empty)
                        {
                            tbxControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(tbxControl);
                        }
                        break;
                    }

                case "TrackBar":
                    {
                        TrackBar tckbControl = new TrackBar();

                         AssignProperties(tckbControl, HMIControl);

                        // Scroll writes the track bar's Value through SetVar(int) before running
                        // the "<name>_Scroll" script method.
                        tckbControl.Scroll += (new EventHandler(tckbControl_Scroll));
                        // Maximum and Minimum come before Value, which must lie inside that range;
                        // LargeChange, SmallChange and tick settings follow and do not affect
                        // Value.
                        tckbControl.Maximum = HMIControl.maximun;
                        tckbControl.Minimum = HMIControl.minimun;
                        tckbControl.Value = HMIControl.value;
                        tckbControl.LargeChange = HMIControl.largeChange;
                        tckbControl.SmallChange = HMIControl.smallChange;
                        tckbControl.Orientation = HMIControl.orientation;
                        tckbControl.TickStyle = HMIControl.tickstyle;
                        tckbControl.TickFrequency = HMIControl.tickFreq;
                        Controls.Add(tckbControl);
                        BoundPropsToForm(tckbControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            tckbControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(tckbControl);
                        }
                        break;
                    }

                case "VScrollBar":
                    {
                        VScrollBar vscControl = new VScrollBar();                            
                        AssignProperties(vscControl, HMIControl);
                        // Handled by vscControl_Scroll, which forces the bar's Value and passes
                        // the ScrollEventArgs on to the script.
                        vscControl.Scroll += (new ScrollEventHandler(vscControl_Scroll));
                        vscControl.Maximum = HMIControl.maximun;
                        vscControl.Minimum = HMIControl.minimun;
                        // Value outside Minimum..Maximum throws here and ends the build, as for
                        // the horizontal bar.
                        vscControl.Value = HMIControl.value;
                        Controls.Add(vscControl);
                        BoundPropsToForm(vscControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            vscControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(vscControl);
                        }
                        break;
                    }

                case "Chart":
                    {
                        Chart chtControl = new Chart();
                        chtControl.Click += (new EventHandler(chtControl_Click));
                        AssignProperties(chtControl, HMIControl);
                        // Any default series and areas are removed, and one area is added so that
                        // series have somewhere to draw.
                        chtControl.Series.Clear();
                        chtControl.ChartAreas.Clear();
                        chtControl.ChartAreas.Add("ChartArea1");
                        Controls.Add(chtControl);
                        BoundPropsToForm(chtControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            // The series is named after the variable, so the tick can find it with
                            // Series[varName] and compare its last point with the live value.
                            chtControl.Series.Add(HMIControl.variable);
                            chtControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(chtControl);
                        }
                        break;
                    }

                case "GraphLed":
                    {
                        GraphLed.GraphLed glControl = new GraphLed.GraphLed();
                        AssignProperties(glControl, HMIControl);
                        // The LED takes its colour from the foreground colour and its initial
                        // state from the check flag. When bound, the tick drives On from
                        // GetVarBool.
                        glControl.Color = HMIControl.foreColor;
                        glControl.On = HMIControl.check;
                        glControl.Click += new EventHandler(glControl_Click);
                        Controls.Add(glControl);
                        BoundPropsToForm(glControl, HMIControl);

                        if (HMIControl.variable != String.Empty)
                        {
                            glControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(glControl);
                        }
                        break;
                    }

                case "ToggleButton":
                    {
                        // ToggleButtons, like Buttons, keep their whole HMICtr in Tag and are
                        // never in the refresh list. Their variable is only written, through the
                        // press and release handlers.
                        ToggleButton.ToggleButton myControl = new ToggleButton.ToggleButton();
                        AssignProperties(myControl, HMIControl);
                        myControl.TextColor = HMIControl.foreColor;
                        myControl.On = HMIControl.check;
                        // The controlBox flag doubles as the interlock setting. The press handler
                        // then forces the button's On state instead of true, and the release
                        // handler does nothing.
                        myControl.Interlocked = HMIControl.controlBox;
                        // The press and release events are both hooked. A non-interlocked button
                        // forces true on press and false on release, unless a fixed variableValue
                        // is given.
                        myControl.OnMyClickDown += new EventHandler(myControl_ClickDown);
                        myControl.OnMyClickUp += new EventHandler(myControl_ClickUp);
                        Controls.Add(myControl);
                        BoundPropsToForm(myControl, HMIControl);
                        myControl.Tag = HMIControl;
                        break;
                    }
                case "BarGraph":
                    {
                        // A bar graph's settings come from listaProp by position: colours at 0, 3
                        // and 6; values at 1, 5, 7, 8 and 9; flags at 10, 11 and 13; codes at 4
                        // and 12; the image path at 2.
                        GraphComponents.BarGraph myControl = new GraphComponents.BarGraph();
                        AssignProperties(myControl, HMIControl);

                        myControl.Click += new EventHandler(myBarGraph_Click);

                        // Each cast unboxes the stored object, so the boxed type must match
                        // exactly. A float stored as a double throws InvalidCastException and
                        // stops the build.
                        myControl.AboveRangeColor = (Color)HMIControl.listaProp[0];
                        myControl.AboveRangeValue = (float)HMIControl.listaProp[1];
                        myControl.BarColor = (Color)HMIControl.listaProp[3];
                        myControl.BarValue = (float)HMIControl.listaProp[5];
                        myControl.BelowRangeColor = (Color)HMIControl.listaProp[6];
                        myControl.BelowRangeValue = (float)HMIControl.listaProp[7];
                        myControl.MaximumValue = (float)HMIControl.listaProp[8];
                        myControl.MinimumValue = (float)HMIControl.listaProp[9];
                        myControl.ShowRangeLines = (bool)HMIControl.listaProp[10];
                        myControl.ShowRangeValues = (bool)HMIControl.listaProp[11];
                        myControl.BorderStyle = HMIControl.borderStyle;

                        string bkImage = (string)HMIControl.listaProp[2];
                        // The background image path is listaProp[2]; a null, empty or unreadable
                        // path leaves the graph without an image.
                        try { if ((bkImage != null) && (bkImage != string.Empty)) myControl.BackgroundImage = Image.FromFile(bkImage); }
                        catch { }

                        myControl.BackgroundImageLayout = HMIControl.imageLayout;

                        // A true flag at index 13 selects UpDonw; false selects LeftRight.
                        bool bo = (bool)HMIControl.listaProp[13];
                        if (bo == true) { myControl.BarOrientation = GraphComponents.Orientation.UpDonw; }
                        else { myControl.BarOrientation = GraphComponents.Orientation.LeftRight; }

                        int n;
                        n = (int)HMIControl.listaProp[4];

                        int valAlign = (int)HMIControl.listaProp[12];
                        // Codes 0 to 3 select Center, Near, Left or Right. Any other code leaves
                        // the control's default alignment.
                        switch (valAlign)
                        {
                            case 0:
                                myControl.ValueAlignment = GraphComponents.TextAlignment.Center;
                                break;
                            case 1:
                                myControl.ValueAlignment = GraphComponents.TextAlignment.Near;
                                break;
                            case 2:
                                myControl.ValueAlignment = GraphComponents.TextAlignment.Left;
                                break;
                            case 3:
                                myControl.ValueAlignment = GraphComponents.TextAlignment.Right;
                                break;
                        }

                        // Graduation code n from listaProp[4]: 0 gives OneThird, 1 TwoThird, 2
                        // Complete, 3 None. Other codes keep the control's default.
                        switch (n)
                        {
                            case 0:
                                myControl.BarGraduation = GraphComponents.Graduation.OneThird;
                                break;
                            case 1:
                                myControl.BarGraduation = GraphComponents.Graduation.TwoThird;
                                break;
                            case 2:
                                myControl.BarGraduation = GraphComponents.Graduation.Complete;
                                break;
                            case 3:
                                myControl.BarGraduation = GraphComponents.Graduation.None;
                                break;
                        }

                        Controls.Add(myControl);
                        BoundPropsToForm(myControl, HMIControl);

                        // When bound, the tick sets BarValue from ReadVariableFloat on every pass.
                        if (HMIControl.variable != String.Empty)
                        {
                            myControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(myControl);
                        }
                        break;
                    }
                case "DigitalDisplay":
                    {
                        // The digital display reads listaProp by position: 0 is the character
                        // count, 1 the alignment code, 2 and 3 the two background colours.
                        DigDisplay.DigitalDisplay myControl = new DigDisplay.DigitalDisplay();
                        AssignProperties(myControl, HMIControl);

                        myControl.Click += new EventHandler(myDigDispay_Click);
                        myControl.TotalCharCount = (int)HMIControl.listaProp[0];

                        int valAlign = (int)HMIControl.listaProp[1];
                        // Only code 0 aligns left; every other code, for example 1 or 5, aligns
                        // right.
                        if (valAlign == 0) { myControl.TextAlignment = DigDisplay.DigitalDisplay.Alignment.Left; }
                        else { myControl.TextAlignment = DigDisplay.DigitalDisplay.Alignment.Right; }

                        myControl.BackColor_1 = (Color)HMIControl.listaProp[2];
                        myControl.BackColor_2 = (Color)HMIControl.listaProp[3];
                        
                        Controls.Add(myControl);
                        BoundPropsToForm(myControl, HMIControl);

                        // When bound, the tick writes GetVar's string into the display's Text, so
                        // a non-numeric result such as "++" is shown as is.
                        if (HMIControl.variable != String.Empty)
                        {
                            myControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(myControl);
                        }
                        break;
                    }
                case "AGauge":
                    {
                        // The gauge is configured entirely from listaProp entries 0 to 39. Entries
                        // 13 to 18 are parallel arrays describing the coloured ranges, and entry
                        // 39 is the starting needle value.
                        AGaugeApp.AGauge myControl = new AGaugeApp.AGauge();
                        AssignProperties(myControl, HMIControl);
                        myControl.BaseArcColor = (Color)HMIControl.listaProp[0];
                        myControl.BaseArcRadius = (int)HMIControl.listaProp[1];
                        myControl.BaseArcStart = (int)HMIControl.listaProp[2];
                        myControl.BaseArcSweep = (int)HMIControl.listaProp[3];
                        myControl.BaseArcWidth = (int)HMIControl.listaProp[4];

                        myControl.Center = (Point)HMIControl.listaProp[5];

                        myControl.MaxValue = (float)HMIControl.listaProp[6];
                        myControl.MinValue = (float)HMIControl.listaProp[7];
                        // The needle colour at index 8 is unboxed straight to the control's enum,
                        // so the stored object must be that enum or its underlying integer type.
                        myControl.NeedleColor1 = (AGaugeApp.AGauge.NeedleColorEnum)HMIControl.listaProp[8];
                        myControl.NeedleColor2 = (Color)HMIControl.listaProp[9];
                        myControl.NeedleRadius = (int)HMIControl.listaProp[10];
                        myControl.NeedleType = (int)HMIControl.listaProp[11];
                        myControl.NeedleWidth = (int)HMIControl.listaProp[12];
                        // The range arrays at 13 to 18 are assigned as given; their lengths are
                        // not compared here.
                        myControl.RangesColor = (Color[])HMIControl.listaProp[13];
                        myControl.RangesEnabled = (bool[])HMIControl.listaProp[14];
                        myControl.RangesEndValue = (float[])HMIControl.listaProp[15];
                        myControl.RangesInnerRadius = (int[])HMIControl.listaProp[16];
                        myControl.RangesOuterRadius = (int[])HMIControl.listaProp[17];
                        myControl.RangesStartValue = (float[])HMIControl.listaProp[18];
                        myControl.ScaleLinesInterColor = (Color)HMIControl.listaProp[19];
                        myControl.ScaleLinesInterInnerRadius = (int)HMIControl.listaProp[20];
                        myControl.ScaleLinesInterOuterRadius = (int)HMIControl.listaProp[21];
                        myControl.ScaleLinesInterWidth = (int)HMIControl.listaProp[22];
                        myControl.ScaleLinesMajorColor = (Color)HMIControl.listaProp[23];
                        myControl.ScaleLinesMajorInnerRadius = (int)HMIControl.listaProp[24];
                        myControl.ScaleLinesMajorOuterRadius = (int)HMIControl.listaProp[25];
                        myControl.ScaleLinesMajorStepValue = (float)HMIControl.listaProp[26];
                        myControl.ScaleLinesMajorWidth = (int)HMIControl.listaProp[27];
                        myControl.ScaleLinesMinorColor = (Color)HMIControl.listaProp[28];
                        myControl.ScaleLinesMinorInnerRadius = (int)HMIControl.listaProp[29];
                        myControl.ScaleLinesMinorNumOf = (int)HMIControl.listaProp[30];
                        myControl.ScaleLinesMinorOuterRadius = (int)HMIControl.listaProp[31];
                        myControl.ScaleLinesMinorWidth = (int)HMIControl.listaProp[32];
                        myControl.ScaleNumbersColor = (Color)HMIControl.listaProp[33];
                        myControl.ScaleNumbersFormat = (string)HMIControl.listaProp[34];
                        myControl.ScaleNumbersRadius = (int)HMIControl.listaProp[35];
                        myControl.ScaleNumbersRotation = (int)HMIControl.listaProp[36];
                        myControl.ScaleNumbersStartScaleLine = (int)HMIControl.listaProp[37];
                        myControl.ScaleNumbersStepScaleLines = (int)HMIControl.listaProp[38];
                        myControl.Value = (float)HMIControl.listaProp[39];
                        Controls.Add(myControl);
                        // When bound, the tick writes ReadVariableFloat into Value each pass.
                        if (HMIControl.variable != String.Empty)
                        {
                            myControl.Tag = HMIControl.variable;
                            frmHMIControls.Add(myControl);
                        }
                        BoundPropsToForm(myControl, HMIControl);
                        break;
                    }
                case "ShapeControl":
                    {
                        // Shapes are never bound to a variable; they only raise click and
                        // double-click script methods.
                        Shapes.ShapeControl myControl = new Shapes.ShapeControl();
                        AssignProperties(myControl, HMIControl);

                        myControl.Click += new EventHandler(myShape_Click);
                        myControl.DoubleClick += new EventHandler(myShape_DoubleClick);
                        myControl.BackgroundImageLayout = HMIControl.imageLayout;
                        try { if ((HMIControl.backgrounImage != null) && (HMIControl.backgrounImage != string.Empty)) myControl.BackgroundImage = Image.FromFile(HMIControl.backgrounImage); }
                        catch { }


                        // BackColor from listaProp[0] replaces the colour that AssignProperties
                        // set from the common description.
                        myControl.BackColor = (Color)HMIControl.listaProp[0];
                        myControl.BorderColor = (Color)HMIControl.listaProp[1];
                        myControl.BorderWidth = (int)HMIControl.listaProp[2];
                        myControl.CenterColor = (Color)HMIControl.listaProp[3];
                        // The shape kind at index 4 is unboxed to the control's enum, with the
                        // same exact-type rule as the other list entries.
                        myControl.Shape = (Shapes.ShapeType)HMIControl.listaProp[4];
                        myControl.SurroundColor = (Color)HMIControl.listaProp[5];
                        myControl.UseGradient = (bool)HMIControl.listaProp[6];
                        Controls.Add(myControl);
                        BoundPropsToForm(myControl, HMIControl);
                        break;
                    }
                // Loads a control from an assembly named after the variable. A variable Pump loads
                // Pump.dll from the start-up folder and creates type Pump.Pump.
                case "ScriptVariable":
                    {
                        string newControlName = Path.Combine(Application.StartupPath, HMIControl.variable + ".dll");
                        // LoadFile needs an absolute path, which Path.Combine provides by joining
                        // the start-up folder and the file name.
                        var ctrlAssem = Assembly.LoadFile(newControlName);
                        string ctrlName = Path.GetFileNameWithoutExtension(newControlName);
                        // When the assembly has no such type, GetType returns null and
                        // CreateInstance throws, which ends BuildScreen.
                        Type ctrlType = ctrlAssem.GetType(ctrlName + "." + ctrlName);
                        Control myControl = (Control)Activator.CreateInstance(ctrlType);
                        // Only the name comes from the common description; AssignProperties and
                        // BoundPropsToForm are not applied to this kind.
                        myControl.Name = HMIControl.name;
                        Controls.Add(myControl);
                        // The loaded control must implement IHMIControl, or this cast throws
                        // InvalidCastException. Its whole property list is passed through
                        // unchanged.
                        Lorrerix.IHMIControl.IHMIControl myInterControl = (Lorrerix.IHMIControl.IHMIControl)myControl;
                        myInterControl.SetControlProperties(HMIControl.listaProp);
                        break;
                    }
            }
        }

        // Second pass, after every control exists. Order 1 brings a control to the front, order 2
        // sends it to the back, and other values leave it where it was added.
        foreach (HMICtr HMIControl in ControlsIn)
        {
            if (HMIControl.order == 1)
            {
                // The control is found by its Name. When several entries use order 1, the one
                // latest in the list ends on top.
                Controls[HMIControl.name].BringToFront();
            }
            else if (HMIControl.order == 2)
            {
                Controls[HMIControl.name].SendToBack();
            }

        }

        // The script source is built in this one string: field declarations, then Init, then
        // Initialize, then one method per stored event.
        string strPublic = string.Empty;
        int qty = ControlsIn.Count;
        // Distinct variable names of script-variable entries, passed to both Code and Compile.
        List<string> VarWithScripts = new List<string>();


        // Starts at 1, so entry 0, the screen, gets no field. For [screen, btn1 Button, tmr1
        // Timer] this emits "System.Windows.Forms.Button btn1;public Timer tmr1;".
        for (int i4 = 1; i4 < qty; i4++)
        {
            HMICtr myControl = ControlsIn[i4];
            // Timer entries have no WinForms control on the screen, so they are declared as Timer
            // fields and created in Init.
            if (myControl.type == "Timer")
            {
                strPublic += "public Timer " + myControl.name + ";";
            }
            else if ((myControl.fontName == "ScriptVariable"))
            {
                // The field type repeats the variable as namespace and class: variable Pump and
                // name pump1 give "Pump.Pump pump1;".
                strPublic += myControl.variable + "." + myControl.variable + " " + myControl.name + ";";
                // Each variable is listed once, however many controls use it.
                if (!VarWithScripts.Contains(myControl.variable))
                    {
                        VarWithScripts.Add(myControl.variable);
                    }
            }
            else
            {
                // Declared with the full name of the control built above, so every control
                // kind resolves in the script.
                strPublic += Controls[myControl.name].GetType().FullName + " " + myControl.name + ";";
            }
        }

        // The declarations above are fields; Init binds them and is closed after the timer
        // wiring. ScriptEng.Code puts this text inside the class.
        strPublic += "\npublic void Init(Form MyScr)\n{\n";

        // Init also skips entry 0. Each control field is assigned by casting MyScr.Controls[name]
        // to the same type it was declared with, so the names must match controls built above.
        for (int i3 = 1; i3 < qty; i3++)
        {
            HMICtr myControl = ControlsIn[i3];
            if (myControl.fontName == "ScriptVariable")
                {
                    // For variable Pump and name pump1 this emits pump1 =
                    // (Pump.Pump)MyScr.Controls["pump1"];.
                    strPublic += myControl.name + " = (" + myControl.variable + "." + myControl.variable + ")MyScr.Controls[\"" + myControl.name + "\"];\n";
                }
            else if (myControl.type != "Timer")
                {
                    // The type name comes from the live control, so the cast in the script always
                    // matches what was created: a Button named btn1 emits btn1 =
                    // (System.Windows.Forms.Button)MyScr.Controls["btn1"];.
                    strPublic += myControl.name + " = (" + Controls[myControl.name].GetType().FullName + ")MyScr.Controls[\"" + myControl.name + "\"];\n";
                }
            else
                {
                    // Each script timer is created fresh on every Init run, and its interval and
                    // enabled state are taken from the description.
                    strPublic += myControl.name + " = new Timer();";
                    strPublic += myControl.name + ".Interval = " + myControl.interval.ToString() + ";";
                    // bool.ToString gives "True" or "False", lowered here to the literals "true"
                    // and "false". An interval of 250 emits "name.Interval = 250;".
                    strPublic += myControl.name + ".Enabled = " + myControl.enabled.ToString().ToLower() + ";\n";
                    // The timer belongs to no container, so it ends with the screen (closed or disposed).
                    strPublic += "MyScr.Disposed += delegate { " + myControl.name + ".Dispose(); };\n";
                }
        }

        // The blank lines only separate the field bindings from the Tick wiring in the script
        // text.
        strPublic += "\n\n";

        // Tick is wired only for timers with OnTimer code. The handler name "<timer>_OnTimer"
        // matches the method that the event loop emits below, so the two must stay in step.
        for (int i2 = 1; i2 < qty; i2++)
        {
            HMICtr myControl = ControlsIn[i2];
            if (myControl.type == "Timer" && myControl.eventsCode.ContainsKey("OnTimer"))
            {
                strPublic += myControl.name + ".Tick += new EventHandler(";
                strPublic += myControl.name + "_OnTimer);\n";
            }
        }

        // Closes Init, then opens Initialize, whose body is the screen's EventLoad code.
        strPublic += "\n}";
        // Initialize is the method that BuildScreen runs once after a successful compile.
        strPublic += "public void Initialize()\n{";

        HMICtr screenControl = ControlsIn[0];
        // When entry 0 has no EventLoad key, Initialize has an empty body.
        if (screenControl.eventsCode.ContainsKey("EventLoad"))
        {
            string initCode = screenControl.eventsCode["EventLoad"];
            // Null or empty load code adds nothing, but the line break after it is still written.
            if (initCode != null && initCode != string.Empty)
            {
                strPublic += initCode;
            }
            strPublic += "\n";
        }
        strPublic += "}\n\n";

        // Starts at 0, so screen events are emitted too. EventInit is never emitted, and EventLoad
        // is left out because its code already sits in Initialize.
        for (int i = 0; i < qty; i++)
        {
            HMICtr myControl = ControlsIn[i];
            // Each stored event becomes one method "<name>_<key>". Its parameters are chosen by
            // key, so the engine's Exec can find it by the same name the handlers build.
            foreach (KeyValuePair<string, string> keyValue in myControl.eventsCode)
            {
                if (keyValue.Key != "EventInit")
                {
                    // OnTimer takes (Object, EventArgs) so it matches the EventHandler created in
                    // the Tick wiring above.
                    if (keyValue.Key == "OnTimer")
                    {
                        strPublic += "public void " + myControl.name + "_" + keyValue.Key + "(" +
                                                "Object sender ,EventArgs e)" + "\n{";
                        strPublic += keyValue.Value + "}\n\n";
                    }

                    else if (keyValue.Key == "LostMouse")
                    {
                        // LostMouse methods receive MouseEventArgs, unlike the default EventArgs
                        // form.
                        strPublic += "public void " + myControl.name + "_" + keyValue.Key + "(" +
                                                "Object sender ,MouseEventArgs e)" + "\n{";
                        strPublic += keyValue.Value + "}\n\n";
                    }

                    else if (keyValue.Key == "KeyDown")
                    {
                        // KeyDown methods take KeyEventArgs; the key handlers pass the event
                        // arguments in a one-element array for this parameter.
                        strPublic += "public void " + myControl.name + "_" + keyValue.Key + "(" +
                                                "Object sender ,KeyEventArgs e)" + "\n{";
                        strPublic += keyValue.Value + "}\n\n";
                    }

                    else if (keyValue.Key == "KeyPressed")
                    {
                        // The braces are placed differently here, but the method text is
                        // equivalent to the other branches.
                        strPublic += "public void " + myControl.name + "_" + keyValue.Key + "(" +
                                                "Object sender ,KeyPressEventArgs e)" + "\n";
                        strPublic += "{" + keyValue.Value + "}\n\n";
                    }

                    else if (keyValue.Key != "EventLoad")
                    {
                        // Every other key gets the EventArgs form. Key Click on btn1 gives "public
                        // void btn1_Click(Object sender ,EventArgs e)", the name hmiButton_Click
                        // later runs.
                        strPublic += "public void " + myControl.name + "_" + keyValue.Key + "(" +
                                                "Object sender ,EventArgs e)" + "\n{";
                        strPublic += keyValue.Value + "}\n\n";
                    }
                }
            }
        }

        // The engine receives the communication object and this form, so script code can reach
        // both.
        EventScrpt = new ScriptEng(this.Comm, this);

        // Subscribed before compiling, so any screen call the script makes, even during
        // Initialize, is forwarded to RaiseMessage subscribers.
        EventScrpt.ScreenCallEvent += new ScriptEng.ScreenCallHandler(frmHMI_ScreenCallEvent);

        // The engine receives the generated source and the script-variable list before Compile is
        // called.
        EventScrpt.Code(strPublic, VarWithScripts);

        Valid = EventScrpt.Compile(this, true, VarWithScripts);

        // On failure, every error description is shown in one message box, Initialize is not run
        // and the refresh timer stays off.
        if (Valid == false)
        {
            errorTxt = "Error in Script File\n";

            foreach (string st in EventScrpt.errorListDesc)
            {
                errorTxt += st + "\n";
            }

            MessageBox.Show("Script with problems in " + Text + "\n" + errorTxt, "Controland");
        }
        else
        {
            // Initialize runs before the timer is enabled, so load code finishes before the first
            // refresh tick.
            EventScrpt.Exec("Initialize", null);

            tmrHMI.Enabled = true;
        }

        return Valid;
    }

    /// <summary>
    /// Runs the script method named after the shape; a shape named tank1 runs tank1_DoubleClick.
    /// The sender is cast, so only shapes may use this handler.
    /// </summary>
    private void myShape_DoubleClick(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((Shapes.ShapeControl)sender).Name + "_DoubleClick", null);
    }

    /// <summary>
    /// Runs "&lt;shape name&gt;_Click" in the script once the engine exists.
    /// </summary>
    private void myShape_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((Shapes.ShapeControl)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Digital displays only raise Click to the script; they never write to their variable.
    /// </summary>
    private void myDigDispay_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((DigDisplay.DigitalDisplay)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Runs "&lt;bar graph name&gt;_Click"; clicks never change BarValue or the variable.
    /// </summary>
    private void myBarGraph_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((GraphComponents.BarGraph)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Runs "&lt;chart name&gt;_Click"; clicking adds no chart point.
    /// </summary>
    private void chtControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((Chart)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Release handler. Interlocked buttons act only on press. A momentary button writes its fixed
    /// variableValue when one is given, otherwise false, so a press then release drives the
    /// variable true then false.
    /// </summary>
    private void myControl_ClickUp(object sender, EventArgs e)
    {
        if (((ToggleButton.ToggleButton)sender).Interlocked)
        {
            return;
        }
        // Tag holds the whole HMICtr, set when the ToggleButton was built, so the cast is valid
        // for every ToggleButton on this screen.
        HMICtr sClass = (HMICtr)((ToggleButton.ToggleButton)sender).Tag;
        if (sClass != null && sClass.variable != string.Empty)
        {
            if (sClass.variableValue != string.Empty)
            {
                SetVar(sClass.variable, sClass.variableValue);
                return;
            }
            SetVar(sClass.variable, false);
        }
    }

    /// <summary>
    /// Press handler. The variable is written before the script runs, so "&lt;name&gt;_Click" sees
    /// the forced value. The script runs even when no variable is bound.
    /// </summary>
    private void myControl_ClickDown(object sender, EventArgs e)
    {
        HMICtr sClass = (HMICtr)((ToggleButton.ToggleButton)sender).Tag;
        if (sClass != null)
        {
            if (((ToggleButton.ToggleButton)sender).Interlocked)
            {
                if (sClass.variable != string.Empty)
                {
                    if (sClass.variableValue != string.Empty)
                    {
                        SetVar(sClass.variable, sClass.variableValue);
                    }
                    else
                    {
                        // An interlocked button without a fixed value forces whatever On holds
                        // when the press event is raised.
                        SetVar(sClass.variable, ((ToggleButton.ToggleButton)sender).On);
                    }
                }
            }
            else if (sClass.variable != string.Empty)
            {
                if (sClass.variableValue != string.Empty)
                {
                    SetVar(sClass.variable, sClass.variableValue);
                }
                else
                {
                    // A momentary button without a fixed value forces true on press; the release
                    // handler forces it back to false.
                    SetVar(sClass.variable, true);
                }
            }
        }
        if (EventScrpt == null)
        {
            return;
        }
        ScriptEng myGlobal = EventScrpt;
        myGlobal.Exec(((ToggleButton.ToggleButton)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Runs "&lt;led name&gt;_Click"; clicking does not change On or the bound variable.
    /// </summary>
    private void glControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((GraphLed.GraphLed)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Passes a screen name from the script to every subscriber of this form.
    /// </summary>
    private void frmHMI_ScreenCallEvent(string name)
    {
        RaiseMessage(name);
    }

    /// <summary>
    /// Common properties shared by most kinds. Visible is forced true whatever the description
    /// says, and each control gets its own new Font.
    /// </summary>
    private void AssignProperties(Control Control, HMICtr HMIControl)
    {
        Control.Visible = true;
        Control.Name = HMIControl.name;
        Control.Text = HMIControl.text;
        Control.Location = HMIControl.location;
        Control.Size = HMIControl.size;
        Control.BackColor = HMIControl.backColor;
        Control.ForeColor = HMIControl.foreColor;
        Font fnt = new Font(HMIControl.fontName, HMIControl.fontSize, HMIControl.fontStyle);
        Control.Font = fnt;
        // With Dock other than None, the form's layout sizes and places the control, so the stored
        // Location and Size may not survive.
        Control.Anchor = HMIControl.anchor;
        Control.Dock = HMIControl.dock;
    }

    /// <summary>
    /// Re-applies geometry after Controls.Add, so each control keeps the size and location from its
    /// description once it is parented.
    /// </summary>
    private void BoundPropsToForm(Control Control, HMICtr HMIControl)
    {
        Control.Size = HMIControl.size;
        Control.Location = HMIControl.location;
    }

    /// <summary>
    /// Writes the track bar's Value to its variable before the script runs, so
    /// "&lt;name&gt;_Scroll" sees the forced value.
    /// </summary>
    private void tckbControl_Scroll(object sender, EventArgs e)
    {
        ScriptEng myGlobal;

        // Tag is null for unbound track bars, so they skip the write but still run the script.
        if (((TrackBar)sender).Tag != null && ((string)((TrackBar)sender).Tag) != string.Empty)
        {
            SetVar((string)((TrackBar)sender).Tag, ((TrackBar)sender).Value);
        }

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((TrackBar)sender).Name + "_Scroll", null);
    }

    /// <summary>
    /// For a bound box, the new text is forced through SetVar(string), which parses it according to
    /// the variable's type. The tick's own Text updates also pass through here.
    /// </summary>
    private void TextBox_TextChanged(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        
        if (((TextBox)sender).Tag != null && ((string)((TextBox)sender).Tag) != string.Empty)
        {
            SetVar((string)((TextBox)sender).Tag, ((TextBox)sender).Text);
        }

        if (EventScrpt == null)
        {
            return;
        }
        // Only exceptions from the script's TextChanged method are swallowed here; the variable
        // write above is not inside this try.
        try
        {
            myGlobal = EventScrpt;
            myGlobal.Exec(((TextBox)sender).Name + "_TextChanged", null);
        }
        catch
        { }
    }

    /// <summary>
    /// The key arguments go to the script as a one-element array, matching the KeyEventArgs
    /// parameter emitted for KeyDown. KeyPreview means the form's screen_KeyDown has already run.
    /// </summary>
    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        // The script receives the same KeyEventArgs object, so it can set Handled or
        // SuppressKeyPress.
        object[] arr = { e };

        myGlobal.Exec(((TextBox)sender).Name + "_KeyDown", arr);
    }

    private void TextBox_DoubleClick(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((TextBox)sender).Name + "_DoubleClick", null);
    }


    private void TextBox_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((TextBox)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Rich text boxes are never bound, so text changes only run "&lt;name&gt;_TextChanged" and
    /// write no variable.
    /// </summary>
    private void rtbControl_TextChanged(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((RichTextBox)sender).Name + "_TextChanged", null);
    }

    /// <summary>
    /// Passes the key arguments to "&lt;name&gt;_KeyDown" just as the TextBox handler does.
    /// </summary>
    private void rtbControl_KeyDown(object sender, KeyEventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        object[] arr = { e };

        myGlobal.Exec(((RichTextBox)sender).Name + "_KeyDown", arr);
    }

    private void rtbControl_DoubleClick(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((RichTextBox)sender).Name + "_DoubleClick", null);
    }


    private void rtbControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((RichTextBox)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Click runs the script only; the variable write happens in CheckedChanged.
    /// </summary>
    private void rbtControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((RadioButton)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Both the radio button being checked and the one being cleared raise this event, so each
    /// bound button writes its own new state.
    /// </summary>
    private void rbtControl_CheckedChanged(object sender,EventArgs e)
    {
        ScriptEng myGlobal;

        if (((RadioButton)sender).Tag != null && ((string)((RadioButton)sender).Tag) != string.Empty)
        {
            SetVar((string)((RadioButton)sender).Tag, ((RadioButton)sender).Checked);
        }

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((RadioButton)sender).Name + "_CheckedChanged", null);
    }

    /// <summary>
    /// Progress bars are display-only; a click runs "&lt;name&gt;_Click" and writes nothing.
    /// </summary>
    private void prcControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }

        myGlobal = EventScrpt;
        myGlobal.Exec(((ProgressBar)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Runs "&lt;picture name&gt;_DoubleClick"; the parameter is capitalised differently but works
    /// the same way.
    /// </summary>
    private void pcbControl_DoubleClick(object Sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((PictureBox)Sender).Name + "_DoubleClick", null);
    }

    private void pcbControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((PictureBox)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Runs "&lt;list name&gt;_SelectedIndexChanged" with no arguments, so the script reads the
    /// selection from its own field.
    /// </summary>
    private void lstControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((ListBox)sender).Name + "_SelectedIndexChanged", null);
    }

    private void lstControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((ListBox)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Labels raise click and double-click to the script only; their text comes from the tick.
    /// </summary>
    private void lblControl_DoubleClick(object sender,  EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((Label)sender).Name + "_DoubleClick", null);
    }

    private void lblControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((Label)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Forces the scroll bar's Value and then passes the ScrollEventArgs to "&lt;name&gt;_Scroll"
    /// as its one argument.
    /// </summary>
    private void vscControl_Scroll(object sender,  ScrollEventArgs e)
    {
        ScriptEng myGlobal;

        if (((VScrollBar)sender).Tag != null && ((string)((VScrollBar)sender).Tag) != string.Empty)
        {
            SetVar((string)((VScrollBar)sender).Tag, ((VScrollBar)sender).Value);
        }

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        object[] arr = { e };

        myGlobal.Exec(((VScrollBar)sender).Name + "_Scroll", arr);
    }

    /// <summary>
    /// Same flow as the vertical bar: write Value to the bound variable, then run
    /// "&lt;name&gt;_Scroll" with the event arguments.
    /// </summary>
    private void hscrControl_Scroll(object sender, ScrollEventArgs e)
    {
        ScriptEng myGlobal;

        if (((HScrollBar)sender).Tag != null && ((string)((HScrollBar)sender).Tag) != string.Empty)
        {
            SetVar((string)((HScrollBar)sender).Tag, ((HScrollBar)sender).Value);
        }

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        object[] arr = { e };

        myGlobal.Exec(((HScrollBar)sender).Name + "_Scroll", arr);
    }

    private void dgvControl_DoubleClick(object Sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((DataGridView)Sender).Name + "_DoubleClick", null);
    }

    private void dgvControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((DataGridView)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Passes the cell arguments to "&lt;grid name&gt;_CellContentClick", so the script can read
    /// the row and column indexes.
    /// </summary>
    private void dgvControl_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        object[] arr = { e };

        myGlobal.Exec(((DataGridView)sender).Name + "_CellContentClick", arr);
    }

    /// <summary>
    /// Runs "&lt;combo name&gt;_SelectedIndexChanged"; combo boxes write no variable.
    /// </summary>
    private void cmbcControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((ComboBox)sender).Name + "_SelectedIndexChanged", null);
    }

    private void cmbcControl_Click(object sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((ComboBox)sender).Name + "_Click", null);
    }

    private void chkControl_Click(object sender,  EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((CheckBox)sender).Name + "_Click", null);
    }

    /// <summary>
    /// Forces the box's new Checked state to its variable before running the script. The tick's own
    /// Checked updates raise this too, but only when the value actually changes.
    /// </summary>
    private void chkControl_CheckedChanged(object sender, EventArgs e)
    {
        ScriptEng myGlobal;

        if (((CheckBox)sender).Tag != null && ((string)((CheckBox)sender).Tag) != string.Empty)
        {
            SetVar((string)((CheckBox)sender).Tag, ((CheckBox)sender).Checked);
        }

        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec(((CheckBox)sender).Name + "_CheckedChanged", null);
    }

    /// <summary>
    /// A button forces a variable only when both variable and variableValue are set. Unlike a
    /// ToggleButton, it has no true or false default. The script method "&lt;name&gt;_Click" runs
    /// either way.
    /// </summary>
    private void hmiButton_Click(object Sender,  EventArgs e)
    {
        HMICtr sClass = (HMICtr)((Button)Sender).Tag;
        if (sClass != null)
        {
            if (sClass.variable != string.Empty)
            {
                if (sClass.variableValue != string.Empty)
                {
                    SetVar(sClass.variable, sClass.variableValue);
                }
            }
        }
        if (EventScrpt == null)
        {
            return;
        }
        ScriptEng myGlobal = EventScrpt;
        myGlobal.Exec(((Button)Sender).Name + "_Click", null);
    }

    /// <summary>
    /// Form-level events use fixed method names starting with screen_, not the name of the screen
    /// entry.
    /// </summary>
    private void FrmHMIClick(object Sender,  EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec("screen_Click", null);
    }

    private void frmHMI_DoubleClick(object Sender, EventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec("screen_doubleClick", null);
    }

    /// <summary>
    /// With KeyPreview on, this runs before the focused control's own KeyDown, so one key press can
    /// run both screen_KeyDown and "&lt;control&gt;_KeyDown".
    /// </summary>
    private void Form_KeyDown(object sender, KeyEventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        object[] arr = { e };
        myGlobal.Exec("screen_KeyDown", arr);
    }

    /// <summary>
    /// Closing runs screen_FormClosing and then screen_unload, in that order. The close is not
    /// cancelled here.
    /// </summary>
    private void FrmHMIFormClosing(object sender,FormClosingEventArgs e)
    {
        ScriptEng myGlobal;
        if (EventScrpt == null)
        {
            return;
        }
        myGlobal = EventScrpt;
        myGlobal.Exec("screen_FormClosing", null);
        myGlobal.Exec("screen_unload", null);
    }

    /// <summary>
    /// Empty; all loading is done in BuildScreen, which is called separately from the form's Load
    /// event.
    /// </summary>
    private void FrmHMILoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Does nothing outside run mode or for names absent from ProjectState.clrVariables. Each value has
    /// the form "&lt;address&gt;,&lt;CLR type name&gt;". On-line variables are forced according to
    /// that type; other variables are forced only when their address starts with "out". Types not
    /// listed are ignored.
    /// </summary>
    private void SetVar(string varName, string valueIn)
    {
        if (MainForm.GetRunMode() == false)
        {
            return;
        }

        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (myOnLineVars.ContainsKey(varName))
            {
                // The entry's second part is the CLR type name that picks the force method;
                // valueStr[1] needs a comma in the entry.
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                switch (valueStr[1])
                {
                    case "System.Boolean":
                        {
                            // The same value is forced twice, differing only in the final flag.
                            Comm.ForceBoolVar(myOnLineVars[varName], bool.Parse(valueIn), true);
                            Comm.ForceBoolVar(myOnLineVars[varName], bool.Parse(valueIn), false);
                        }
                        break;

                    case "System.Int16":
                        {
                            // Int16 variables are parsed as int and forced through ForceIntVar.
                            // For example "70000" parses here without error.
                            Comm.ForceIntVar(myOnLineVars[varName], int.Parse(valueIn));
                        }
                        break;

                    case "System.Int32":
                        {
                            // Int32 variables are parsed as long and forced through ForceLongVar.
                            Comm.ForceLongVar(myOnLineVars[varName], long.Parse(valueIn));
                        }
                        break;

                    case "System.Single":
                        {
                            // float.Parse and double.Parse below use the current culture, so the
                            // decimal separator expected in valueIn depends on the machine's
                            // settings.
                            Comm.ForceFloatVar(myOnLineVars[varName], float.Parse(valueIn));
                        }
                        break;
                    case "System.Double":
                        {
                            Comm.ForceDoubleVar(myOnLineVars[varName], double.Parse(valueIn));
                        }
                        break;

                    case "System.String":
                        {
                            // Strings are forced as given, with no parsing.
                            Comm.ForceStringVar(myOnLineVars[varName], valueIn);
                        }
                        break;
                    
                    default:
                        break;
                }
            }
            else
            {
                // An address such as "out.2.5" splits into module 2 and point 5. The key "out2_5"
                // in myOnLineVars then supplies the rung, or -1 when absent.
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                string[] valueStr2 = valueStr[0].Split('.');
                if (valueStr2[0] == "out")
                {
                    int mod = int.Parse(valueStr2[1]);
                    int pt = int.Parse(valueStr2[2]);
                    int rung = -1;
                    string var = "out" + mod.ToString() + "_" + pt.ToString();
                    if (myOnLineVars.ContainsKey(var))
                    {
                        rung = myOnLineVars[var];
                    }
                    // bool.Parse accepts "True" or "false" in any case and throws FormatException
                    // for other text.
                    Comm.ForceOut(mod, pt, rung, bool.Parse(valueIn), true);
                }
            }
        }
    }

    /// <summary>
    /// Routes like the string overload. Numeric types receive 1 for true and 0 for false.
    /// </summary>
    private void SetVar(string varName, bool valueIn)
    {
        if (MainForm.GetRunMode() == false)
        {
            return;
        }

        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (myOnLineVars.ContainsKey(varName))
            {
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                switch (valueStr[1])
                {
                    case "System.Boolean":
                        {
                            Comm.ForceBoolVar(myOnLineVars[varName], valueIn, true);
                            Comm.ForceBoolVar(myOnLineVars[varName], valueIn, false);
                        }
                        break;

                    case "System.Int16":
                        {
                            // The bool becomes 1 or 0 because the force methods take numbers.
                            int x = valueIn ? 1 : 0;
                            Comm.ForceIntVar(myOnLineVars[varName], x);
                        }
                        break;

                    case "System.Int32":
                        {
                            long x = valueIn ? 1 : 0;
                            Comm.ForceLongVar(myOnLineVars[varName], x);
                        }
                        break;

                    case "System.Single":
                        {
                            float x = valueIn ? 1 : 0;
                            Comm.ForceFloatVar(myOnLineVars[varName], x);
                        }
                        break;
                    case "System.Double":
                        {
                            double x = valueIn ? 1 : 0;
                            Comm.ForceDoubleVar(myOnLineVars[varName], x);
                        }
                        break;

                    case "System.String":
                        {
                            // Lower-case "true" or "false", whereas bool.ToString would give
                            // "True" or "False".
                            String x = valueIn ? "true" : "false";
                            Comm.ForceStringVar(myOnLineVars[varName], x);
                        }
                        break;
                    
                    default:
                        break;
                }
            }
            else
            {
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                string[] valueStr2 = valueStr[0].Split('.');
                if (valueStr2[0] == "out")
                {
                    int mod = int.Parse(valueStr2[1]);
                    int pt = int.Parse(valueStr2[2]);
                    int rung = -1;
                    string var = "out" + mod.ToString() + "_" + pt.ToString();
                    if (myOnLineVars.ContainsKey(var))
                    {
                        rung = myOnLineVars[var];
                    }
                    // The bool goes straight to the output force with the same rung lookup as the
                    // string overload.
                    Comm.ForceOut(mod, pt, rung, valueIn, true);
                }
            }
        }
    }

    /// <summary>
    /// Used by scroll bars and track bars. Boolean on-line variables have no case here and are left
    /// unchanged.
    /// </summary>
    private void SetVar(string varName, int valueIn)
    {
        if (MainForm.GetRunMode() == false)
        {
            return;
        }
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (myOnLineVars.ContainsKey(varName))
            {
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                switch (valueStr[1])
                {
                    case "System.Int16":
                        {
                            Comm.ForceIntVar(myOnLineVars[varName], valueIn);
                        }
                        break;

                    case "System.Int32":
                        {
                            Comm.ForceLongVar(myOnLineVars[varName], valueIn);
                        }
                        break;

                    // An int converts to float implicitly, so values above 16777216 in magnitude
                    // may be rounded.
                    case "System.Single":
                        {
                            Comm.ForceFloatVar(myOnLineVars[varName], valueIn);
                        }
                        break;
                    case "System.Double":
                        {
                            Comm.ForceDoubleVar(myOnLineVars[varName], valueIn);
                        }
                        break;

                    case "System.String":
                        {
                            // Strings receive the decimal text, so a value of 42 is forced as
                            // "42".
                            Comm.ForceStringVar(myOnLineVars[varName], valueIn.ToString());
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                string[] valueStr2 = valueStr[0].Split('.');
                if (valueStr2[0] == "out")
                {
                    int mod = int.Parse(valueStr2[1]);
                    int pt = int.Parse(valueStr2[2]);
                    int rung = -1;
                    string var = "out" + mod.ToString() + "_" + pt.ToString();
                    if (myOnLineVars.ContainsKey(var))
                    {
                        rung = myOnLineVars[var];
                    }
                    bool b;
                    // Any non-zero value drives the output on: a track bar at 3 forces true and at
                    // 0 forces false.
                    if (valueIn == 0)
                    {
                        b = false;
                    }
                    else
                    {
                        b = true;
                    }
                    Comm.ForceOut(mod, pt, rung, b, true);
                }
            }
        }
    }
    
    /// <summary>
    /// Refreshes bound controls only while the window is visible and the controller is in run mode;
    /// a hidden screen does no reads.
    /// </summary>
    private void tmrHMI_Tick(object Sender, EventArgs e)
    {
        if (Visible == true && MainForm.GetRunMode() == true)
        {
            // An exception from a control is swallowed here and skips that control only for this
            // tick. A Value outside a bar's Minimum..Maximum range is one such exception.
            foreach (Control component in frmHMIControls)
            {
                try
                {
                    // Tag holds a variable name for every control in this list. Button and
                    // ToggleButton keep their whole HMICtr in Tag instead, so they must never be
                    // added here. If one were, this cast would throw and the catch below would skip
                    // it.
                    string varName = (string)component.Tag;
                    // Labels and text boxes both show GetVar's string. A bound text box then
                    // raises TextChanged, which forces the same text back through SetVar.
                    if ((component is Label) || (component is TextBox))
                    {
                        component.Text = GetVar(varName);
                    }
                    else if (component is CheckBox)
                    {
                        ((CheckBox)component).Checked = GetVarBool(varName);
                    }
                    else if (component is RadioButton)
                    {
                        ((RadioButton)component).Checked = GetVarBool(varName);
                    }
                    else if (component is HScrollBar)
                    {
                        ((HScrollBar)component).Value = GetVarInt(varName);
                    }
                    else if (component is VScrollBar)
                    {
                        ((VScrollBar)component).Value = GetVarInt(varName);
                    }
                    else if (component is ProgressBar)
                    {
                        ((ProgressBar)component).Value = GetVarInt(varName);
                    }
                    else if (component is TrackBar)
                    {
                        ((TrackBar)component).Value = GetVarInt(varName);
                    }
                    else if (component is GraphLed.GraphLed)
                    {
                        ((GraphLed.GraphLed)component).On = GetVarBool(varName);
                    }
                    else if (component is Chart)
                    {
                        // Charts are not written directly; ChartPoint on the script engine adds
                        // the point, so the engine must exist.
                        Chart chartControl = (Chart)component;

                        // An empty chart always gets a point. Otherwise a point is added only when
                        // the live value differs from the last point's Y: last 12.0 and live 12.5
                        // adds one, while 12.0 and 12.0 adds none.
                        if (chartControl.Series.Count == 0 || chartControl.Series[varName].Points.Count == 0)
                        {
                            EventScrpt.ChartPoint(varName, chartControl.Name, true, 0);
                        }
                        else
                        {
                            // The last point in the series named after the variable is the one
                            // compared against.
                            DataPoint ptValue = chartControl.Series[varName].Points[chartControl.Series[varName].Points.Count - 1];

                            if (ptValue == null || ptValue.YValues[0] != ReadVariableDouble(varName))
                            {
                                EventScrpt.ChartPoint(varName, chartControl.Name, true, 0);
                            }
                        }
                    }
                    else if (component is GraphComponents.BarGraph)
                    {
                        GraphComponents.BarGraph myBarGraph = (GraphComponents.BarGraph)component;
                        // The value is read as float on every tick, with no change check.
                        myBarGraph.BarValue = ReadVariableFloat(varName);
                    }
                    else if (component is DigDisplay.DigitalDisplay)
                    {
                        DigDisplay.DigitalDisplay myDigDisplay = (DigDisplay.DigitalDisplay)component;
                        // Digital displays show the same string a label would, including the "++"
                        // fallback.
                        myDigDisplay.Text = GetVar(varName);
                    }
                    else if (component is AGaugeApp.AGauge)
                    {
                        AGaugeApp.AGauge myAGauge = (AGaugeApp.AGauge)component;
                        // A value outside the gauge's range is passed on as is; any exception is
                        // caught by the loop.
                        myAGauge.Value = ReadVariableFloat(varName);
                    }
                }
                catch
                { }
            }
        }
    }

    /// <summary>
    /// Returns the variable's value as text. It falls back to "++" when the name is not in
    /// clrVariables, when not in run mode, for an unlisted type or prefix, and for a counter
    /// address without a position.
    /// </summary>
    private string GetVar(string varName)
    {
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (MainForm.GetRunMode() == true)
            {
                if (myOnLineVars.ContainsKey(varName))
                {
                    // On-line variables are read by index according to the CLR type named after
                    // the comma.
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    switch (valueStr[1])
                    {
                        case "System.Boolean":
                            {
                                // A Boolean whose address has text before its first dot reads
                                // through varTMR; any other address reads through varBool.
                                string[] valueStr2 = valueStr[0].Split('.');
                                if (valueStr2[0] == string.Empty)
                                {
                                    Boolean tmpBool = Comm.varBool(myOnLineVars[varName]);
                                    // Boolean.ToString gives "True" or "False", so bound labels
                                    // show those words.
                                    return tmpBool.ToString();
                                }
                                else
                                {
                                    Boolean tmpBool = Comm.varTMR(myOnLineVars[varName]);
                                    return tmpBool.ToString();
                                }
                            }

                        case "System.Int16":
                            {
                                return Comm.varInt(myOnLineVars[varName]).ToString();
                            }

                        case "System.Int32":
                            {
                                return Comm.varLong(myOnLineVars[varName]).ToString();
                            }

                        case "System.Single":
                            {
                                // Float and double ToString use the current culture, so the
                                // decimal separator shown depends on the machine.
                                return Comm.varFloat(myOnLineVars[varName]).ToString();
                            }

                        case "System.Double":
                            {
                                return Comm.varDouble(myOnLineVars[varName]).ToString();
                            }

                        case "System.String":
                            {
                                return Comm.varString(myOnLineVars[varName]);
                            }                            

                        default:
                            break;
                    }
                }
                else
                {
                    // Other variables are read from their address, written "<prefix>.<a>.<b>"; for
                    // example "ainp.1.3" reads analog input 3 of module 1.
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    string[] valueStr2 = valueStr[0].Split('.');
                    switch (valueStr2[0])
                    {
                        // Digital inputs and outputs come back as "True" or "False"; analog ones
                        // as the float's text.
                        case "inp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpBool = Comm.varInp(mod, inp);
                                    return tmpBool.ToString();
                            }

                        case "out":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpBool = Comm.varOut(mod, inp);
                                return tmpBool.ToString();
                            }

                        case "ainp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Single value = Comm.varAInp(mod, inp);
                                return value.ToString();
                            }

                        case "aout":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Single value = Comm.varAOut(mod, inp);
                                return value.ToString();
                            }

                        // Counters are looked up by their whole address string in myVarCNT. A
                        // missing entry breaks out and ends at the "++" fallback.
                        case "cnt":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int posic;
                                if (myVarCNT.ContainsKey(valueStr[0]))
                                {
                                    posic = myVarCNT[valueStr[0]];
                                    return Comm.varCNT(posic).ToString();
                                }
                                break;
                            }

                        case "file":
                            {
                                int file = int.Parse (valueStr2[1]);
                                int rung = int.Parse(valueStr2[2]);
                                return Comm.ReadDB(file, rung).ToString();
                            }
                    }
                }
            }
        }
        // The fallback for every unmatched path, so a bound label shows "++" rather than being
        // cleared.
        return "++";
    }


    /// <summary>
    /// Returns the variable as a flag. Numeric types are true when non-zero, and strings and
    /// unlisted types give false. Outside the on-line map, only "inp" and "out" addresses are read.
    /// </summary>
    private bool GetVarBool(string varName)
    {
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (MainForm.GetRunMode() == true)
            {
                if (myOnLineVars.ContainsKey(varName))
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    switch (valueStr[1])
                    {
                        case "System.Boolean":
                            {
                                string[] valueStr2 = valueStr[0].Split('.');
                                if (valueStr2[0] == string.Empty)
                                {
                                    Boolean tmpBool = Comm.varBool(myOnLineVars[varName]);
                                    return tmpBool;
                                }
                                else
                                {
                                    Boolean tmpBool = Comm.varTMR(myOnLineVars[varName]);
                                    return tmpBool;
                                }
                            }

                        case "System.Int16":
                            {
                                // Any non-zero value counts as true, so an Int16 of -1 reads as
                                // checked.
                                Boolean tmpB = (Comm.varInt(myOnLineVars[varName]) != 0);
                                return tmpB;
                            }

                        case "System.Int32":
                            {
                                Boolean tmpB = (Comm.varLong(myOnLineVars[varName]) != 0);
                                return tmpB;
                            }

                        case "System.Single":
                            {
                                // A float is compared exactly with zero, so a value of 0.0001
                                // reads as true.
                                Boolean tmpB = (Comm.varFloat(myOnLineVars[varName]) != 0);
                                return tmpB;
                            }
                        case "System.Double":
                            {
                                Boolean tmpB = (Comm.varDouble(myOnLineVars[varName]) != 0);
                                return tmpB;
                            }

                        default:
                            break;
                    }
                }
                else
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    string[] valueStr2 = valueStr[0].Split('.');
                    // Analog, counter and file addresses have no case here and end at false.
                    switch (valueStr2[0])
                    {
                        case "inp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varInp(mod, inp);
                            }

                        case "out":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varOut(mod, inp);
                            }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the variable as an int for scroll bars, progress bars and track bars. Anything
    /// unmatched gives 0.
    /// </summary>
    private int GetVarInt(string varName)
    {
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (MainForm.GetRunMode() == true)
            {
                if (myOnLineVars.ContainsKey(varName))
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    switch (valueStr[1])
                    {
                        case "System.Int16":
                            {
                                return Comm.varInt(myOnLineVars[varName]);
                            }

                        case "System.Int32":
                            {
                                // The long is cast to int, which is enough for values that fit in
                                // an int.
                                return (int)(Comm.varLong(myOnLineVars[varName]));
                            }

                        case "System.Single":
                            {
                                // The cast drops the fraction toward zero: 2.9 gives 2 and -2.9
                                // gives -2.
                                return (int)Comm.varFloat(myOnLineVars[varName]);
                            }

                        case "System.Double":
                            {
                                return (int)Comm.varDouble(myOnLineVars[varName]);
                            }

                        case "System.String":
                            {
                                int myInt = 0;
                                // Text that is not a whole number, for example "3.5" or "", leaves
                                // 0.
                                int.TryParse(Comm.varString(myOnLineVars[varName]), out myInt);
                                return myInt;
                            }

                        default:
                            break;
                    }
                }
                else
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    string[] valueStr2 = valueStr[0].Split('.');
                    switch (valueStr2[0])
                    {
                        case "inp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varInp(mod, inp);
                                // Digital inputs become 1 or 0 so they can drive a numeric
                                // control.
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "out":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varOut(mod, inp);
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "ainp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                // Analog values are truncated toward zero by the int cast.
                                return (int)Comm.varAInp(mod, inp);
                            }

                        case "aout":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return (int)Comm.varAOut(mod, inp);
                            }

                        case "cnt":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int posic;
                                // Counters need an entry under the full address, otherwise the
                                // method falls through to 0.
                                if (myVarCNT.ContainsKey(valueStr[0]))
                                {
                                    posic = myVarCNT[valueStr[0]];
                                    return (int)Comm.varCNT(posic);
                                }
                                break;
                            }

                        case "file":
                            {
                                int file = int.Parse(valueStr2[1]);
                                int rung = int.Parse(valueStr2[2]);
                                int myInt = 0;
                                // The data block value is converted through its text. A reading of
                                // 3.7 gives "3.7", which int.TryParse rejects, so the result is 0.
                                int.TryParse(Comm.ReadDB(file,rung).ToString(), out myInt);
                                return myInt;
                            }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Public reader used for chart comparisons. It returns doubles without truncation, and 0 for
    /// Boolean on-line variables, unknown names, non-run mode and unmatched addresses.
    /// </summary>
    public double ReadVariableDouble(string varName)
    {
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (MainForm.GetRunMode() == true)
            {
                if (myOnLineVars.ContainsKey(varName))
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    switch (valueStr[1])
                    {
                        case "System.Int16":
                            {
                                return Comm.varInt(myOnLineVars[varName]);
                            }

                        case "System.Int32":
                            {
                                return Comm.varLong(myOnLineVars[varName]);
                            }

                        case "System.Single":
                            {
                                return Comm.varFloat(myOnLineVars[varName]);
                            }

                        case "System.Double":
                            {
                                return Comm.varDouble(myOnLineVars[varName]);
                            }

                        case "System.String":
                            {
                                double myD = 0;
                                // String values are parsed with the current culture; text that
                                // does not parse gives 0.
                                double.TryParse(Comm.varString(myOnLineVars[varName]), out myD);
                                return myD;
                            }

                        default:
                            break;
                    }
                }
                else
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    string[] valueStr2 = valueStr[0].Split('.');
                    switch (valueStr2[0])
                    {
                        // Digital points read as 1.0 or 0.0.
                        case "inp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varInp(mod, inp);
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "out":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varOut(mod, inp);
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "ainp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varAInp(mod, inp);
                            }

                        case "aout":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varAOut(mod, inp);
                            }

                        case "cnt":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int posic;
                                if (myVarCNT.ContainsKey(valueStr[0]))
                                {
                                    posic = myVarCNT[valueStr[0]];
                                    return Comm.varCNT(posic);
                                }
                                break;
                            }

                        case "file":
                            {
                                int file = int.Parse(valueStr2[1]);
                                int rung = int.Parse(valueStr2[2]);
                                double myD = 0;
                                // The data block reading goes through its text and then
                                // double.TryParse, so an unparsable value yields 0.
                                double.TryParse(Comm.ReadDB(file, rung).ToString(), out myD);
                                return myD;
                            }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Float reader for bar graphs and gauges. It follows the same routing as ReadVariableDouble,
    /// narrowing where needed.
    /// </summary>
    public float ReadVariableFloat(string varName)
    {
        if (ProjectState.clrVariables.ContainsKey(varName))
        {
            if (MainForm.GetRunMode() == true)
            {
                if (myOnLineVars.ContainsKey(varName))
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    switch (valueStr[1])
                    {
                        case "System.Int16":
                            {
                                return Comm.varInt(myOnLineVars[varName]);
                            }

                        case "System.Int32":
                            {
                                // Int32 values are read as long and widened to float implicitly;
                                // very large counts may be rounded.
                                return (Comm.varLong(myOnLineVars[varName]));
                            }

                        case "System.Single":
                            {
                                return Comm.varFloat(myOnLineVars[varName]);
                            }

                        case "System.Double":
                            {
                                // Double values are narrowed to float, losing precision beyond
                                // about seven significant digits.
                                return (float)(Comm.varDouble(myOnLineVars[varName]));
                            }

                        case "System.String":
                            {
                                Single mySing = 0;
                                // String values parse with the current culture, and failure leaves
                                // 0.
                                Single.TryParse(Comm.varString(myOnLineVars[varName]), out mySing);
                                return mySing;
                            }
                        
                        default:
                            break;
                    }
                }
                else
                {
                    string[] valueStr = ProjectState.clrVariables[varName].Split(',');
                    string[] valueStr2 = valueStr[0].Split('.');
                    switch (valueStr2[0])
                    {
                        case "inp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varInp(mod, inp);
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "out":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                Boolean tmpb = Comm.varOut(mod, inp);
                                if (tmpb == true)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return 0;
                                }
                            }

                        case "ainp":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varAInp(mod, inp);
                            }

                        case "aout":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int inp = int.Parse(valueStr2[2]);
                                return Comm.varAOut(mod, inp);
                            }

                        case "cnt":
                            {
                                int mod = int.Parse(valueStr2[1]);
                                int posic;
                                if (myVarCNT.ContainsKey(valueStr[0]))
                                {
                                    posic = myVarCNT[valueStr[0]];
                                    // Counter positions come from myVarCNT, keyed by the whole
                                    // address, as in the other readers.
                                    return Comm.varCNT(posic);
                                }
                                break;
                            }

                        case "file":
                            {
                                int file = int.Parse(valueStr2[1]);
                                int rung = int.Parse(valueStr2[2]);
                                Single mySing = 0;
                                Single.TryParse(Comm.ReadDB(file, rung).ToString(), out mySing);
                                return mySing;
                            }
                    }
                }
            }
        }
        // Every unmatched case, including a counter with no position, gives 0.
        return 0;
    }
}
