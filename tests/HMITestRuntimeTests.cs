extern alias HMITestAsm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HMITestAsm::HMI_System;
using InterCode;
using Lorrerix.PLCEngine;
using PLCEngineHost;
using Xunit;

/// <summary>
/// The second runtime (HMI_Test.exe): HMI_Container_Test on a project file, connected over
/// Remoting on a loopback port to the PLC engine stand-in.
/// </summary>
public class HMITestRuntimeTests : IDisposable
{
    /// <summary>
    /// Captured at construction so Dispose can reattach whatever observer was set before the test.
    /// </summary>
    private readonly IComm before = Cache.Observer;
    private readonly EngineServer engine = new EngineServer();
    private readonly string projectFile = Path.GetTempFileName();
    private HMI_Container_Test container;

    public HMITestRuntimeTests()
    {
        int port = ModbusDriverTests.FreePort();
        ProgramData project = new ProgramData();
        // Device 0 (a driver not enabled) gives the engine an IO image for the lamp's output.
        project.Drivers.Add("none");
        project.DriversEn.Add(false);
        project.VariablesInfo.Add("speed", ",INT");
        project.VariablesInfo.Add("run", ",BOOL");
        // lamp maps to output 2 of device 0; the constructor ends by sizing device 0 and forcing
        // that output on, which the start-up test reads back as True.
        project.VariablesInfo.Add("lamp", "out.0.2,BOOL");
        project.VariablesInfo.Add("count", "cnt.2,INT");
        project.varCNT.Add("cnt.2", 1);
        // Only speed and run get online indexes, 0 and 1, which the tests read on the engine as
        // varint(0) and varbool(1).
        project.OnLineVars.Add("speed", 0);
        project.OnLineVars.Add("run", 1);

        List<HMICtr> main = new List<HMICtr>();
        HMICtr screen = Ctr("HMIScrStruct", "Main");
        screen.startUpPage = true;
        main.Add(screen);
        // Bound bars ahead of the label: a value out of their range must not stop its refresh.
        foreach (string type in new[] { "ProgressBar", "HScrollBar", "VScrollBar" })
        {
            HMICtr bar = Ctr(type, type);
            bar.variable = "speed";
            bar.maximun = 100;
            main.Add(bar);
        }
        HMICtr label = Ctr("Label", "lblSpeed");
        label.variable = "speed";
        main.Add(label);
        HMICtr lamp = Ctr("Label", "lblLamp");
        lamp.variable = "lamp";
        main.Add(lamp);
        HMICtr count = Ctr("Label", "lblCount");
        count.variable = "count";
        main.Add(count);
        HMICtr button = Ctr("Button", "btnSet");
        button.variable = "speed";
        button.variableValue = "42";
        // Worked: run starts false, so one click writes !false, true, to run, and ShowHMI adds a
        // second MDI child named Other.
        button.eventsCode.Add("Click", "hmi.WriteVariable(\"run\", !(bool)hmi.ReadVariable(\"run\")); hmi.ShowHMI(\"Other\");");
        main.Add(button);
        HMICtr check = Ctr("CheckBox", "chkRun");
        check.variable = "run";
        main.Add(check);
        project.HMIScreens.Add("Main", main);
        project.HMIScreens.Add("Other", new List<HMICtr> { Ctr("HMIScrStruct", "Other") });
        project.SaveProgramData(projectFile);
        engine.Start(projectFile, port);
        engine.Comm.SizeDevice(0, 0, 3, 0, 0);
        engine.Comm.ForceOut(0, 2, 0, true, true);
    }

    /// <summary>
    /// Every control, the screen included, gets a font, a size, full opacity, an alignment and an
    /// interval of 50.
    /// </summary>
    private static HMICtr Ctr(string type, string name)
    {
        HMICtr c = new HMICtr(name);
        c.type = type;
        c.text = name;
        c.fontName = "Arial";
        c.fontSize = 8;
        c.size = new Size(100, 30);
        c.opacity = 1;
        c.interval = 50;
        c.textAlligment = ContentAlignment.MiddleLeft;
        return c;
    }

    /// <summary>
    /// One DoEvents lets the container finish showing; the runtime must then report a connection
    /// through the static IsConnected flag and hold exactly one MDI child, the start-up screen.
    /// </summary>
    private HMI_Test Start()
    {
        container = new HMI_Container_Test(projectFile);
        container.Show();
        Application.DoEvents();
        Assert.True(HMITestAsm::EventCodes.IsConnected);
        Assert.Single(container.MdiChildren);
        return (HMI_Test)container.MdiChildren[0];
    }

    /// <summary>
    /// Returns silently when the 5 s run out; each caller asserts the value afterwards, so a
    /// timeout shows as that assertion failing.
    /// </summary>
    private static void PumpUntil(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
    }

