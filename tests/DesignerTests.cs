/*
 * Tests the HMI designer from placing a control through saving, rebuilding and reopening a screen.
 * Every control placed on the HMI canvas or through the designer host gets a wrapper in its Tag,
 * and settings made on that wrapper reach the control. The saving tests write the project through
 * MainForm, read the file back with Load, and either rebuild it with MainScreen.BuildScreen or
 * reopen it in a fresh MainForm. Field, Invoke and Place reach private members of the designer by
 * reflection, so renaming those members breaks the tests at run time rather than at compile time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using InterCode;
using Lorrerix.Libraries.Forms.Docking;
using PelvaLin.HMI;
using PelvaLin.HMI.Controls;
using Xunit;

/// <summary>
/// A plug-in control as the designer meets it: a control implementing IHMIControl.
/// </summary>
public class TestPlugInControl : UserControl, Lorrerix.IHMIControl.IHMIControl
{
    /// <summary>
    /// Set by the designer; test one expects it to equal the control's Name once the control is on
    /// the canvas.
    /// </summary>
    public string NameId { get; set; }
    public Icon ControlIcon { get { return null; } }
    /// <summary>
    /// Returns only BackColor, so index 0 of the saved property list is the colour that
    /// PlugInControlIsSavedAsScriptVariable checks.
    /// </summary>
    public ArrayList GetControlProperties() { return new ArrayList { BackColor }; }
    /// <summary>
    /// Reads index 0 back, matching the single entry that GetControlProperties returns.
    /// </summary>
    public void SetControlProperties(ArrayList lista) { BackColor = (Color)lista[0]; }
}

public class DesignerTests
{
    [Fact]
    public void EveryControlPlacedOnTheCanvasGetsItsWrapperAndIsAnnounced()
    {
        // Maps each control type to the wrapper type expected in its Tag after it is added; the
        // last entry covers any control implementing IHMIControl.
        Dictionary<Type, Type> kinds = new Dictionary<Type, Type> {
            { typeof(Button), typeof(ButtonCtr) }, { typeof(CheckBox), typeof(CheckBoxCtr) },
            { typeof(ComboBox), typeof(ComboBoxCtr) }, { typeof(DataGridView), typeof(DataCtr) },
            { typeof(HScrollBar), typeof(HscrollCtr) }, { typeof(Label), typeof(LabelCtr) },
            { typeof(ListBox), typeof(ListBoxCtr) }, { typeof(PictureBox), typeof(PictureBoxCtr) },
            { typeof(ProgressBar), typeof(ProgressBarCtr) }, { typeof(RadioButton), typeof(RadioButtonCtr) },
            { typeof(RichTextBox), typeof(RichTextBoxCtr) }, { typeof(TextBox), typeof(TextBoxCtr) },
            { typeof(TrackBar), typeof(TrackBarCtr) }, { typeof(VScrollBar), typeof(VscrollCtr) },
            { typeof(System.Windows.Forms.DataVisualization.Charting.Chart), typeof(GraphCtr) },
            { typeof(GraphLed.GraphLed), typeof(LedCtr) }, { typeof(ToggleButton.ToggleButton), typeof(ToggleButtonCtr) },
            { typeof(GraphComponents.BarGraph), typeof(BarGraphCtr) }, { typeof(DigDisplay.DigitalDisplay), typeof(DDisplayCtr) },
            { typeof(AGaugeApp.AGauge), typeof(GaugeCtr) }, { typeof(Shapes.ShapeControl), typeof(ShapeCtr) },
            { typeof(TestPlugInControl), typeof(ExterCtr) } };
        using (HMI hmi = new HMI())
        using (PropertyGrid grid = new PropertyGrid())
        {
            hmi.LoadProp(grid);
            List<CommonCtr> announced = new List<CommonCtr>();
            // Collects every wrapper that the canvas announces, so each Add can be checked against
            // the newest entry.
            hmi.AddControlEvent += delegate(CommonCtr ctr) { announced.Add(ctr); };
            foreach (KeyValuePair<Type, Type> kind in kinds)
            {
                Control c = (Control)Activator.CreateInstance(kind.Key);
                c.Name = kind.Key.Name.ToLower() + "1";
                hmi.Controls.Add(c);
                Assert.IsType(kind.Value, c.Tag);
                // The announced wrapper is the same object as the Tag, and it is last in the list,
                // so the announcement happens inside Controls.Add.
                Assert.Same(c.Tag, announced[announced.Count - 1]);
            }
            // One announcement per control and no extras.
            Assert.Equal(kinds.Count, announced.Count);

            Control label = hmi.Controls["label1"];
            // Moving a control selects its wrapper in the grid, and the wrapper's Location follows
            // the control's.
            label.Location = new Point(33, 44);
            Assert.Same(label.Tag, grid.SelectedObject);
            Assert.Equal(new Point(33, 44), ((CommonCtr)label.Tag).Location);
            // The control added last, which the test expects to be the plug-in; for it the grid
            // shows the control itself, not a wrapper.
            Control plugIn = hmi.Controls[hmi.Controls.Count - 1];
            plugIn.Size = new Size(70, 20);
            Assert.Same(plugIn, grid.SelectedObject);
            Assert.Equal(plugIn.Name, ((Lorrerix.IHMIControl.IHMIControl)plugIn).NameId);
        }
    }

    [Fact]
    public void WrapperPropertiesReachTheControlAndChosenEventsGetCode()
    {
        using (HMI hmi = new HMI())
        {
            List<string> changes = new List<string>();
            // Records each event name that the wrapper reports through SetEvents.
            hmi.ChangeControlEvent += delegate(string ev) { changes.Add(ev); };
            CheckBox check = new CheckBox();
            hmi.Controls.Add(check);
            CheckBoxCtr ctr = (CheckBoxCtr)check.Tag;
            ctr.Text = "Pump";
            ctr.Checked = true;
            Assert.Equal("Pump", check.Text);
            Assert.True(check.Checked);

            ctr.SetEvents(CheckBoxCtr.EvenType.CheckedChanged);
            ctr.CodeEvents("CheckedChanged", "Console.Write(button1.Text + checkBox1.Text + progressBar1.Value + barGraph1.Name);");
            // Choosing the same event a second time still reports it, giving two equal entries,
            // and the stored code is kept.
            ctr.SetEvents(CheckBoxCtr.EvenType.CheckedChanged);
            Assert.Equal(new List<string> { "CheckedChanged", "CheckedChanged" }, changes);
            Assert.Equal("Console.Write(button1.Text + checkBox1.Text + progressBar1.Value + barGraph1.Name);", ctr.eventsCode["CheckedChanged"]);

            // A grid given no rows is left empty.
            DataGridView grid = new DataGridView();
            hmi.Controls.Add(grid);
            ((DataCtr)grid.Tag).Rows = 0;
            Assert.Equal(0, grid.Rows.Count);
        }
    }

    /// <summary>
    /// Reads a saved project file back with BinaryFormatter, as the saving tests need to inspect
    /// the written screens.
    /// </summary>
    static ProgramData Load(string file)
    {
        using (FileStream s = File.OpenRead(file))
            return (ProgramData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(s);
    }

    static T Field<T>(object o, string name)
    {
        // Looks the field up only on the object's own runtime type; if the name is absent,
        // GetField returns null and GetValue throws.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static void Invoke(EventsEditorWindow designer, string handler)
    {
        // Calls a private event handler the way a menu click would, passing a null sender and
        // empty arguments.
        typeof(EventsEditorWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(designer, new object[] { null, EventArgs.Empty });
    }

    /// <summary>
    /// Creates the control through the designer host so that it is sited and wrapped, adds it to
    /// the root surface, and makes it the only selection; the handlers called through Invoke act on
    /// that selection.
    /// </summary>
    static Control Place(EventsEditorWindow designer, Type type)
    {
        IServiceProvider services = Field<IServiceProvider>(designer, "designServices");
        IDesignerHost host = (IDesignerHost)services.GetService(typeof(IDesignerHost));
        Control control = (Control)host.CreateComponent(type);
        ((Control)host.RootComponent).Controls.Add(control);
        ((ISelectionService)services.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { control });
        return control;
    }

    [Fact]
    public void DesignedScreenIsSavedBuiltByTheRuntimeAndReopened()
    {
        // Takes a fresh temp path and deletes the file, so MainForm starts a new project there.
        string file = Path.GetTempFileName();
        File.Delete(file);
        try
        {
            ProjectState.Load(file);
            using (MainForm shell = new MainForm(file))
            {
                shell.Show();
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                // Entry 0 of the designer's wrapper list is the screen itself.
                FormCtr screenCtr = (FormCtr)Field<List<CommonCtr>>(designer, "controlList")[0];
                screenCtr.Text = "Main";
                screenCtr.StartUpPage = true;
                screenCtr.Events = FormCtr.FormEventKind.DblClick;
                screenCtr.CodeEvents("DblClick", "Console.Write(2);");
                Control button = Place(designer, typeof(Button));
                ButtonCtr buttonCtr = (ButtonCtr)button.Tag;
                buttonCtr.Text = "Start";
                buttonCtr.Variable = "Motor";
                buttonCtr.VariableValue = "1";
                buttonCtr.Events = ButtonCtr.EventsType.Click;
                buttonCtr.CodeEvents("Click", "Console.Write(button1.Text + checkBox1.Text + progressBar1.Value + barGraph1.Name);");
                button.Location = new Point(40, 50);
                ((CheckBoxCtr)Place(designer, typeof(CheckBox)).Tag).Checked = true;
                Invoke(designer, "SendControlToBack");
                // Both selected text boxes leave the surface and the saved screen.
                Control text = Place(designer, typeof(TextBox));
                ((ISelectionService)Field<IServiceProvider>(designer, "designServices").GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { text, Place(designer, typeof(TextBox)) });
                Invoke(designer, "DeleteSelectedControl");
                ProgressBarCtr progressCtr = (ProgressBarCtr)Place(designer, typeof(ProgressBar)).Tag;
                // The maximum is set before the value so that 20 falls inside the range.
                progressCtr.Maximun = 50;
                progressCtr.Value = 20;
                ((BarGraphCtr)Place(designer, typeof(GraphComponents.BarGraph)).Tag).BarValue = 12.5f;
                Assert.True(designer.HasUnsavedChanges);
                designer.Save();
                Assert.False(designer.HasUnsavedChanges);
                shell.Close();
            }

            List<HMICtr> saved = Load(file).HMIScreens["HMI"];
            // The screen's own record comes first, then the controls in the order placed; the two
            // deleted text boxes are gone.
            Assert.Equal(new string[] { "HMIScrStruct", "Button", "CheckBox", "ProgressBar", "BarGraph" }, saved.ConvertAll(h => h.type).ToArray());
            Assert.Equal("screen", saved[0].name);
            Assert.Equal(2, saved[2].order);
            Assert.True(saved[0].startUpPage);
            Assert.Equal("Console.Write(2);", saved[0].eventsCode["doubleClick"]);
            using (MainScreen screen = new MainScreen())
            {
                // Builds the runtime screen from the saved records with both other arguments null.
                Assert.True(screen.BuildScreen(saved, null, null));
                Assert.Equal("Main", screen.Text);
                Button button = (Button)screen.Controls["button1"];
                Assert.Equal("Start", button.Text);
                Assert.Equal(new Point(40, 50), button.Location);
                // The runtime control keeps its saved record as its Tag.
                Assert.Same(saved[1], button.Tag);
                Assert.True(((CheckBox)screen.Controls["checkBox1"]).Checked);
                Assert.Equal(20, ((ProgressBar)screen.Controls["progressBar1"]).Value);
                Assert.Equal(12.5f, ((GraphComponents.BarGraph)screen.Controls["barGraph1"]).BarValue);
                screen.Close();
            }

            using (MainForm shell = new MainForm(file))
            {
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                List<CommonCtr> controls = Field<List<CommonCtr>>(designer, "controlList");
                // Reopening rebuilds one wrapper per saved record: the screen and four controls.
                Assert.Equal(5, controls.Count);
                Assert.True(((FormCtr)controls[0]).StartUpPage);
                Assert.Equal("Console.Write(2);", controls[0].eventsCode["DblClick"]);
                ButtonCtr buttonCtr = (ButtonCtr)controls[1];
                Assert.Equal("Start", buttonCtr.Control.Text);
                Assert.Equal(new Point(40, 50), buttonCtr.Location);
                Assert.Equal("Motor", buttonCtr.Variable);
                Assert.Equal("Console.Write(button1.Text + checkBox1.Text + progressBar1.Value + barGraph1.Name);", buttonCtr.eventsCode["Click"]);
                Assert.True(((CheckBox)controls[2].Control).Checked);
                Assert.Equal(20, ((ProgressBarCtr)controls[3]).Value);
                Assert.Equal(12.5f, ((BarGraphCtr)controls[4]).BarValue);
                // A freshly loaded project counts as saved.
                Assert.False(designer.HasUnsavedChanges);
                shell.Close();
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void RangesAndDeletionsReachTheSavedScreen()
    {
        string file = Path.GetTempFileName();
        File.Delete(file);
        try
        {
            using (MainForm shell = new MainForm(file))
            {
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                // A range set past the position moves it, and the position saved is the bar's.
                VscrollCtr vertical = (VscrollCtr)Place(designer, typeof(VScrollBar)).Tag;
                // The value 50 is set before the maximum drops to 20, so the bar must move its
                // value.
                vertical.Value = 50;
                vertical.Maximun = 20;
                HscrollCtr horizontal = (HscrollCtr)Place(designer, typeof(HScrollBar)).Tag;
                horizontal.Value = 10;
                horizontal.Minimun = 30;
                ((CommonCtr)Place(designer, typeof(ToggleButton.ToggleButton)).Tag).Text = "Pump";
                ((CommonCtr)Place(designer, typeof(ToggleButton.ToggleButton)).Tag).Text = "Pump";
                designer.Save();
                shell.Close();
            }
            // Reopened, two toggle buttons of one caption are told apart: the second is deleted.
            using (MainForm shell = new MainForm(file))
            {
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                ISelectionService selection = (ISelectionService)Field<IServiceProvider>(designer, "designServices").GetService(typeof(ISelectionService));
                // Entry 4 is the second toggle button: after the screen at 0, the two scroll bars
                // at 1 and 2, and the first toggle at 3.
                selection.SetSelectedComponents(new object[] { Field<List<CommonCtr>>(designer, "controlList")[4].Control });
                Invoke(designer, "DeleteSelectedControl");
                designer.Save();
                shell.Close();
            }
            List<HMICtr> saved = Load(file).HMIScreens["HMI"];
            // Only the first toggle button remains, so the deletion removed the right one of the
            // two with equal text.
            Assert.Equal(new string[] { "screen", "vScrollBar1", "hScrollBar1", "toggleButton1" }, saved.ConvertAll(h => h.name).ToArray());
            using (MainScreen screen = new MainScreen())
            {
                Assert.True(screen.BuildScreen(saved, null, null));
                Assert.Equal(30, ((HScrollBar)screen.Controls["hScrollBar1"]).Value);
                screen.Close();
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void CompileErrorsNameTheLineOfTheEventCode()
    {
        string file = Path.GetTempFileName();
        File.Delete(file);
        using (MainForm shell = new MainForm(file))
        {
            EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
            ((CommonCtr)Place(designer, typeof(Button)).Tag).CodeEvents("Click", "int a = 1;\nint b = ;");
            typeof(EventsEditorWindow).GetMethod("OpenEventEditor", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(designer, new object[] { "Click" });
            // The editor opened for the event is the newest content in the dock container.
            EventEditorWindow editor = (EventEditorWindow)designer.DockContainer.Contents[designer.DockContainer.Contents.Count - 1];
            typeof(EventEditorWindow).GetMethod("CompileClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { null, EventArgs.Empty });
            object engine = Field<object>(designer, "scriptEngine");
            // The error list holds the entry "2", the line within the event code itself.
            Assert.Contains("2", (List<string>)engine.GetType().GetField("errorList").GetValue(engine));
            shell.Close();
        }
    }

    [Fact]
    public void TimerCodeWrittenInTheDesignerRunsOnTheBuiltScreen()
    {
        string file = Path.GetTempFileName();
        File.Delete(file);
        try
        {
            using (MainForm shell = new MainForm(file))
            {
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                Place(designer, typeof(Label));
                IDesignerHost host = (IDesignerHost)Field<IServiceProvider>(designer, "designServices").GetService(typeof(IDesignerHost));
                // A timer created through the host also gets a wrapper in its Tag, though it is
                // not added to the surface.
                TimerCtr timerCtr = (TimerCtr)((Timer)host.CreateComponent(typeof(Timer))).Tag;
                timerCtr.Interval = 20;
                timerCtr.Enabled = true;
                // The tick code disables its own timer before setting the label, so it runs once.
                timerCtr.CodeEvents("Tick", "timer1.Enabled = false; label1.Text = \"Ticked\";");
                designer.Save();
                shell.Close();
            }
            using (MainScreen screen = new MainScreen())
            {
                Assert.True(screen.BuildScreen(Load(file).HMIScreens["HMI"], null, null));
                // Hidden, the screen's own refresh timer asks no PLC for values.
                screen.Hide();
                // Timer ticks need the message loop, so the test pumps it with DoEvents for up to
                // five seconds.
                DateTime end = DateTime.Now.AddSeconds(5);
                while (screen.Controls["label1"].Text != "Ticked" && DateTime.Now < end)
                    Application.DoEvents();
                Assert.Equal("Ticked", screen.Controls["label1"].Text);
                screen.Close();
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void PlugInControlIsSavedAsScriptVariable()
    {
        string file = Path.GetTempFileName();
        File.Delete(file);
        try
        {
            using (MainForm shell = new MainForm(file))
            {
                EventsEditorWindow designer = Field<EventsEditorWindow>(shell, "designer");
                Control plugIn = Place(designer, typeof(TestPlugInControl));
                plugIn.BackColor = Color.Red;
                designer.Save();
                shell.Close();
            }
            // Record 1 is the plug-in, after the screen record at 0.
            HMICtr saved = Load(file).HMIScreens["HMI"][1];
            Assert.Equal("ScriptVariable", saved.type);
            Assert.Equal("ScriptVariable", saved.fontName);
            Assert.Equal("Tests", saved.variable);
            // The saved property list is the one that GetControlProperties returned, holding the
            // colour set before the save.
            Assert.Equal(Color.Red, saved.listaProp[0]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
