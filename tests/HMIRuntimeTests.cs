using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using InterCode;
using Lorrerix.PLCEngine;
using PLCEngineHost;
using Xunit;

/// <summary>
/// The HMI runtime as HMI.exe starts it: ProjectState from the project, MainForm2 connected to
/// the PLC engine stand-in over loopback, the start-up screen opened.
/// </summary>
public class HMIRuntimeTests : IDisposable
{
    private string file = Path.GetTempFileName();
    private EngineServer server;
    private IComm before = Cache.Observer;
    private MainForm2 main;

    private static HMICtr Ctr(string type, string name, string variable)
    {
        HMICtr c = new HMICtr(name);
        c.type = type;
        c.text = name;
        c.variable = variable;
        c.fontName = "Arial";
        c.fontSize = 9;
        c.size = new Size(80, 24);
        c.location = new Point(10, 10);
        c.textAlligment = ContentAlignment.MiddleLeft;
        c.opacity = 1;
        return c;
    }

    private static List<HMICtr> Screen(string name, bool startUp, params HMICtr[] controls)
    {
        HMICtr screen = Ctr("HMIScrStruct", "screen", string.Empty);
        screen.text = name;
        screen.size = new Size(300, 200);
        screen.startUpPage = startUp;
        List<HMICtr> list = new List<HMICtr>(controls);
        list.Insert(0, screen);
        return list;
    }

    /// <summary>
    /// Saves the project with its variables and screens, serves it and starts the runtime on it.
    /// </summary>
    private void Start(Dictionary<string, List<HMICtr>> screens)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        ProgramData pd = new ProgramData();
        pd.VariablesInfo.Add("Speed", ",INT");
        pd.VariablesInfo.Add("Run", ",BOOL");
        pd.VariablesInfo.Add("Level", ",INT");
        pd.OnLineVars.Add("Speed", 0);
        pd.OnLineVars.Add("Run", 1);
        pd.OnLineVars.Add("Level", 2);
        pd.ChangeProperties(4, "127.0.0.1");
        pd.ChangeProperties(5, "127.0.0.1");
        pd.ChangeProperties(6, port.ToString());
        pd.Maximixed = false;
        pd.MainFrmWidth = 400;
        pd.MainFrmHeight = 300;
        pd.HMIScreens = screens;
        pd.SaveProgramData(file);
        server = new EngineServer();
        server.Start(file, port);

        ProjectState.Load(file);
        main = new MainForm2();
    }

    private MainScreen Open()
    {
        main.ConnectToPlc();
        main.OpenStartUpScreen();
        main.Show();
        // The work mode watcher ticks after 1.5 s; the engine stand-in is in RUN, the mode the
        // runtime refreshes and forces in.
        Pump(() => main.GetRunMode());
        return (MainScreen)main.MdiChildren[0];
    }

    private static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        Assert.True(done());
    }

    public void Dispose()
    {
        if (main != null)
        {
            main.Close();
            main.Dispose();
        }
        if (server != null)
        {
            server.Stop();
        }
        Cache.Attach(before);
        File.Delete(file);
    }

    private Dictionary<string, List<HMICtr>> Screens()
    {
        HMICtr button = Ctr("Button", "btnLevel", "Level");
        button.variableValue = "7";
        button.eventsCode.Add("Click", "hmi.WriteVariable(\"Speed\", (int)hmi.ReadVariable(\"Level\") + 1); hmi.ShowHMI(\"Second\");");
        HMICtr track = Ctr("TrackBar", "trkLevel", "Level");
        track.maximun = 100;
        Dictionary<string, List<HMICtr>> screens = new Dictionary<string, List<HMICtr>>();
        HMICtr bar = Ctr("ProgressBar", "barLevel", "Level");
        bar.maximun = 100;
        screens.Add("Main", Screen("Main", true, bar, Ctr("Label", "lblSpeed", "Speed"), button, Ctr("CheckBox", "chkRun", "Run"), track));
        screens.Add("Second", Screen("Second", false));
        return screens;
    }

    [Fact]
    public void StartUpScreenShowsPlcValues()
    {
        Start(Screens());
        MainScreen screen = Open();
        Assert.Equal("Main", screen.Text);
        Assert.IsType<TrackBar>(screen.Controls["trkLevel"]);

        // A Level outside the bar's range skips the bar alone; the controls after it refresh.
        server.Comm.ForceIntVar(2, 150);
        server.Comm.ForceIntVar(0, 42);
        server.Comm.ForceBoolVar(1, true, true);
        Pump(() => screen.Controls["lblSpeed"].Text == "42" && ((CheckBox)screen.Controls["chkRun"]).Checked);

        // Only RUN is the run mode: an idle engine (no ladder program running) is not.
        server.Comm.SetWorkMode(WorkMode.IDLE);
        Pump(() => !main.GetRunMode());
        // Connecting again keeps watching the engine.
        main.ConnectToPlc();
        server.Comm.SetWorkMode(WorkMode.RUN);
        Pump(() => main.GetRunMode());
    }

    [Fact]
    public void OperatorInputReachesThePlcAndScriptOpensScreen()
    {
        Start(Screens());
        MainScreen screen = Open();

        ((Button)screen.Controls["btnLevel"]).PerformClick();
        Assert.Equal(7, server.Comm.varint(2));
        // The button's Click script runs after the force: it writes Level + 1 to Speed and asks
        // for the other screen, which MainForm2 opens.
        Assert.Equal(8, server.Comm.varint(0));
        Pump(() => Array.Exists(main.MdiChildren, f => f.Text == "Second"));

        ((CheckBox)screen.Controls["chkRun"]).Checked = true;
        Assert.True(server.Comm.varbool(1));
    }

    [Fact]
    public void ScreenTimersCountInTheEngineAndEndWithTheirScreen()
    {
        HMICtr timer = Ctr("Timer", "tmrBeat", string.Empty);
        timer.interval = 50;
        timer.enabled = true;
        timer.eventsCode.Add("OnTimer", "hmi.WriteVariable(\"Speed\", (int)hmi.ReadVariable(\"Speed\") + 1);");
        Dictionary<string, List<HMICtr>> screens = new Dictionary<string, List<HMICtr>>();
        screens.Add("Main", Screen("Main", true, timer));
        Start(screens);
        // Validation builds and discards the screen with no PLC connection; its timer must not tick.
        Assert.True(main.ValidateScreens());
        MainScreen screen = Open();
        Pump(() => server.Comm.varint(0) >= 3);

        screen.Close();
        Application.DoEvents();
        int count = server.Comm.varint(0);
        DateTime end = DateTime.Now.AddMilliseconds(500);
        while (DateTime.Now < end)
            Application.DoEvents();
        Assert.Equal(count, server.Comm.varint(0));
    }

    [Fact]
    public void ValidateScreensNamesTheScreenWhoseScriptFails()
    {
        HMICtr label = Ctr("Label", "lblBad", string.Empty);
        label.eventsCode.Add("Click", "this is not C#");
        Dictionary<string, List<HMICtr>> screens = Screens();
        screens.Add("Broken", Screen("Broken", false, label));
        Start(screens);

        // The failing screen reports its compile errors in a message box; close it.
        Timer closer = new Timer();
        closer.Interval = 200;
        closer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
                if (!(f is MainScreen) && !(f is MainForm2)) { f.Close(); break; }
        };
        closer.Start();
        try
        {
            Assert.False(main.ValidateScreens());
            Assert.Equal("Broken", main.failedScreen);
        }
        finally
        {
            closer.Dispose();
        }
    }
}
