/*
 * Builds an operator screen at run time from a list of HMICtr entries, ties its controls to PLC
 * variables and drives them from a compiled user script. InitMHIPage creates one WinForms control
 * per entry, generates C# source from the entries' names, types and event code, and hands it to a
 * ScriptEng. When the compile succeeds, it runs the screen-load script and starts timer1. After
 * that, each tick reads the bound variables through CommUtils into the controls in updateCtrs.
 * User actions flow the other way through the WriteVariablewithHMI overloads and ScriptEng.Exec.
 * Variable lookups combine EventCodes.Variables, read as comma-separated address and type, with
 * the reference indexes loaded from the project file.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;

using Lorrerix.PLCEngine;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.Runtime.InteropServices;
using ToggleButton;
using System.Security.Policy;
using GraphLed;
using InterCode;

namespace HMI_System
{
    /// <summary>
    /// A form that stays almost empty until InitMHIPage fills it. The setup below only gives it a
    /// default client size, an icon and the form-level event hooks, and the screen entry can
    /// replace all of them later.
    /// </summary>
    public class HMI_Test : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns timer1, so disposing the container stops and releases the timer together with the
        /// form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Refresh clock for the bound controls. It starts at 200 ms, and the screen entry's
        /// interval replaces that. It is enabled only at the end of a successful InitMHIPage, which
        /// is why timer1_Tick can call scr without a null check.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Script engine built from the generated source. It stays null until InitMHIPage reaches
        /// its last stage. Every handler that calls Exec returns early while it is null, so events
        /// raised while controls are being created run no script.
        /// </summary>
        private ScriptEng scr;
        /// <summary>
        /// Link to the PLC engine used for every read and forced write. It is the CommUtils passed
        /// to InitMHIPage, and the script engine receives it as well.
        /// </summary>
        private CommUtils commUtilsHMI;
        /// <summary>
        /// Maps a user variable name to its reference index in the running program, taken from the
        /// project data's OnLineVars. A name found here is read and written through the typed var
        /// and Force calls. A name missing here falls back to parsing its I/O address text.
        /// </summary>
        private Dictionary<string, int> variablesRef;
        /// <summary>
        /// Counter index by address, stored under the key HMI_Container_Test.TestAddress returns.
        /// The %SX branches of the GetVariable methods look it up with the address text from
        /// EventCodes.Variables.
        /// </summary>
        private Dictionary<string, int> varCNT;
        private Dictionary<string, int> varTMR;
        /// <summary>
        /// Controls refreshed on every tick of timer1. Each one's Tag holds its variable name as a
        /// string, and only entries with a non-empty variable are added.
        /// </summary>
        private List<Control> updateCtrs;
        public HMI_Test()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases components, and with them timer1, only on explicit disposal, then lets the base
        /// form release its window and child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates timer1 inside components and gives the form a default size, name and icon taken
        /// from resources. It turns on KeyPreview, so the form's KeyDown sees keys before the
        /// focused child control does. It then wires the form-level click, double-click, key and
        /// closing handlers. InitMHIPage overwrites the timer and window values set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HMI_Test));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // timer1
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // HMI_Test
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 268);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(Intercode.HMI)));
            this.KeyPreview = true;
            this.Name = Intercode.HMI;
            this.Text = Intercode.HMI;
            this.Load += new System.EventHandler(this.HMI_Test_Load);
            this.DoubleClick += new System.EventHandler(this.HMI_Test_DoubleClick);
            this.Click += new System.EventHandler(this.HMI_Test_Click);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HMI_Test_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HMI_Test_KeyDown);
            this.ResumeLayout(false);
        }
        //-------------------------------------------------------------
        // delegates and events
        //-------------------------------------------------------------
        public delegate void ScreenCallDelegate(string name);
        /// <summary>
        /// Raised with a screen name whenever the script engine raises its own ScreenCallEvent;
        /// scr_ScreenCallEvent relays that request here to whoever subscribes to this form.
        /// </summary>
        public event ScreenCallDelegate ScreenCallEvent;

        /// <summary>
        /// Invokes ScreenCallEvent only when it has subscribers; with none, the request is dropped
        /// without error.
        /// </summary>
        public void OnScreenCallEvent(string name)
        {
            if (ScreenCallEvent != null)
                ScreenCallEvent(name);
        }
        //-------------------------------------------------------------
        // Mhi Page Methods
        //-------------------------------------------------------------
        //Getting controls from HMIScreen
        public bool InitMHIPage(List<HMICtr> list, Form parent, CommUtils comm)
        {
            // The connection is stored first, so later writes and the script engine both use it. A
            // fresh refresh list is started, so a second call forgets the controls bound by an
            // earlier one. Entries are processed in list order, and the code-generation stages
            // below treat list[0] as the screen entry. The method returns the compile result.
            commUtilsHMI = comm;
            updateCtrs = new List<Control>();
            //Getting user varaibles from ast file.
            if (EventCodes.ProjectFile != null) 
            {
                // Only when a project file is set are the variable tables replaced; otherwise
                // variablesRef, varCNT and varTMR keep whatever they held, which is null on a
                // first call.
                ProgramDataLoader generator = new ProgramDataLoader();
                ProgramData progData = generator.LoadProgramData(EventCodes.ProjectFile);
                variablesRef = progData.OnLineVars;
                // Counters are looked up by their address as HMI_Container_Test renames it.
                varCNT = new Dictionary<string, int>();
                // Each counter key is rewritten through HMI_Container_Test.TestAddress before it
                // is stored. If two keys rewrite to the same address, the indexer assignment lets
                // the later one overwrite the earlier.
                foreach (KeyValuePair<string, int> counter in progData.varCNT)
                    varCNT[HMI_Container_Test.TestAddress(counter.Key)] = counter.Value;
                varTMR = progData.varTMR;
            }
            // First pass, building controls. Each entry's type string selects a case, and an
            // unknown type builds nothing and raises no error. Most cases run in the same order:
            // create the control, hook its handlers, SetCommonProperties, type-specific settings,
            // add to Controls, ReapplySizeAndLocation, and finally bind to a variable when one is
            // given.
            for (int i = 0; i < list.Count; i++) //Create controls
            {
                HMICtr c = list[i];
                switch (c.type)
                {
                    case Intercode.Screen:
                        // The screen entry configures this form itself rather than adding a child.
                        // Name, size, colours, font and window options come straight from the
                        // entry.
                        this.Name = c.name;
                        this.Text = c.text;
                        this.Size = c.size;
                        this.BackColor = c.backColor;
                        this.ForeColor = c.foreColor;
                        this.Font = new System.Drawing.Font(c.fontName, c.fontSize, c.fontStyle);
                        try
                        {
                            // A background image that fails to load, for example from an empty or
                            // missing path, is skipped and the form keeps no image.
                            this.BackgroundImage = System.Drawing.Image.FromFile(c.backgrounImage);
                        }
                        catch 
                        {
                            //ignore
                        }
                        this.ControlBox = c.controlBox;
                        this.MaximizeBox = c.maximizeBox;
                        this.MinimizeBox = c.minimizeBox;
                        this.StartPosition = c.startPos;
                        this.WindowState = c.state;
                        this.Opacity = c.opacity;
                        this.Visible = c.visible;
                        this.TopMost = c.topMost;
                        this.Location = c.location;
                        // Replaces the refresh period. A Windows Forms timer rejects values below
                        // 1 with ArgumentOutOfRangeException, which would leave this method
                        // through the exception.
                        timer1.Interval = c.interval;
                         break;
                    case Intercode.Button:
                        Button but = new Button();
                        but.Click += new System.EventHandler(this.buton_Click);
                        SetCommonProperties(but, c);
                        but.TextAlign = c.textAlligment;
                        try
                        {
                            but.Image = System.Drawing.Image.FromFile(c.image);
                        }
                        catch 
                        {
                            //Ignore
                        }
                        // The button's Tag is the whole entry rather than a variable name, so
                        // buton_Click can read both variable and variableValue. As a result,
                        // buttons never join updateCtrs and are never refreshed from the PLC.
                        but.Tag = c;
                        this.Controls.Add(but);
                        //set after adding
                        ReapplySizeAndLocation(but, c);
                        break;
                    case Intercode.CheckBox:
                        CheckBox che = new CheckBox();
                        che.CheckedChanged += new System.EventHandler(this.chk_CheckedChanged);
                        che.Click += new System.EventHandler(this.chk_Click);
                        SetCommonProperties(che, c);
                        che.TextAlign = c.textAlligment;
                        // Checked is set before Tag. Any CheckedChanged raised here finds no
                        // variable and writes nothing, and with scr still null no script runs. The
                        // bound value arrives on the first tick instead.
                        che.Checked = c.check;
                        this.Controls.Add(che);
                        ReapplySizeAndLocation(che, c);
                        if(c.variable != string.Empty)
                        {
                            // Binding: the variable name goes in Tag and the control joins
                            // updateCtrs. chk_CheckedChanged then writes user changes to the PLC,
                            // and timer1_Tick reads the value back into Checked. A tick that
                            // changes Checked also raises CheckedChanged, which writes the value
                            // just read back out.
                            che.Tag = c.variable;
                            updateCtrs.Add(che);
                        }
                        break;
                    case Intercode.ComboBox:
                        ComboBox com = new ComboBox();
                        com.Click += new System.EventHandler(this.comb_Click);
                        com.SelectedIndexChanged += new System.EventHandler(this.comb_SelectedIndexChanged);
                        SetCommonProperties(com, c);
                        // Items are added only when the entry has a list. Combo boxes are never
                        // bound to a variable and only report their events to the script.
                        if (c.items != null)
                            com.Items.AddRange(c.items);
                        this.Controls.Add(com);
                        ReapplySizeAndLocation(com, c);
                        break;
                    case Intercode.DataGridView:
                        DataGridView dataGrid = new DataGridView();
                        dataGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.datagrid_CellContentClick);
                        dataGrid.Click += new System.EventHandler(this.datagrid_Click);
                        dataGrid.DoubleClick += new System.EventHandler(this.datagrid_DoubleClick);
                        // Below, each item becomes a column whose name and header are both the
                        // item text; items Time and Value give two columns named Time and Value.
                        SetCommonProperties(dataGrid, c);
                        if (c.items != null)
                            foreach (string item in c.items)
                                dataGrid.Columns.Add(item, item);
                        // Rows.Add(count) appends that many empty rows. A DataGridView with no
                        // columns throws InvalidOperationException on it, so it gets none.
                        if (c.rows > 0 && dataGrid.Columns.Count > 0)
                            dataGrid.Rows.Add(c.rows);
                        this.Controls.Add(dataGrid);
                        ReapplySizeAndLocation(dataGrid, c);
                        break;
                    case Intercode.HScrollBar:
                        HScrollBar hsc = new HScrollBar();
                        hsc.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hscr_Scroll);
                        SetCommonProperties(hsc, c);
                        // The range is set before Value. A Value outside Minimum to Maximum makes
                        // the scroll bar throw ArgumentOutOfRangeException, which leaves
                        // InitMHIPage.
                        hsc.Maximum = c.maximun;
                        hsc.Minimum = c.minimun;
                        hsc.Value = c.value;
                        this.Controls.Add(hsc);
                        //set after adding
                        ReapplySizeAndLocation(hsc, c);
                        if (c.variable != string.Empty)
                        {
                            // A bound horizontal scroll bar writes e.NewValue in hscr_Scroll and
                            // takes GetVariableInt's result on each tick.
                            hsc.Tag = c.variable;
                            updateCtrs.Add(hsc);
                        }
                        break;
                    case Intercode.Label:
                        // Labels can show an image, and when bound they take their text from the
                        // variable on each tick; their clicks go only to the script.
                        Label lab = new Label();
                        lab.Click += new System.EventHandler(this.lab_Click);
                        lab.DoubleClick += new System.EventHandler(this.lab_DoubleClick);
                        SetCommonProperties(lab, c);
                        try
                        {
                            // Unlike in the picture box case, the path is not checked first. An
                            // empty path simply throws inside the try, and the label keeps no
                            // image.
                            lab.Image = System.Drawing.Image.FromFile(c.image);
                        }
                        catch
                        {
                            //Ignore
                        }
                        lab.TextAlign = c.textAlligment;
                        lab.BorderStyle = c.borderStyle;
                        this.Controls.Add(lab);
                        ReapplySizeAndLocation(lab, c);
                        if (c.variable != string.Empty)
                        {
                            // A bound label shows GetVariable's text, for instance 12 for an INT
                            // holding 12, or Error when the name or its type cannot be resolved.
                            lab.Tag = c.variable;
                            updateCtrs.Add(lab);
                        }
                        break;
                    case Intercode.ListBox:
                        ListBox lis = new ListBox();
                        lis.Click += new System.EventHandler(this.lis_Click);
                        lis.SelectedIndexChanged += new System.EventHandler(this.lis_SelectedIndexChanged);
                        SetCommonProperties(lis, c);
                        // List boxes, like combo boxes, get their items from the entry, are never
                        // bound, and forward click and selection changes to the script.
                        lis.BorderStyle = c.borderStyle;
                        if (c.items != null)
                            lis.Items.AddRange(c.items);
                        this.Controls.Add(lis);
                        ReapplySizeAndLocation(lis, c);
                        break;
                    case Intercode.PictureBox:
                        PictureBox pic = new PictureBox();
                        SetCommonProperties(pic, c);
                        pic.Click += new System.EventHandler(this.pic_Click);
                        pic.DoubleClick += new System.EventHandler(this.pic_DoubleClick);
                        pic.BackgroundImageLayout = c.imageLayout;
                        pic.BorderStyle = c.borderStyle;
                        pic.SizeMode = c.sizeMode;
                        try
                        {
                            // Both images are optional here. A null or empty path skips loading,
                            // and a path that fails to load leaves only that image unset without
                            // stopping the build.
                            if (c.backgrounImage != null && c.backgrounImage != string.Empty)
                                pic.BackgroundImage = System.Drawing.Image.FromFile(c.backgrounImage);
                        }
                        catch //Ignore
                        {
                        }
                        try
                        {
                            if (c.image != null && c.image != string.Empty)
                                pic.Image = System.Drawing.Image.FromFile(c.image);
                        }
                        catch //Ignore
                        {
                        }
                        this.Controls.Add(pic);
                        //set after adding
                        ReapplySizeAndLocation(pic, c);
                        break;
                    case Intercode.ProgressBar:
                        ProgressBar pro = new ProgressBar();
                        pro.Click += new System.EventHandler(this.prog_Click);
                        SetCommonProperties(pro, c);
                        // Value must lie within Minimum to Maximum. On refresh, an out-of-range
                        // reading throws inside the tick's per-control catch, so the bar keeps its
                        // previous value.
                        pro.Style = c.style;
                        pro.Maximum = c.maximun;
                        pro.Minimum = c.minimun;
                        pro.Value = c.value;
                        this.Controls.Add(pro);
                        //set after adding
                        ReapplySizeAndLocation(pro, c);
                        if (c.variable != string.Empty)
                        {
                            pro.Tag = c.variable;
                            updateCtrs.Add(pro);
                        }
                        break;
                    case Intercode.RadioButton:
                        RadioButton rad = new RadioButton();
                        SetCommonProperties(rad, c);
                        rad.Click += new System.EventHandler(this.rad_Click);
                        rad.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
                        rad.TextAlign = c.textAlligment;
                        // As with the check box, Checked is set before Tag, so the change made
                        // here writes nothing to the PLC.
                        rad.Checked = c.check;
                        this.Controls.Add(rad);
                        ReapplySizeAndLocation(rad, c);
                        if (c.variable != string.Empty)
                        {
                            rad.Tag = c.variable;
                            updateCtrs.Add(rad);
                        }
                        break;
                    case Intercode.RichTextBox:
                        // Rich text boxes are never bound. Their text comes from the entry, and
                        // every event goes to the script, with KeyDown passing its KeyEventArgs as
                        // the single argument.
                        RichTextBox rich = new RichTextBox();
                        rich.Click += new System.EventHandler(this.rich_Click);
                        rich.DoubleClick += new System.EventHandler(this.rich_DoubleClick);
                        rich.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rich_KeyDown);
                        rich.TextChanged += new System.EventHandler(this.rich_TextChanged);
                        SetCommonProperties(rich, c);
                        rich.BorderStyle = c.borderStyle;
                        rich.Text = c.text;
                        this.Controls.Add(rich);
                        ReapplySizeAndLocation(rich, c);
                        break;
                    case Intercode.TextBox:
                        // Text is assigned before Tag, so the TextChanged raised by the initial
                        // text writes nothing and, with scr null, runs no script.
                        TextBox text = new TextBox();
                        SetCommonProperties(text, c);
                        text.Click += new System.EventHandler(this.tex_Click);
                        text.DoubleClick += new System.EventHandler(this.tex_DoubleClick);
                        text.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tex_KeyDown);
                        text.TextChanged += new System.EventHandler(this.tex_TextChanged);
                        text.BorderStyle = c.borderStyle;
                        text.Multiline = c.multiline;
                        text.ScrollBars = c.scrollBars;
                        text.Text = c.text;
                        this.Controls.Add(text);
                        ReapplySizeAndLocation(text, c);
                        if (c.variable != string.Empty)
                        {
                            // Once bound, the box works both ways. Every text change, whether
                            // typed or set by timer1_Tick from GetVariable, is written back
                            // through the string overload of WriteVariablewithHMI.
                            text.Tag = c.variable;
                            updateCtrs.Add(text);
                        }
                        break;
                    case Intercode.TrackBar:
                        // Track bar settings are copied as they stand. Value must fall inside the
                        // range set on the two lines before it, or the assignment throws.
                        TrackBar track = new TrackBar();
                        SetCommonProperties(track, c);
                        track.Scroll += new System.EventHandler(this.tra_Scroll);
                        track.Maximum = c.maximun;
                        track.Minimum = c.minimun;
                        track.Value = c.value;
                        track.LargeChange = c.largeChange;
                        track.SmallChange = c.smallChange;
                        track.Orientation = c.orientation;
                        track.TickStyle = c.tickstyle;
                        track.TickFrequency = c.tickFreq;
                        this.Controls.Add(track);
                        ReapplySizeAndLocation(track, c);
                        if (c.variable != string.Empty)
                        {
                            track.Tag = c.variable;
                            updateCtrs.Add(track);
                        }
                        break;
                    // Vertical scroll bars mirror the horizontal case: range first, then Value,
                    // and when bound they write e.NewValue and are refreshed as ints.
                    case Intercode.VScrollBar:
                        VScrollBar vsc = new VScrollBar();
                        SetCommonProperties(vsc, c);
                        vsc.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vscr_Scroll);
                        vsc.Maximum = c.maximun;
                        vsc.Minimum = c.minimun;
                        vsc.Value = c.value;
                        this.Controls.Add(vsc);
                        ReapplySizeAndLocation(vsc, c);
                        if (c.variable != string.Empty)
                        {
                            vsc.Tag = c.variable;
                            updateCtrs.Add(vsc);
                        }
                        break;
                    case Intercode.Chart:
                        // The chart is rebuilt from nothing: its default series and areas are
                        // cleared, and one area named Area1 is added. A bound chart gets one
                        // series named after its variable. timer1_Tick looks that series up by the
                        // Tag text, so Tag and series name must stay equal.
                        System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
                        SetCommonProperties(chart, c);
                        chart.Click += new System.EventHandler(this.chart_Click);
                        chart.Series.Clear();
                        chart.ChartAreas.Clear();
                        chart.ChartAreas.Add("Area1");
                        this.Controls.Add(chart);
                        ReapplySizeAndLocation(chart, c);
                        if (c.variable != string.Empty)
                        {
                            chart.Series.Add(c.variable);
                            chart.Tag = c.variable;
                            updateCtrs.Add(chart);
                        }
                        break;
                    case Intercode.Led:
                        // The LED colour comes from the entry's foreColor and its initial state
                        // from check. When bound, each tick sets On from GetVariableBool.
                        GraphLed.GraphLed led = new GraphLed.GraphLed();
                        SetCommonProperties(led, c);
                        led.Color = c.foreColor;
                        led.On = c.check;
                        led.Click += new System.EventHandler(this.led_Click);
                        this.Controls.Add(led);
                        ReapplySizeAndLocation(led, c);
                        if (c.variable != string.Empty)
                        {
                            led.Tag = c.variable;
                            updateCtrs.Add(led);
                        }
                        break;
                    case Intercode.Togle:
                        // The toggle keeps the whole entry in Tag, and only when a variable is
                        // set. For an unbound toggle both press and release handlers therefore
                        // find null and write nothing. It is never added to updateCtrs, so its On
                        // state is not refreshed from the PLC. Interlocked comes from the entry's
                        // controlBox flag.
                        ToggleButton.ToggleButton tog = new ToggleButton.ToggleButton();
                        SetCommonProperties(tog, c);
                        tog.TextColor = c.foreColor;
                        tog.On = c.check;
                        tog.Interlocked = c.controlBox;
                        tog.OnMyClickDown += new System.EventHandler(this.togle_OnMyClickDown);
                        tog.OnMyClickUp += new System.EventHandler(this.togle_OnMyClickUp);
                        this.Controls.Add(tog);
                        ReapplySizeAndLocation(tog, c);
                        if (c.variable != string.Empty)
                        {
                            tog.Tag = c;
                        }
                        break;
                    case Intercode.BarGraph:
                        // listaProp is read by position: 0 above-range colour, 1 above-range
                        // value, 2 image path, 3 bar colour, 4 graduation code, 5 bar value, 6
                        // below-range colour, 7 below-range value, 8 maximum, 9 minimum, 10 and 11
                        // range-line and range-value flags, 12 value-position code, 13 horizontal
                        // flag. Each cast unboxes, so the stored object must be exactly that type;
                        // a boxed double at a float position throws InvalidCastException.
                        GraphComponents.BarGraph bar = new GraphComponents.BarGraph();
                        SetCommonProperties(bar, c);
                        bar.Click += new System.EventHandler(this.barG_Click);
                        bar.AboveRangeColor = (System.Drawing.Color)c.listaProp[0];
                        bar.AboveRangeValue = (float)c.listaProp[1];
                        bar.BarColor = (System.Drawing.Color)c.listaProp[3];
                        bar.BarValue = (float)c.listaProp[5];
                        bar.BelowRangeColor = (System.Drawing.Color)c.listaProp[6];
                        bar.BelowRangeValue = (float)c.listaProp[7];
                        bar.MaximumValue = (float)c.listaProp[8];
                        bar.MinimumValue = (float)c.listaProp[9];
                        bar.ShowRangeLines = (bool)c.listaProp[10];
                        bar.ShowRangeValues = (bool)c.listaProp[11];
                        bar.BorderStyle = c.borderStyle;
                        string imagePath = (string)c.listaProp[2];
                        try
                        {
                            if (imagePath != null && imagePath != "")
                                bar.BackgroundImage = System.Drawing.Image.FromFile(imagePath);
                        }
                        catch //Ignore
                        {
                        }
                        bar.BackgroundImageLayout = c.imageLayout;

                        // True gives a horizontal bar; false, including a stored false, gives a
                        // vertical one.
                        bool hori = (bool)c.listaProp[13];
                        if (hori == true)
                            bar.BarOrientation = GraphComponents.Orientation.Horizontal;
                        else
                            bar.BarOrientation = GraphComponents.Orientation.Vertical;

                        int graduation = (int)c.listaProp[4];
                        int valuePos = (int)c.listaProp[12];
                        // Value-position codes 0 to 3 map to Below, Above, Center and None in that
                        // order; any other code leaves the bar's own default alignment.
                        switch (valuePos)
                        {
                            case 0:
                                bar.ValueAlignment = GraphComponents.TextAlignment.Below;
                                break;
                            case 1:
                                bar.ValueAlignment = GraphComponents.TextAlignment.Above;
                                break;
                            case 2:
                                bar.ValueAlignment = GraphComponents.TextAlignment.Center;
                                break;
                            case 3:
                                bar.ValueAlignment = GraphComponents.TextAlignment.None;
                                break;
                        }

                        // Graduation codes map as 0 to A0_100, 1 to B_20_80, 2 to None and 3 to
                        // A_30_70; any other code keeps the default.
                        switch (graduation)
                        {
                            case 0:
                                bar.BarGraduation = GraphComponents.Graduation.A0_100;
                                break;
                            case 1:
                                bar.BarGraduation = GraphComponents.Graduation.B_20_80;
                                break;
                            case 2:
                                bar.BarGraduation = GraphComponents.Graduation.None;
                                break;
                            case 3:
                                bar.BarGraduation = GraphComponents.Graduation.A_30_70;
                                break;
                        }
                        this.Controls.Add(bar);
                        ReapplySizeAndLocation(bar, c);
                        if (c.variable != string.Empty)
                        {
                            bar.Tag = c.variable;
                            updateCtrs.Add(bar);
                        }
                        break;
                    case Intercode.LorrerixDigitalDisplay:
                        // Positions in listaProp: 0 is the total character count, and 1 is the
                        // alignment code, where 0 means left and any other value right. Positions
                        // 2 and 3 are the two back colours. When bound, each tick writes
                        // GetVariable's text into the display.
                        DigDisplay.DigitalDisplay dd = new DigDisplay.DigitalDisplay();
                        SetCommonProperties(dd, c);
                        dd.Click += new System.EventHandler(this.ddisplay_Click);
                        dd.TotalCharCount = (int)c.listaProp[0];
                        int alignment = (int)c.listaProp[1];
                        if (alignment == 0)
                            dd.TextAlignment = DigDisplay.DigitalDisplay.Alignment.Left;
                        else
                            dd.TextAlignment = DigDisplay.DigitalDisplay.Alignment.Right;
                        dd.BackColor_1 = (System.Drawing.Color)c.listaProp[2];
                        dd.BackColor_2 = (System.Drawing.Color)c.listaProp[3];
                        this.Controls.Add(dd);
                        ReapplySizeAndLocation(dd, c);
                        if (c.variable != string.Empty)
                        {
                            dd.Tag = c.variable;
                            updateCtrs.Add(dd);
                        }
                        break;
                    case Intercode.LorrerixAGauge:
                        // The gauge reads 40 listaProp positions, 0 to 39, in the order assigned
                        // below. Positions 13 to 18 hold the arrays for the coloured ranges, and
                        // 39 is the needle value, assigned last after the range and scale
                        // settings. As with the bar graph, each position must hold exactly the
                        // unboxed type, for example an int[] at 16 and a float at 39.
                        AGaugeApp.AGauge gauge = new AGaugeApp.AGauge();
                        SetCommonProperties(gauge, c);
                        gauge.Click += new System.EventHandler(this.gauge_Click);
                        gauge.BaseArcColor = (System.Drawing.Color)c.listaProp[0];
                        gauge.BaseArcRadius = (int)c.listaProp[1];
                        gauge.BaseArcStart = (int)c.listaProp[2];
                        gauge.BaseArcSweep = (int)c.listaProp[3];
                        gauge.BaseArcWidth = (int)c.listaProp[4];
                        gauge.Center = (System.Drawing.Point)c.listaProp[5];
                        gauge.MaxValue = (float)c.listaProp[6];
                        gauge.MinValue = (float)c.listaProp[7];
                        gauge.NeedleColor1 = (AGaugeApp.AGauge.NeedleColorEnum)c.listaProp[8];
                        gauge.NeedleColor2 = (System.Drawing.Color)c.listaProp[9];
                        gauge.NeedleRadius = (int)c.listaProp[10];
                        gauge.NeedleType = (int)c.listaProp[11];
                        gauge.NeedleWidth = (int)c.listaProp[12];
                        gauge.RangesColor = (Color[]) c.listaProp[13];
                        gauge.RangesEnabled = (bool[])c.listaProp[14];
                        gauge.RangesEndValue = (float[])c.listaProp[15];
                        gauge.RangesInnerRadius = (int[])c.listaProp[16];
                        gauge.RangesOuterRadius = (int[])c.listaProp[17];
                        gauge.RangesStartValue = (float[])c.listaProp[18];
                        gauge.ScaleLinesInterColor = (Color)c.listaProp[19];
                        gauge.ScaleLinesInterInnerRadius = (int)c.listaProp[20];
                        gauge.ScaleLinesInterOuterRadius = (int)c.listaProp[21];
                        gauge.ScaleLinesInterWidth = (int)c.listaProp[22];
                        gauge.ScaleLinesMajorColor = (Color)c.listaProp[23];
                        gauge.ScaleLinesMajorInnerRadius = (int)c.listaProp[24];
                        gauge.ScaleLinesMajorOuterRadius = (int)c.listaProp[25];
                        gauge.ScaleLinesMajorStepValue = (float)c.listaProp[26];
                        gauge.ScaleLinesMajorWidth = (int)c.listaProp[27];
                        gauge.ScaleLinesMinorColor = (Color)c.listaProp[28];
                        gauge.ScaleLinesMinorInnerRadius = (int)c.listaProp[29];
                        gauge.ScaleLinesMinorNumOf = (int)c.listaProp[30];
                        gauge.ScaleLinesMinorOuterRadius = (int)c.listaProp[31];
                        gauge.ScaleLinesMinorWidth = (int)c.listaProp[32];
                        gauge.ScaleNumbersColor = (Color)c.listaProp[33];
                        gauge.ScaleNumbersFormat = (string)c.listaProp[34];
                        gauge.ScaleNumbersRadius = (int)c.listaProp[35];
                        gauge.ScaleNumbersRotation = (int)c.listaProp[36];
                        gauge.ScaleNumbersStartScaleLine = (int)c.listaProp[37];
                        gauge.ScaleNumbersStepScaleLines = (int)c.listaProp[38];
                        gauge.Value = (float)c.listaProp[39];
                        this.Controls.Add(gauge);
                        ReapplySizeAndLocation(gauge, c);
                        if (c.variable != string.Empty)
                        {
                            gauge.Tag = c.variable;
                            updateCtrs.Add(gauge);
                        }
                        break;
                    case Intercode.LorrerixShape:
                        // A shape uses listaProp positions 0 to 6. Position 0 sets BackColor
                        // again, replacing the colour SetCommonProperties gave it. Shapes register
                        // no click handler and are never bound to a variable.
                        Shapes.ShapeControl shape = new Shapes.ShapeControl();
                        SetCommonProperties(shape, c);
                        try
                        {
                            shape.BackgroundImage = System.Drawing.Image.FromFile(c.backgrounImage);
                        }
                        catch
                        {
                            //ignore
                        }
                        shape.BackgroundImageLayout = c.imageLayout;
                        shape.BackColor = (Color)c.listaProp[0];
                        shape.BorderColor = (Color)c.listaProp[1];
                        shape.BorderWidth = (int)c.listaProp[2];
                        shape.CenterColor = (Color)c.listaProp[3];
                        shape.Shape = (Shapes.ShapeType)c.listaProp[4];
                        shape.SurroundColor = (Color)c.listaProp[5];
                        shape.UseGradient = (bool)c.listaProp[6];
                        shape.Text = c.text;
                        this.Controls.Add(shape);
                        ReapplySizeAndLocation(shape, c);
                        break;
                    case Intercode.ExtControl: //Control faits par le client en language Dotnet C#
                        // The assembly is loaded from the program's folder, where the script
                        // compiler also finds it, and named after c.variable. For variable "Pump"
                        // the file is Pump.dll and the type is Pump.Pump, so the namespace and
                        // class must both match the file name. The type must derive from Control
                        // and implement IHMIControl. Any failure here throws out of InitMHIPage.
                        string path = Path.Combine(Path.GetDirectoryName(typeof(HMI_Test).Assembly.Location), c.variable + ".dll");
                        // LoadFile loads the assembly at that exact path. If GetType then finds no
                        // type with the namespace-qualified name, it returns null, and
                        // CreateInstance fails on the null type.
                        var DLL = System.Reflection.Assembly.LoadFile(path); //Charger la librairy
                        string ctrName = Path.GetFileNameWithoutExtension(path);
                        Type ctrType = DLL.GetType(ctrName + "." + ctrName); //Resolve type of class
                        // CreateInstance with only a type needs a public parameterless constructor
                        // on the external control.
                        Control extCtr = (Control)Activator.CreateInstance(ctrType); //Cree la control
                        extCtr.Name = c.name; //ajouter le nom de control
                        // Apart from its name, the control takes nothing from the entry here.
                        // Position, size and every other setting are left to its own
                        // SetControlProperties, which receives listaProp as it stands after the
                        // control has joined the form. External controls never join updateCtrs.
                        this.Controls.Add(extCtr);
                        //Creer l'interface de control
                        Lorrerix.IHMIControl.IHMIControl control = (Lorrerix.IHMIControl.IHMIControl)extCtr;
                        control.SetControlProperties(c.listaProp); //Set control prop
                        break;
                }
            }
            //After All controls are added.
            for (int i = 0; i < list.Count; i++)
            {
                // Runs only after every control exists, so z-order changes act on the final child
                // list. Order 1 raises a control to the top, order 2 sends it to the bottom, and
                // other values leave it where adding put it. With two order-1 entries, the later
                // one ends on top. An entry with order 1 or 2 needs a control of its name, since
                // Controls[name] is null otherwise.
                HMICtr com = list[i];
                if (com.order == 1)
                    Controls[com.name].BringToFront();
                else if (com.order == 2)
                    Controls[com.name].SendToBack();
            }

            //This code is responsible for creating code .
            string code = string.Empty;
            // All code-generation loops below start at index 1. The screen entry in list[0] gets
            // no field or instance of its own; its code is appended separately further down.
            int size = list.Count;
            List<string> variables = new List<string>();
            //-----------------------------------------------------------------------------------
            for (int i = 1; i < size; i++)
            {
                HMICtr com = list[i];
                // Each entry is declared with the full type name of the control built for it
                // (its kind where none was built, as for a Timer). Entries whose fontName equals
                // Intercode.ExtControl are declared as name_variable, and each variable is
                // collected once into variables, which goes to both Code and Compile.
                string typeName = Controls[com.name] != null ? Controls[com.name].GetType().FullName : com.type;
                // LEDs are declared with the fixed type name GraphLed.GraphLed, preceded by two
                // tabs.
                if (com.type == Intercode.Led)
                    code += "\t\tGraphLed.GraphLed " + com.name + ";\r\n";
                else if (com.fontName == Intercode.ExtControl)
                {
                    // Example: an entry named M1 with variable Pump becomes the field M1_Pump,
                    // typed with the external control's full type name. Pump is recorded once even
                    // if several entries use it.
                    code += typeName + " " + com.name + "_" + com.variable + ";\r\n";
                    if (!variables.Contains(com.variable))
                        variables.Add(com.variable);
                }
                else
                    code += typeName + " " + com.name + ";\r\n";
            }
            // After the fixed creatingForms text, each declared field gets a matching statement of
            // the form name = new Type();. The same name and type rules as in the declaration loop
            // apply, so every field is instantiated.
            code += Intercode.creatingForms;

            for (int i = 1; i < size; i++)
            {
                HMICtr com = list[i];
                string typeName = Controls[com.name] != null ? Controls[com.name].GetType().FullName : com.type;
                if (com.fontName == Intercode.ExtControl)
                    code += com.name + "_" + com.variable + " = new " + typeName + "();\r\n";
                else
                    code += com.name + " = new " + typeName + "();\r\n";
            }

			//-------------------------------------------------------
			code += Intercode.timerCode;
            // Each timer entry gets three setup lines. A timer T1 with interval 500 that is
            // enabled gives T1.Interval = 500;, T1.Enabled = true; and a Tick hookup to T1_Tick.
            // bool.ToString returns True or False, so ToLower turns it into a valid C# literal.
            for (int i = 1; i < size; i++)
            {
                HMICtr com = list[i];
                if (com.type == Intercode.Timer)
                {
                    code += com.name + ".Interval = " + com.interval + ";\r\n";
                    code += com.name + ".Enabled = " + com.enabled.ToString().ToLower() + ";\r\n";
                    code += com.name + ".Tick += new System.EventHandler(" + com.name + "_Tick);\r\n";
                }
            }
            code += Intercode.timerCodeEnd;
            //-------------------------------------------------------
            code += Intercode.invoke;

            // Inside the invoke markers, each timer gets a T1_Tick method whose only statement
            // calls T1(). The body of T1() is written later from the timer's Tick event code.
            for (int i = 1; i < size; i++)
            {
                HMICtr com = list[i];
                if (com.type == Intercode.Timer)
                {
                    code += "private void " + com.name + "_Tick(object sender, EventArgs e)\r\n{\r\n";
                    code += com.name + "();\r\n";
                    code += "}\r\n";
                }
            }

            code += Intercode.invokeEnd;

            //Screen
            HMICtr screen = list[0];
            // The screen entry's Screen code is appended raw. A closing brace follows whenever the
            // key exists, even when the code is empty or null; without the key, neither is
            // written.
            if (screen.eventsCode.ContainsKey(Intercode.Screen))
            {
                string screenCode = screen.eventsCode[Intercode.Screen];
                if (screenCode != null && screenCode != string.Empty)
                    code += screenCode;
                code += "}";
            }

            code += Intercode.events;
            //Fill events code
            for (int i = 0; i < size; i++)
            {
                // Every entry, the screen included, turns each eventsCode pair into a method with
                // the stored code pasted as its body. Key Load gives name_Load, Scroll gives
                // name_Scroll, TextChanged gives name_TextChanged, Tick gives a parameterless
                // name(), and any other key K gives name_K. Screen is skipped because it was
                // written above. For example, entry B1 with key Click yields private void
                // B1_Click(object sender, System.EventArgs e) around its code.
                HMICtr com = list[i];
                foreach (var defaultEventCode in com.eventsCode)
                {
                    if (defaultEventCode.Key == Intercode.Screen)
                        continue;
                    if (defaultEventCode.Key == Intercode.Load)
                    {
                        code += "private void " + com.name + "_Load(object sender, System.EventArgs e)\r\n{\r\n";
                        code += defaultEventCode.Value + "}\r\n";
                    }
                    else if (defaultEventCode.Key == Intercode.Scroll)
                    {
                        code += "private void " + com.name + "_Scroll(object sender, System.EventArgs e)\r\n{\r\n";
                        code += defaultEventCode.Value + "}\r\n";
                    }
                    else if (defaultEventCode.Key == Intercode.TextChanged)
                    {
                        code += "private void " + com.name + "_TextChanged(object sender, System.EventArgs e)\r\n{\r\n";
                        code += defaultEventCode.Value + "}\r\n";
                    }
                    else if (defaultEventCode.Key == Intercode.Tick)
                    {
                        // The timer's code is the method T1() that its T1_Tick above calls.
                        code += "private void " + com.name + "()\r\n{\r\n";
                        code += defaultEventCode.Value + "}\r\n";
                    }
                    else if (defaultEventCode.Key != Intercode.Tick && defaultEventCode.Key != Intercode.Screen)
                    {
                        code += "private void " + com.name + "_" + defaultEventCode.Key + "(object sender, System.EventArgs e)\r\n{\r\n";
                        code += defaultEventCode.Value + "}\r\n";
                    }
                }
            }
            //--------
            code += Intercode.FormKeyDown;
            // For each entry of KeyBoard type, in list order, the generated form key handler calls
            // that entry's name_KeyDown with the same sender and arguments.
            for (int i = 0; i < size; i++)
            {
                HMICtr com = list[i];
                if (com.type == Intercode.KeyBoard)
                    code += com.name + "_KeyDown(sender, e);\r\n";
            }
            code += Intercode.FormKeyDownEnd;
            //--------
            code += Intercode.FormClosing;
            // The generated closing handler likewise calls name_FormClosing for every KeyBoard
            // entry, in list order.
            for (int i = 0; i < size; i++)
            {
                HMICtr com = list[i];
                if (com.type == Intercode.KeyBoard)
                    code += com.name + "_FormClosing(sender, e);\r\n";
            }
            //--------
            code += Intercode.eventsEnd;
            //--------

            code += Intercode.script;
            // The source ends with the fixed script markers and one final closing brace.
            code += Intercode.scriptEnd;
            code += "\r\n}\r\n";

            //Create scriptEng With code.
            scr = new ScriptEng(commUtilsHMI, this);
            // The engine's screen requests are relayed before the code is compiled and run. A
            // request raised by the load script therefore already reaches ScreenCallEvent.
            scr.ScreenCallEvent += new ScriptEng.ScreenCallHandler(scr_ScreenCallEvent);
            // variables, the external-control names collected during declaration, goes with the
            // source to Code and again to Compile.
            scr.Code(code, variables);
            bool result = scr.Compile(this, true, variables);//compile
            // On failure, no load script runs and timer1 stays off, so the page shows its controls
            // but never refreshes them. The message box appears only when a connection object was
            // given.
            if (result == false) //user inputs errors
            {
                if (commUtilsHMI != null)
                    MessageBox.Show("Erreur de sintax dans la page " + this.Text, "Travail Logik HMI");
            }
			else
			{
                // The load script runs before timer1 starts, so the first refresh sees whatever
                // state that script set up.
                scr.Exec(Intercode.ScreenLoad, null);
                timer1.Enabled = true;
            }

			return result;
        }
		//-------------------------------------------------------------
		// Event Methods
		//-------------------------------------------------------------
		//--- Controls -----
		private void gauge_Click(object sender, System.EventArgs e)
		{
			// Pattern shared by the script handlers below: return while scr is null, then run the
			// script entry named by the control's name plus an event suffix. For example, a gauge
			// named G1 runs G1 followed by the Click suffix.
			if (scr == null)
				return;
            string name = (sender as AGaugeApp.AGauge).Name;
            scr.Exec(name + Intercode.Click, null);
        }
		private void ddisplay_Click(object sender, System.EventArgs e)
		{
			if (scr == null)
				return;
            string name = (sender as DigDisplay.DigitalDisplay).Name;
            scr.Exec(name + Intercode.Click, null);
        }
		private void barG_Click(object sender, System.EventArgs e)
		{
			if (scr == null)
				return;
            string name = (sender as GraphComponents.BarGraph).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void chart_Click(object sender, System.EventArgs e)
		{
			if (scr == null)
				return;
            string name = (sender as System.Windows.Forms.DataVisualization.Charting.Chart).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void togle_OnMyClickUp(object sender, System.EventArgs e)
        {
            // Only non-interlocked toggles act on release, and they write false to the variable.
            // Together with togle_OnMyClickDown writing true on press, they act as a momentary
            // contact. The false is written even when the entry has a variableValue, and release
            // runs no script.
            if ((sender as ToggleButton.ToggleButton).Interlocked)
                return;
            HMICtr com = (HMICtr)(sender as ToggleButton.ToggleButton).Tag;
            if (com != null)
			{
                if (com.variable != string.Empty)
                {
                    WriteVariablewithHMI(com.variable, false);
                }
            }
        }
        private void togle_OnMyClickDown(object sender, System.EventArgs e)
        {
            // On press, variableValue is written when the entry has one. Otherwise an interlocked
            // toggle writes its current On state and a plain one writes true. The Click script
            // runs after any write, and it also runs for an unbound toggle whose Tag is null.
            HMICtr com = (HMICtr)(sender as ToggleButton.ToggleButton).Tag;
            if (com != null)
            {
                if ((sender as ToggleButton.ToggleButton).Interlocked)
                {
                    if (com.variable != string.Empty)
                    {
                        if (com.variableValue != string.Empty)
                        {
                            WriteVariablewithHMI(com.variable, com.variableValue);
                        }
                        else
                            WriteVariablewithHMI(com.variable, (sender as ToggleButton.ToggleButton).On);
                    }
                }
                else
                {
                    if (com.variable != string.Empty)
                    {
                        if (com.variableValue != string.Empty)
                        {
                            WriteVariablewithHMI(com.variable, com.variableValue);
                        }
                        else
                            WriteVariablewithHMI(com.variable, true);
                    }
                }
            }
            if (scr == null)
                return;
            string name = (sender as ToggleButton.ToggleButton).Name;
            scr.Exec(name + Intercode.Click, null);
        }

        //---------------------------------------
        private void led_Click(object sender, System.EventArgs e)
		{
			if (scr == null)
				return;
            // Any exception from the LED's click script is swallowed here.
            try
			{
                string name = (sender as GraphLed.GraphLed).Name;
                scr.Exec(name + Intercode.Click, null);
            }
			catch
			{
            }
		}
		/// <summary>
		/// Forwards the engine's screen request unchanged to this form's own ScreenCallEvent
		/// subscribers.
		/// </summary>
		void scr_ScreenCallEvent(string name)
		{
			OnScreenCallEvent(name);
        }
        //-------------------------------------------------------------
        // End Event Methods
        //-------------------------------------------------------------
        private void SetCommonProperties(Control ctr, HMICtr com)
        {
            // Copies the properties every control kind shares. Visible is forced on whatever the
            // entry says, and the font is built anew from the entry's name, size and style. Anchor
            // and Dock are applied after size and location.
            ctr.Visible = true;
            ctr.Name = com.name;
            ctr.Text = com.text;
            ctr.Location = com.location;
            ctr.Size = com.size;
            ctr.BackColor = com.backColor;
            ctr.ForeColor = com.foreColor;
            ctr.Font = new System.Drawing.Font(com.fontName, com.fontSize, com.fontStyle);
            ctr.Anchor = com.anchor;
            ctr.Dock = com.dock;
        }
        private void ReapplySizeAndLocation(Control ctr, HMICtr com)
        {
            // Assigns size and location again once the control is a child of the form. It is
            // called with the same entry SetCommonProperties used, so both end with the entry's
            // values.
            ctr.Size = com.size;
            ctr.Location = com.location;
        }
        private void tra_Scroll(object sender, EventArgs e)
        {
            // Writes the track bar's Value through the int overload, then runs its Scroll script.
            // The write happens even while scr is null.
            string variable = (string)(sender as TrackBar).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, (sender as TrackBar).Value);
            }
            if (scr == null)
                return;
            string name = (sender as TrackBar).Name;
            scr.Exec(name + Intercode.Scroll, null);
        }
        private void tex_TextChanged(object sender, System.EventArgs e)
        {
            // The text goes through the string overload, which parses it by the variable's type.
            // For an INT variable, typing 42 writes 42, while 4x fails int.Parse and that
            // overload's catch drops it. A STRING variable receives the text unchanged. Exceptions
            // from the script are swallowed.
            string variable = (string)(sender as TextBox).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, (sender as TextBox).Text);
            }
            if (scr == null)
                return;
            try
            {
                string name = (sender as TextBox).Name;
                scr.Exec(name + Intercode.TextChanged, null);
            }
            catch { }
        }
        /// <summary>
        /// KeyDown passes its KeyEventArgs as the script's single argument. Because the form has
        /// KeyPreview on, the form's KeyDown script runs before this one for the same key.
        /// </summary>
        private void tex_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as TextBox).Name;
            object[] args = new object[1] { e };
            scr.Exec(name + Intercode.KeyDown, args);
        }
        private void tex_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as TextBox).Name;
            scr.Exec(name + Intercode.DoubleClick, null);
        }
        private void tex_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as TextBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }

        private void rich_TextChanged(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as RichTextBox).Name;
            scr.Exec(name + Intercode.TextChanged, null);
        }
        private void rich_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as RichTextBox).Name;
            object[] args = new object[1] { e };
            scr.Exec(name + Intercode.KeyDown, args);
        }
        private void rich_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as RichTextBox).Name;
            scr.Exec(name + Intercode.DoubleClick, null);
        }
        private void rich_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as RichTextBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void rad_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as RadioButton).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void rad_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checked is written through the bool overload on every change, to true and to false
            // alike. When checking one radio button unchecks another and both are bound, both
            // variables are written.
            string variable = (string)(sender as RadioButton).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, (sender as RadioButton).Checked);
            }
            if (scr == null)
                return;
            string name = (sender as RadioButton).Name;
            scr.Exec(name + Intercode.CheckedChanged, null);
        }
        private void prog_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as ProgressBar).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void pic_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as PictureBox).Name;
            scr.Exec(name + Intercode.DoubleClick, null);
        }
        private void pic_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as PictureBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void lis_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as ListBox).Name;
            scr.Exec(name + Intercode.SelectedIndexChanged, null);
        }
        private void lis_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as ListBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void lab_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as Label).Name;
            scr.Exec(name + Intercode.DoubleClick, null);
        }
        private void lab_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as Label).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void vscr_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // A scroll bar raises Scroll before it applies the new position, so e.NewValue is
            // written rather than Value. The same event args are passed on to the script.
            string variable = (string)(sender as VScrollBar).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, e.NewValue );
            }
            if (scr == null)
                return;
            string name = (sender as VScrollBar).Name;
            object[] args = new object[1] { e };
            scr.Exec(name + Intercode.Scroll, args);
        }
        private void hscr_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Same as vscr_Scroll: the pending e.NewValue is written first, then the Scroll script
            // receives the event args.
            string variable = (string)(sender as HScrollBar).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, e.NewValue);
            }
            if (scr == null)
                return;
            string name = (sender as HScrollBar).Name;
            object[] args = new object[1] { e };
            scr.Exec(name + Intercode.Scroll, args);
        }
        private void datagrid_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as DataGridView).Name;
            scr.Exec(name + Intercode.DoubleClick, null);
        }
        private void datagrid_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as DataGridView).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        /// <summary>
        /// The cell event args go to the script, so it can read which row and column were clicked.
        /// </summary>
        private void datagrid_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as DataGridView).Name;
            object[] args = new object[1] { e };
            scr.Exec(name + Intercode.CellContentClick, args);
        }
        //----------------------------
        private void formTest_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Same as HMI_Test_KeyDown: the form's KeyDown script receives the KeyEventArgs as its
            // single argument.
            if (scr == null)
                return;
            object[] args = new object[1] { e };
            scr.Exec(Intercode.FormKeyDown, args);
        }
        private void formTest_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs the closing script and then the closed script, both while the form is still
            // closing. The FormClosingEventArgs are not passed, so a script gets no handle on
            // them.
            if (scr == null)
                return;
            scr.Exec(Intercode.FormClosing, null);
            scr.Exec(Intercode.FormClosed, null);
        }
        private void formTest_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            // This handler runs the FormDoubleClic entry, while HMI_Test_DoubleClick runs the
            // DoubleClic entry.
            scr.Exec(Intercode.FormDoubleClic, null);
        }
        private void formTest_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            scr.Exec(Intercode.FormClick, null);
        }
        private void comb_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as ComboBox).Name;
            scr.Exec(name + Intercode.SelectedIndexChanged, null);
        }
        private void comb_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as ComboBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void chk_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            string name = (sender as CheckBox).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void chk_CheckedChanged(object sender, System.EventArgs e)
        {
            // The new Checked state goes through the bool overload, so a BOOL variable gets it
            // directly and numeric variables get 1 or 0.
            string variable = (string)(sender as CheckBox).Tag;
            if (variable != null && variable != string.Empty)
            {
                WriteVariablewithHMI(variable, (sender as CheckBox).Checked);
            }
            if (scr == null)
                return;
            string name = (sender as CheckBox).Name;
            scr.Exec(name + Intercode.CheckedChanged, null);
        }
        private void buton_Click(object sender, System.EventArgs e)
        {
            // The button's Tag is the entry set in InitMHIPage. A press writes variableValue only
            // when both variable and variableValue are set. For example, value true on a BOOL
            // variable forces it true through the string overload, which parses the value by type.
            // The Click script runs afterwards.
            HMICtr com = (HMICtr)(sender as Button).Tag;
            if (com != null)
            {
                if (com.variable != string.Empty && com.variableValue != string.Empty)
                {
                    WriteVariablewithHMI(com.variable, com.variableValue);
                }
            }
            if (scr == null)
                return;
            string name = (sender as Button).Name;
            scr.Exec(name + Intercode.Click, null);
        }
        private void HMI_Test_Click(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            scr.Exec(Intercode.FormClick, null);
        }
        private void HMI_Test_DoubleClick(object sender, System.EventArgs e)
        {
            if (scr == null)
                return;
            scr.Exec(Intercode.DoubleClic, null);
        }
        private void HMI_Test_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // With KeyPreview on, this handler also sees keys typed into child controls, before
            // their own KeyDown handlers run.
            if (scr == null)
                return;
            object[] args = new object[1] { e };
            scr.Exec(Intercode.FormKeyDown, args);
        }
        private void HMI_Test_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs the closing script and then the closed script, in that order, before the form
            // has finished closing.
            if (scr == null)
                return;
            scr.Exec(Intercode.FormClosing, null);
            scr.Exec(Intercode.FormClosed, null);
        }
        /// <summary>
        /// Nothing happens on load; InitMHIPage does all the setup and must be called separately.
        /// </summary>
        private void HMI_Test_Load(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// Writes happen only while EventCodes.IsConnected is true and EventCodes.Variables has the
        /// name; otherwise nothing is sent. A Variables entry is comma-separated: field 0 is the
        /// address, field 1 the type. A failed parse, such as bool.Parse("1") or int.Parse("abc"),
        /// is caught here and the write is dropped. bool.Parse ignores case, so "TRUE" and "true"
        /// both work.
        /// </summary>
        private void WriteVariablewithHMI(string varName, string varValue)
        {
            // Besides parse failures, a missing type field or a malformed address also ends here
            // with no write.
            try
            {
                if (EventCodes.Variables.ContainsKey(varName) && EventCodes.IsConnected)
                {
                    // Known program variables are forced according to their type text. Type text
                    // with no case here writes nothing.
                    if (variablesRef.ContainsKey(varName))
                    {
                        string[] strs = EventCodes.Variables[varName].Split(',');
                        switch (strs[1]) //variable type
                        {
                            case "BOOL":
                                // A BOOL gets two ForceBoolVar calls with the same value: first
                                // with the last flag true, then with it false, in that order.
                                commUtilsHMI.ForceBoolVar(variablesRef[varName], bool.Parse(varValue), true);
                                commUtilsHMI.ForceBoolVar(variablesRef[varName], bool.Parse(varValue), false);
                                break;
                            case "INT":
                                commUtilsHMI.ForceIntVar(variablesRef[varName], int.Parse(varValue));
                                break;
                            case "LONG":
                                commUtilsHMI.ForceLongVar(variablesRef[varName], long.Parse(varValue));
                                break;
                            case "FLOAT":
                                commUtilsHMI.ForceFloatVar(variablesRef[varName], float.Parse(varValue));
                                break;
                            case "DOUBLE":
                                commUtilsHMI.ForceDoubleVar(variablesRef[varName], double.Parse(varValue));
                                break;
                            case "STRING":
                                commUtilsHMI.ForceStringVar(variablesRef[varName], varValue);
                                break;
                        }
                    }
                    else
                    {
                        //forçage sortie
                        string[] strs1 = EventCodes.Variables[varName].Split(',');
                        // Names not in variablesRef are written only when their address is a
                        // digital output. %QX.1.4 splits into n 1 and m 4, and the reference index
                        // is looked up under the rebuilt key %QX1.4. It stays -1 when that key is
                        // absent. Any other address kind writes nothing.
                        string[] strs2 = strs1[0].Split('.');
                        if (strs2[0] == "%QX")
                        {
                            int n = int.Parse(strs2[1]);
                            int m = int.Parse(strs2[2]);
                            int address = -1;
                            string name = "%QX" + n.ToString() + "." + m.ToString();
                            if (variablesRef.ContainsKey(name))
                                address = variablesRef[name];
                            commUtilsHMI.ForceOut(n, m, address, bool.Parse(varValue), true);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Maps a bool onto the variable's type: true gives 1 and false gives 0 for INT, LONG,
        /// FLOAT and DOUBLE, and TRUE or FALSE for STRING. This overload has no catch, so a
        /// malformed entry, such as one without a type field, throws to the calling event handler.
        /// </summary>
        private void WriteVariablewithHMI(string varName, bool varValue)
        {
            if (EventCodes.Variables.ContainsKey(varName) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(varName))
                {
                    string[] strs = EventCodes.Variables[varName].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "BOOL":
                            commUtilsHMI.ForceBoolVar(variablesRef[varName], varValue, true);
                            commUtilsHMI.ForceBoolVar(variablesRef[varName], varValue, false);
                            break;
                        case "INT":
                            commUtilsHMI.ForceIntVar(variablesRef[varName], varValue == true ? 1 : 0);
                            break;
                        case "LONG":
                            commUtilsHMI.ForceLongVar(variablesRef[varName], varValue == true ? 1 : 0);
                            break;
                        case "FLOAT":
                            commUtilsHMI.ForceFloatVar(variablesRef[varName], varValue == true ? 1 : 0);
                            break;
                        case "DOUBLE":
                            commUtilsHMI.ForceDoubleVar(variablesRef[varName], varValue == true ? 1 : 0);
                            break;
                        case "STRING":
                            commUtilsHMI.ForceStringVar(variablesRef[varName], varValue == true ? "TRUE" : "FALSE");
                            break;
                    }
                }
                else
                {
                    //forçage sortie
                    string[] strs1 = EventCodes.Variables[varName].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    // For an output address, the bool is passed to ForceOut unchanged, with -1 as
                    // the index when the rebuilt %QX key is unknown.
                    if (strs2[0] == "%QX")
                    {
                        int n = int.Parse(strs2[1]);
                        int m = int.Parse(strs2[2]);
                        int address = -1;
                        string name = "%QX" + n.ToString() + "." + m.ToString();
                        if (variablesRef.ContainsKey(name))
                            address = variablesRef[name];
                        commUtilsHMI.ForceOut(n, m, address, varValue, true);
                    }
                }
            }
        }
        /// <summary>
        /// BOOL has no case here, so writing an int to a BOOL variable does nothing; a track bar
        /// bound to a BOOL sends nothing. STRING receives the decimal text, so 7 becomes 7. Like
        /// the bool overload, this one has no catch.
        /// </summary>
        private void WriteVariablewithHMI(string varName, int varValue)
        {
            if (EventCodes.Variables.ContainsKey(varName) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(varName))
                {
                    string[] strs = EventCodes.Variables[varName].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "INT":
                            commUtilsHMI.ForceIntVar(variablesRef[varName], varValue);
                            break;
                        case "LONG":
                            commUtilsHMI.ForceLongVar(variablesRef[varName], varValue);
                            break;
                        case "FLOAT":
                            commUtilsHMI.ForceFloatVar(variablesRef[varName], varValue);
                            break;
                        case "DOUBLE":
                            commUtilsHMI.ForceDoubleVar(variablesRef[varName], varValue);
                            break;
                        case "STRING":
                            commUtilsHMI.ForceStringVar(variablesRef[varName], varValue.ToString());
                            break;
                    }
                }
                else
                {
                    //forçage sortie
                    string[] strs1 = EventCodes.Variables[varName].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    if (strs2[0] == "%QX")
                    {
                        int n = int.Parse(strs2[1]);
                        int m = int.Parse(strs2[2]);
                        int address = -1;
                        string name = "%QX" + n.ToString() + "." + m.ToString();
                        if (variablesRef.ContainsKey(name))
                            address = variablesRef[name];
                        bool t = false;
                        // Any non-zero value turns the output on: 5 and -1 both give true, and
                        // only 0 gives false.
                        if (varValue == 0)
                            t = false;
                        else
                            t = true;
                        commUtilsHMI.ForceOut(n, m, address, t, true);
                    }
                }
            }
        }
        #region function

        //---
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Skips all reads while the form is hidden or the engine is disconnected, so controls
            // keep their last values. Each control is refreshed inside its own try, so a failing
            // read or an out-of-range value skips only that control for this tick.
            if (!Visible || !EventCodes.IsConnected)
                return;
            foreach (Control ctr in updateCtrs)
            {
                try
                {
                    string name = (string)ctr.Tag;
                    // The control's kind picks the read. Labels, text boxes and digital displays
                    // take GetVariable's text. Check boxes, radio buttons and LEDs take a bool.
                    // Scroll, progress and track bars take an int. Bar graphs and gauges take a
                    // float.
                    if(ctr is Label || ctr is TextBox)
                    {
                        ctr.Text = GetVariable(name);
                    }
                    else if (ctr is CheckBox)
                    {
                        (ctr as CheckBox).Checked = GetVariableBool(name);
                    }
                    else if (ctr is RadioButton)
                    {
                        (ctr as RadioButton).Checked = GetVariableBool(name);
                    }
                    else if (ctr is HScrollBar)
                    {
                        (ctr as HScrollBar).Value = GetVariableInt(name);
                    }
                    else if (ctr is VScrollBar)
                    {
                        (ctr as VScrollBar).Value = GetVariableInt(name);
                    }
                    else if (ctr is ProgressBar)
                    {
                        (ctr as ProgressBar).Value = GetVariableInt(name);
                    }
                    else if (ctr is TrackBar)
                    {
                        (ctr as TrackBar).Value = GetVariableInt(name);
                    }
                    else if (ctr is GraphLed.GraphLed)
                    {
                        (ctr as GraphLed.GraphLed).On = GetVariableBool(name);
                    }
                    else if (ctr is System.Windows.Forms.DataVisualization.Charting.Chart)
                    {
                        var chart = ctr as System.Windows.Forms.DataVisualization.Charting.Chart;
                        // A point is requested only on a change. When the series is empty or its
                        // last Y value differs from GetVariableDbl, scr.ChartPoint is called with
                        // the variable and chart names. With a steady 3.0 and a last point of 3.0,
                        // nothing is added; when the value moves to 3.5, one call is made.
                        if (chart.Series.Count == 0 || chart.Series[name].Points.Count == 0)
                        {
                            scr.ChartPoint(name, chart.Name, true, 0);
                        }
                        else
                        {
                            var lastPoint = chart.Series[name].Points[chart.Series[name].Points.Count - 1];
                            if (lastPoint == null || lastPoint.YValues[0] != GetVariableDbl(name))
                                scr.ChartPoint(name, chart.Name, true, 0);
                        }
                    }
                    else if (ctr is GraphComponents.BarGraph)
                    {
                        (ctr as GraphComponents.BarGraph).BarValue = GetVariableFlt(name);
                    }
                    else if (ctr is DigDisplay.DigitalDisplay)
                    {
                        (ctr as DigDisplay.DigitalDisplay).Text = GetVariable(name);
                    }
                    else if (ctr is AGaugeApp.AGauge)
                    {
                        (ctr as AGaugeApp.AGauge).Value = GetVariableFlt(name);
                    }
                }
                catch
			    {
                    //Ignore
                }
            }
        }
        /// <summary>
        /// Returns the text "Error" when the PLC engine is not connected, the name is unknown, the
        /// type has no case, or a %SX item has no counter entry.
        /// </summary>
        private string GetVariable(string name)
		{
            if (EventCodes.Variables.ContainsKey(name) && EventCodes.IsConnected)
            {
                // Program variables are read by type and formatted with the current culture. A
                // FLOAT 2.5 becomes 2,5 where the decimal separator is a comma.
                if (variablesRef.ContainsKey(name))
                {
                    string[] strs = EventCodes.Variables[name].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "BOOL":
                            // A BOOL whose address text before the first dot is empty is read with
                            // varBool; any other BOOL address is read through varTMR. When field 0
                            // is empty, Split returns one empty element, so the varBool path is
                            // taken.
                            string[] s = strs[0].Split('.');
                            if (s[0] == string.Empty)
                            {
                                return commUtilsHMI.varBool(variablesRef[name]).ToString();
                            }
                            else
                            {
                                return commUtilsHMI.varTMR(variablesRef[name]).ToString();
                            }
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]).ToString();
                        case "LONG":
                            return commUtilsHMI.varLong(variablesRef[name]).ToString();
                        case "FLOAT":
                            return commUtilsHMI.varFloat(variablesRef[name]).ToString();
                        case "DOUBLE":
                            return commUtilsHMI.varDouble(variablesRef[name]).ToString();
                        case "STRING":
                            return commUtilsHMI.varString(variablesRef[name]);
                    }
                }
                else
                {
                    // Names outside variablesRef are parsed as address text of the form
                    // prefix.n.m, so %IW.2.0 gives n 2 and m 0. The prefix picks the CommUtils
                    // read: varInp, varOut, varAInp, varAOut, varCNT or ReadDB. An unknown prefix
                    // falls through to Error.
                    string[] strs1 = EventCodes.Variables[name].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    int n, m;
                    switch (strs2[0]) //system item type
                    {
                        case "%IX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varInp(n, m).ToString();
                        case "%QX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varOut(n, m).ToString();
                        case "%IW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAInp(n, m).ToString();
                        case "%QW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAOut(n, m).ToString();
                        case "%SX":
                            n = int.Parse(strs2[1]);
                            // %SX looks its counter up by the whole address text in field 0. The
                            // lookup matches only when that text equals the key TestAddress
                            // produced when the counters were loaded. The count is widened to
                            // double before formatting.
                            if (varCNT.ContainsKey(strs1[0]))
                            {
                                int address = varCNT[strs1[0]];
                                return ((double)commUtilsHMI.varCNT(address)).ToString();
                            }
                            break;
                        case "%MW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return (commUtilsHMI.ReadDB(n, m)).ToString();
                    }
                }
            }
            return "Error";
        }

        private bool GetVariableBool(string name)
		{
            // Numbers read as true when non-zero, so an INT of 2 or a DOUBLE of -0.5 gives true.
            // STRING variables and analog, counter or memory addresses have no case and read as
            // false, as does anything while disconnected.
            if (EventCodes.Variables.ContainsKey(name) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(name))
                {
                    string[] strs = EventCodes.Variables[name].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "BOOL":
                            string[] s = strs[0].Split('.');
                            if (s[0] == string.Empty)
                            {
                                return commUtilsHMI.varBool(variablesRef[name]);
                            }
                            else
                            {
                                return commUtilsHMI.varTMR(variablesRef[name]);
                            }
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]) == 0 ? false : true;
                        case "LONG":
                            return commUtilsHMI.varLong(variablesRef[name]) == 0L ? false : true;
                        case "FLOAT":
                            return commUtilsHMI.varFloat(variablesRef[name]) == 0 ? false : true;
                        case "DOUBLE":
                            return commUtilsHMI.varDouble(variablesRef[name]) == 0 ? false : true;
                    }
                }
                else
                {
                    string[] strs1 = EventCodes.Variables[name].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    int n, m;
                    switch (strs2[0])
                    {
                        case "%IX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varInp(n, m);
                        case "%QX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varOut(n, m);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wider types are cast down without a range check. LONG 4294967297 becomes 1 because the
        /// unchecked cast keeps the low 32 bits. FLOAT 3.9 and DOUBLE -2.7 are truncated toward
        /// zero to 3 and -2. BOOL program variables have no case here and read as 0.
        /// </summary>
        private int GetVariableInt(string name)
		{
            if (EventCodes.Variables.ContainsKey(name) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(name))
                {
                    string[] strs = EventCodes.Variables[name].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]);
                        case "LONG":
                            return (int)commUtilsHMI.varLong(variablesRef[name]);
                        case "FLOAT":
                            return (int)commUtilsHMI.varFloat(variablesRef[name]);
                        case "DOUBLE":
                            return (int)commUtilsHMI.varDouble(variablesRef[name]);
                        case "STRING":
                            // TryParse leaves 0 when the text is not an integer, so abc or 2.5
                            // both give 0.
                            int t = 0;
                            int.TryParse(commUtilsHMI.varString(variablesRef[name]), out t);
                            return t;
                    }
                }
                else
                {
                    string[] strs1 = EventCodes.Variables[name].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    switch (strs2[0]) //system item type
                    {
                        // Input and output bits read as 1 when set and 0 otherwise.
                        case "%IX":
                            int n = int.Parse(strs2[1]);
                            int m = int.Parse(strs2[2]);
                            bool i = commUtilsHMI.varInp(n, m);
                            if (i == true)
                                return 1;
                            else
                                return 0;
                        case "%QX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            bool k = commUtilsHMI.varOut(n, m);
                            if (k == true)
                                return 1;
                            else
                                return 0;
                        case "%IW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return (int)commUtilsHMI.varAInp(n, m);
                        case "%QW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return (int)commUtilsHMI.varAOut(n, m);
                        case "%SX":
                            n = int.Parse(strs2[1]);
                            if (varCNT.ContainsKey(strs1[0]))
                            {
                                int address = varCNT[strs1[0]];
                                return (int)(double)commUtilsHMI.varCNT(address);
                            }
                            break;
                        // %MW turns ReadDB's result into text and parses it as an int. A
                        // fractional reading such as 3.5 fails to parse and yields 0.
                        case "%MW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            int o = 0;
                            int.TryParse(commUtilsHMI.ReadDB(n, m).ToString(), out o);
                            return o;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Used by the chart refresh to compare against the last plotted point. The lookup matches
        /// GetVariableInt but without narrowing. Bits give 1.0 or 0.0, and BOOL program variables,
        /// which have no case here, read as 0.
        /// </summary>
        public double GetVariableDbl(string name)
        {
            if (EventCodes.Variables.ContainsKey(name) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(name))
                {
                    string[] strs = EventCodes.Variables[name].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]);
                        case "LONG":
                            return commUtilsHMI.varLong(variablesRef[name]);
                        case "FLOAT":
                            return commUtilsHMI.varFloat(variablesRef[name]);
                        case "DOUBLE":
                            return commUtilsHMI.varDouble(variablesRef[name]);
                        case "STRING":
                            double t = 0;
                            double.TryParse(commUtilsHMI.varString(variablesRef[name]), out t);
                            return t;
                    }
                }
                else
                {
                    string[] strs1 = EventCodes.Variables[name].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    switch (strs2[0]) //system item type
                    {
                        case "%IX":
                            int n = int.Parse(strs2[1]);
                            int m = int.Parse(strs2[2]);
                            bool i = commUtilsHMI.varInp(n, m);
                            if (i == true)
                                return 1.0;
                            else
                                return 0.0;
                        case "%QX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            bool k = commUtilsHMI.varOut(n, m);
                            if (k == true)
                                return 1.0;
                            else
                                return 0.0;
                        case "%IW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAInp(n, m);
                        case "%QW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAOut(n, m);
                        case "%SX":
                            n = int.Parse(strs2[1]);
                            if (varCNT.ContainsKey(strs1[0]))
                            {
                                int address = varCNT[strs1[0]];
                                return commUtilsHMI.varCNT(address);
                            }
                            break;
                        case "%MW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            double o = 0;
                            double.TryParse(commUtilsHMI.ReadDB(n, m).ToString(), out o);
                            return o;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Feeds bar graphs and gauges. LONG values above 2 to the 24th lose low digits, so
        /// 16777217 reads as 16777216.
        /// </summary>
        public float GetVariableFlt(string name)
        {
            if (EventCodes.Variables.ContainsKey(name) && EventCodes.IsConnected)
            {
                if (variablesRef.ContainsKey(name))
                {
                    string[] strs = EventCodes.Variables[name].Split(',');
                    switch (strs[1]) //variable type
                    {
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]);
                        case "LONG":
                            return commUtilsHMI.varLong(variablesRef[name]);
                        case "FLOAT":
                            return commUtilsHMI.varFloat(variablesRef[name]);
                        case "DOUBLE":
                            // Narrowing to float keeps the nearest float, so a DOUBLE of 0.1 comes
                            // back as about 0.100000001.
                            return (float)commUtilsHMI.varDouble(variablesRef[name]);
                        case "STRING":
                            float t = 0;
                            float.TryParse(commUtilsHMI.varString(variablesRef[name]), out t);
                            return t;
                    }
                }
                else
                {
                    string[] strs1 = EventCodes.Variables[name].Split(',');
                    string[] strs2 = strs1[0].Split('.');
                    switch (strs2[0]) //system item type
                    {
                        case "%IX":
                            int n = int.Parse(strs2[1]);
                            int m = int.Parse(strs2[2]);
                            bool i = commUtilsHMI.varInp(n, m);
                            if (i == true)
                                return 1.0f;
                            else
                                return 0.0f;
                        case "%QX":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            bool k = commUtilsHMI.varOut(n, m);
                            if (k == true)
                                return 1.0f;
                            else
                                return 0.0f;
                        case "%IW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAInp(n, m);
                        case "%QW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            return commUtilsHMI.varAOut(n, m);
                        case "%SX":
                            n = int.Parse(strs2[1]);
                            if (varCNT.ContainsKey(strs1[0]))
                            {
                                int address = varCNT[strs1[0]];
                                return (float)(double)commUtilsHMI.varCNT(address);
                            }
                            break;
                        case "%MW":
                            n = int.Parse(strs2[1]);
                            m = int.Parse(strs2[2]);
                            float o = 0;
                            // %MW parses ReadDB's text as a float, and text that does not parse
                            // gives 0.
                            float.TryParse(commUtilsHMI.ReadDB(n, m).ToString(), out o);
                            return o;
                    }
                }
            }
            return 0;
        }
		#endregion
	}
}
