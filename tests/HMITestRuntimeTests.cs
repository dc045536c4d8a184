extern alias HMITestAsm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using HMITestAsm::HMI_System;
using InterCode;
using Lorrerix.PLCEngine;
using Xunit;

/// <summary>
/// The second runtime (HMI_Test.exe): HMI_Container_Test on a project file, connected over
/// Remoting on a loopback port to a CommUtils whose Cache holds a small in-memory PLC.
/// </summary>
public class HMITestRuntimeTests : IDisposable
{
    private class MemoryComm : IComm
    {
        public Dictionary<int, object> Vars = new Dictionary<int, object>();
        public void Connect() { }
        public void Disconnect() { }
        public WorkMode ReadWorkMode() { return WorkMode.IDLE; }
        public void SetWorkMode(WorkMode workMode) { }
        public string ProgramName() { return "test"; }
        public object ReadDB(int num, int elem) { return 0; }
        public void WriteDB(int num, int elem, object value) { }
        public bool varbool(int n) { return Vars.ContainsKey(n) && (bool)Vars[n]; }
        public int varint(int n) { return Vars.ContainsKey(n) ? (int)Vars[n] : 0; }
        public long varlong(int n) { return 0; }
        public float varfloat(int n) { return 0; }
        public double vardouble(int n) { return 0; }
        public string varstring(int n) { return string.Empty; }
        public long varcnt(int n) { return 0; }
        public bool vartmr(int n) { return false; }
        public long mSecsEllapsed() { return 0; }
        public bool varInp(int dev, int n) { return false; }
        public bool varOut(int dev, int n) { return dev == 0 && n == 2; }
        public float varAInp(int dev, int n) { return 0; }
        public float varAOut(int dev, int n) { return 0; }
        public bool varTrue() { return true; }
        public bool varFalse() { return false; }
        public ProgramData SendProgram() { return null; }
        public void ReceiveProgram(ProgramData pd) { }
        public bool Key(int key) { return false; }
        public bool Key(char key) { return false; }
        public void ForceOut(int n1, int n2, int n3, bool v, bool force) { }
        public void ForceAOut(int n1, int n2, int n3, float v) { }
        public void ForceBoolVar(int n, bool v, bool force) { Vars[n] = v; }
        public void ForceIntVar(int n, int v) { Vars[n] = v; }
        public void ForceLongVar(int n, long v) { }
        public void ForceFloatVar(int n, float v) { }
        public void ForceDoubleVar(int n, double v) { }
        public void ForceStringVar(int n, string v) { }
        public void Reset() { }
        public bool GrafcetStepStatus(string name) { return false; }
    }

    private readonly MemoryComm plc = new MemoryComm();
    private readonly IComm before = Cache.Observer;
    private readonly TcpChannel server;
    private readonly CommUtils served = new CommUtils();
    private readonly string projectFile = Path.GetTempFileName();
    private HMI_Container_Test container;

    public HMITestRuntimeTests()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Hashtable props = new Hashtable();
        props["name"] = "plc" + port;
        props["port"] = port;
        props["bindTo"] = "127.0.0.1";
        server = new TcpChannel(props, null, null);
        ChannelServices.RegisterChannel(server, false);
        RemotingServices.Marshal(served, "PLCSysMonitor");
        Cache.Attach(plc);

        ProgramData project = new ProgramData();
        project.ChangeProperties(5, "127.0.0.1");
        project.ChangeProperties(6, port.ToString());
        project.VariablesInfo.Add("speed", ",INT");
        project.VariablesInfo.Add("run", ",BOOL");
        project.VariablesInfo.Add("lamp", "out.0.2,BOOL");
        project.OnLineVars.Add("speed", 0);
        project.OnLineVars.Add("run", 1);

        List<HMICtr> main = new List<HMICtr>();
        HMICtr screen = Ctr("HMIScrStruct", "Main");
        screen.startUpPage = true;
        main.Add(screen);
        HMICtr label = Ctr("Label", "lblSpeed");
        label.variable = "speed";
        main.Add(label);
        HMICtr lamp = Ctr("Label", "lblLamp");
        lamp.variable = "lamp";
        main.Add(lamp);
        HMICtr button = Ctr("Button", "btnSet");
        button.variable = "speed";
        button.variableValue = "42";
        button.eventsCode.Add("Click", "hmi.WriteVariable(\"run\", !(bool)hmi.ReadVariable(\"run\")); hmi.ShowHMI(\"Other\");");
        main.Add(button);
        HMICtr check = Ctr("CheckBox", "chkRun");
        check.variable = "run";
        main.Add(check);
        project.HMIScreens.Add("Main", main);
        project.HMIScreens.Add("Other", new List<HMICtr> { Ctr("HMIScrStruct", "Other") });
        project.SaveProgramData(projectFile);
    }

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

    private HMI_Test Start()
    {
        container = new HMI_Container_Test(projectFile);
        container.Show();
        Application.DoEvents();
        Assert.True(HMITestAsm::EventCodes.IsBusy);
        Assert.Single(container.MdiChildren);
        return (HMI_Test)container.MdiChildren[0];
    }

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
        plc.Vars[0] = 17;
        HMI_Test screen = Start();
        Assert.Equal("Main", screen.Name);
        PumpUntil(() => screen.Controls["lblSpeed"].Text == "17");
        Assert.Equal("17", screen.Controls["lblSpeed"].Text);
        Assert.Equal("True", screen.Controls["lblLamp"].Text);
    }

    [Fact]
    public void OperatorInputForcesTheVariable()
    {
        HMI_Test screen = Start();
        ((CheckBox)screen.Controls["chkRun"]).Checked = true;
        Assert.Equal(true, plc.Vars[1]);
        ((Button)screen.Controls["btnSet"]).PerformClick();
        Assert.Equal(42, plc.Vars[0]);
    }

    [Fact]
    public void ScriptEventOpensTheScreenItNames()
    {
        HMI_Test screen = Start();
        ((Button)screen.Controls["btnSet"]).PerformClick();
        Assert.Equal(true, plc.Vars[1]);
        Assert.Equal(2, container.MdiChildren.Length);
        Assert.Equal("Other", container.MdiChildren[1].Name);
    }

    public void Dispose()
    {
        if (container != null)
        {
            container.Close();
            container.Dispose();
        }
        RemotingServices.Disconnect(served);
        ChannelServices.UnregisterChannel(server);
        Cache.Attach(before);
        HMITestAsm::EventCodes.CurrentKey = null;
        HMITestAsm::EventCodes.IsBusy = false;
        File.Delete(projectFile);
    }
}