    [Fact]
    public void StartUpScreenShowsTheValuesOfItsVariables()
    {
        // Forced before Start so the first refresh already sees 17.
        engine.Comm.ForceIntVar(0, 17);
        HMI_Test screen = Start();
        Assert.Equal("Main", screen.Name);
        PumpUntil(() => screen.Controls["lblSpeed"].Text == "17");
        Assert.Equal("17", screen.Controls["lblSpeed"].Text);
        Assert.Equal("True", screen.Controls["lblLamp"].Text);
        Assert.Equal("0", screen.Controls["lblCount"].Text);
    }

    [Fact]
    public void OperatorInputForcesTheVariable()
    {
        HMI_Test screen = Start();
        ((CheckBox)screen.Controls["chkRun"]).Checked = true;
        // No pumping is needed: setting Checked forces the engine variable before the assertion
        // runs.
        Assert.True(engine.Comm.varbool(1));
        ((Button)screen.Controls["btnSet"]).PerformClick();
        Assert.Equal(42, engine.Comm.varint(0));
    }

    [Fact]
    public void ScriptEventOpensTheScreenItNames()
    {
        HMI_Test screen = Start();
        ((Button)screen.Controls["btnSet"]).PerformClick();
        Assert.True(engine.Comm.varbool(1));
        Assert.Equal(2, container.MdiChildren.Length);
        Assert.Equal("Other", container.MdiChildren[1].Name);
    }

    [Fact]
    public void ValueOutOfABarsRangeLeavesTheLaterControlsRefreshed()
    {
        // 150 is above the bars' maximum of 100; the bars come before the label in the screen
        // list, so the label showing 150 proves the refresh went past them.
        engine.Comm.ForceIntVar(0, 150);
        HMI_Test screen = Start();
        PumpUntil(() => screen.Controls["lblSpeed"].Text == "150");
        Assert.Equal("150", screen.Controls["lblSpeed"].Text);
    }

    [Fact]
    public void ScrollBarWritesThePositionItMovesTo()
    {
        HMI_Test screen = Start();
        foreach (string name in new[] { "HScrollBar", "VScrollBar" })
        {
            // A click on the bar's far arrow; the controller is read as the bar steps.
            ScrollBar bar = (ScrollBar)screen.Controls[name];
            // At 100 by 100 the point (95, 95) falls on the far arrow of both orientations; the
            // Scroll handler reads the engine during the SmallIncrement event, so 1 means one step
            // from 0 was already written.
            bar.Size = new Size(100, 100);
            int written = -1;
            bar.Scroll += (s, e) => { if (e.Type == ScrollEventType.SmallIncrement) written = engine.Comm.varint(0); };
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 95, 95, 0);
            // The protected mouse handlers are invoked by reflection to simulate the click without
            // a real mouse.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { click });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { click });
            Assert.Equal(1, written);
        }
    }

    [Fact]
    public void CompileErrorsNameTheLineOfTheScript()
    {
        // ScriptEng is fetched by name and built with two null arguments; the second statement is
        // broken and follows \r\n, so the first errorList entry must be the line number 2.
        Type engineType = typeof(HMI_Test).Assembly.GetType("HMI_System.ScriptEng");
        object scr = Activator.CreateInstance(engineType, new object[] { null, null });
        List<string> ext = new List<string> { "HMIDDisplay" };
        engineType.GetMethod("Code").Invoke(scr, new object[] { "int a = 1;\r\nint b = ;", ext });
        Assert.False((bool)engineType.GetMethod("Compile").Invoke(scr, new object[] { null, true, ext }));
        Assert.Equal("2", ((List<string>)engineType.GetField("errorList").GetValue(scr))[0]);
    }

    [Fact]
    public void GridTakesRowsBeforeItHasColumns()
    {
        // Setting Rows to 0 and then 3 on a grid with no columns must not throw, and a screen
        // holding a three-row grid must build with null arguments.
        DataCtr data = new DataCtr();
        data.Control = new DataGridView();
        data.Rows = 0;
        data.Rows = 3;
        HMICtr grid = Ctr("DataGridView", "grid");
        grid.rows = 3;
        HMI_Test screen = new HMI_Test();
        Assert.True(screen.InitMHIPage(new List<HMICtr> { Ctr("HMIScrStruct", "Grid"), grid }, null, null));
        screen.Dispose();
    }

    /// <summary>
    /// Static EventCodes fields outlive the test instance, so they are reset here along with the
    /// Cache observer.
    /// </summary>
    public void Dispose()
    {
        if (container != null)
        {
            container.Close();
            container.Dispose();
        }
        engine.Stop();
        Cache.Attach(before);
        HMITestAsm::EventCodes.ProjectFile = null;
        HMITestAsm::EventCodes.IsConnected = false;
        File.Delete(projectFile);
    }
}
