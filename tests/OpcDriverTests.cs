/*
 * Tests the OPC driver, from its own assembly under an extern alias, against an OPC server hosted
 * in-process over a .NET Remoting TCP channel on a free port. It checks a DriverHost scan in both
 * directions, the settings round trip through the configuration form, and that a driver with no
 * server behind its URL is not ready.
 */
extern alias OPCDriverAsm;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Windows.Forms;
using InterCode;
using OpcCom;
using OpcServer;
using PLCEngineHost;
using Xunit;
using OPCDriver = OPCDriverAsm::Lorrerix.ExternalDriver.OPCDriver;
using OpcCnfFrm = OPCDriverAsm::Lorrerix.ExternalDriver.CnfFrm;

public class OpcDriverTests
{
    private static ArrayList Settings(string url)
    {
        // Order: DI, DO, AI and AO counts, the server URL, the number textBox2 edits, then the
        // item name lists for DI, DO, AI and AO; the counts 2, 1, 1, 1 match the list lengths.
        return new ArrayList { 2, 1, 1, 1, url, 100,
            new List<string> { "Plant.DI1", "Plant.DI2" }, new List<string> { "Plant.DO1" },
            new List<string> { "Plant.AI1" }, new List<string> { "Plant.AO1" } };
    }

    [Fact]
    public void EngineScansOpcItemsThroughServer()
    {
        int port = ModbusDriverTests.FreePort();
        TcpServerChannel channel;
        // The channel is returned through out so finally can unregister it; a registered Remoting
        // channel otherwise stays for the rest of the process.
        ServerObject server = OpcServerHost.Start(port, "Test.OpcServer.1", out channel);
        server.Write("Plant.DI2", true);
        server.Write("Plant.AI1", 12.5f);
        ProgramData pd = new ProgramData();
        pd.Drivers.Add("OPCDriver");
        pd.DriversEn.Add(true);
        pd.DriversData[0] = Settings("opcda://127.0.0.1:" + port + "/Test.OpcServer.1");
        MemoryComm comm = new MemoryComm(pd, "opc");
        DriverHost host = new DriverHost(comm);
        try
        {
            host.Load(pd);
            // Started again after Finish, the driver reads each item once.
            host.Drivers[0].Finish();
            host.Drivers[0].Init();
            Assert.True(host.Drivers[0].Ready, host.Drivers[0].MessageStatus);
            // A read completes through its callback, so the values reach the image a scan later.
            Stopwatch watch = Stopwatch.StartNew();
            // Scans every 20 ms until AI 0 reaches 12.5 or 5 s pass; the assertions after the loop
            // report a timeout.
            while (comm.varAInp(0, 0) != 12.5f && watch.ElapsedMilliseconds < 5000)
            {
                host.Scan();
                Thread.Sleep(20);
            }
            Assert.False(comm.varInp(0, 0));
            Assert.True(comm.varInp(0, 1));
            Assert.Equal(12.5f, comm.varAInp(0, 0));

            comm.ForceOut(0, 0, 0, true, true);
            comm.ForceAOut(0, 0, 0, 3.6f);
            host.Scan();
            // DO1 set true reads back as 1, and AO1 set to 3.6 reads back as 4.
            Assert.Equal(new object[] { 1, 4 }, server.Read(new[] { "Plant.DO1", "Plant.AO1" }));

            host.Finish();
            // Finish writes 0 to both outputs on the server.
            Assert.Equal(new object[] { 0, 0 }, server.Read(new[] { "Plant.DO1", "Plant.AO1" }));
        }
        finally
        {
            host.Finish();
            ChannelServices.UnregisterChannel(channel);
        }
    }

    [Fact]
    public void ConfigureFormReturnsSettingsThatOpenTheDriver()
    {
        OPCDriver driver = new OPCDriver();
        driver.OpenDriver(0, Settings("opcda://127.0.0.1/Old.1"));
        ArrayList settings = null;
        driver.ConfigChanged += delegate(object sender, EventArgs e) { settings = (ArrayList)sender; };
        driver.Configure();
        OpcCnfFrm form = null;
        foreach (Form f in Application.OpenForms)
        {
            form = f as OpcCnfFrm ?? form;
        }
        Assert.Equal("opcda://127.0.0.1/Old.1", form.textBox1.Text);
        Assert.Equal(new List<string> { "Plant.DI1", "Plant.DI2" }, form.DInpList);
        form.textBox1.Text = "opcda://127.0.0.1/New.1";
        form.textBox2.Text = "250";
        // The empty entry is dropped, so four entries give three items and a DI count of 3, and
        // textBox2's 250 replaces the 100.
        form.DInpList = new List<string> { "A", "", "B", "C" };
        form.applyButton.PerformClick();

        Assert.True(form.IsDisposed);
        Assert.Equal(new ArrayList { 3, 1, 1, 1, "opcda://127.0.0.1/New.1", 250,
            new List<string> { "A", "B", "C" }, new List<string> { "Plant.DO1" },
            new List<string> { "Plant.AI1" }, new List<string> { "Plant.AO1" } }, settings);
        OPCDriver reopened = new OPCDriver();
        reopened.OpenDriver(0, settings);
        Assert.Equal("opened", reopened.MessageStatus);
        Assert.Equal(3, reopened.DigitalInputs().Length);
    }

    [Fact]
    public void DriverWithoutServerIsNotReady()
    {
        OPCDriver driver = new OPCDriver();
        // A free port with nothing listening, so the URL reaches no server.
        driver.OpenDriver(0, Settings("opcda://127.0.0.1:" + ModbusDriverTests.FreePort() + "/Test.OpcServer.1"));
        using (ModbusDriverTests.CloseMessageBoxes())
        {
            driver.Init();
        }
        Assert.False(driver.Ready);
        // The status must have moved past the connecting text to some failure message.
        Assert.NotEqual("Conectando-se ao OPCServer", driver.MessageStatus);
        Assert.NotEmpty(driver.MessageStatus);
        driver.Finish();
    }
}
