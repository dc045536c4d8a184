/*
 * Tests the Modbus driver, loaded from its own assembly under an extern alias, against an
 * in-process Modbus TCP slave, a bare listener, or nothing at all. It covers a full engine scan
 * through DriverHost and MemoryComm, the settings round trip through the configuration form, a
 * driver that cannot connect, and recovery after failed writes. FreePort and CloseMessageBoxes are
 * public static helpers that the other test classes also use.
 */
extern alias ModBusDriverAsm;

using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using InterCode;
using Lorrerix.ExternalDriver;
using ModbusSlave;
using PLCEngineHost;
using Xunit;
using ModBusDriver = ModBusDriverAsm::Lorrerix.ExternalDriver.ModBusDriver;
using ModBusCnfFrm = ModBusDriverAsm::Lorrerix.ExternalDriver.CnfFrm;

public class ModbusDriverTests
{
    /// <summary>
    /// Binding port 0 lets the OS pick a free loopback port, which is read and released; it is
    /// known to be free only at that moment.
    /// </summary>
    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Closes the message box that the calling thread is about to show.
    /// </summary>
    public static Timer CloseMessageBoxes()
    {
        // A WinForms Timer ticks on the calling thread's message loop, so it still runs while that
        // thread shows a modal box; each tick closes at most one form whose type name contains
        // MessageBox.
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f.GetType().Name.Contains("MessageBox"))
                {
                    f.Close();
                    return;
                }
            }
        };
        timer.Start();
        return timer;
    }

    /// <summary>
    /// The settings of a TCP driver in the order OpenDriver reads them: DI 4 from 10, DO 3 at 30,
    /// AI 2 from 20, AO 2 at 40.
    /// </summary>
    private static ArrayList TcpSettings(int port)
    {
        // Indexes 0 to 3 are the DI, DO, AI and AO counts, and 8 to 11 the start addresses as
        // ushorts in the order DI, DO, AI, AO. Index 12 selects serial and 13 selects TCP, so here
        // only TCP is on.
        return new ArrayList { 4, 3, 2, 2, "/dev/ttyS0;9600;8;None;One", "1", "127.0.0.1", port.ToString(),
            (ushort)10, (ushort)30, (ushort)20, (ushort)40, false, true, 1000 };
    }

    [Fact]
    public void EngineScansModbusTcpDeviceAtConfiguredAddresses()
    {
        ModbusTcpSlave slave = new ModbusTcpSlave();
        int port = slave.Start(0);
        slave.DiscreteInputs[10] = true;
        slave.DiscreteInputs[12] = true;
        // Address 9 lies before the DI start of 10 and must not show up: inputs 0 to 3 read
        // addresses 10 to 13, giving true, false, true, false.
        slave.DiscreteInputs[9] = true;
        slave.HoldingRegisters[20] = 1234;
        // 65535 reads back as 65535f, so registers are taken as unsigned.
        slave.HoldingRegisters[21] = 65535;
        ProgramData pd = new ProgramData();
        pd.Drivers.Add("ModBusDriver");
        pd.DriversEn.Add(true);
        pd.DriversData[0] = TcpSettings(port);
        MemoryComm comm = new MemoryComm(pd, "modbus");
        DriverHost host = new DriverHost(comm);
        try
        {
            host.Load(pd);
            Assert.True(host.Drivers[0].Ready, host.Drivers[0].MessageStatus);
            host.Scan();
            Assert.Equal(new[] { true, false, true, false }, new[] { comm.varInp(0, 0), comm.varInp(0, 1), comm.varInp(0, 2), comm.varInp(0, 3) });
            Assert.Equal(1234f, comm.varAInp(0, 0));
            Assert.Equal(65535f, comm.varAInp(0, 1));

            comm.ForceOut(0, 0, 0, true, true);
            comm.ForceOut(0, 2, 0, true, true);
            comm.ForceAOut(0, 1, 0, 321.7f);
            host.Scan();
            // Outputs 0 and 2 land on coils 30 and 32, with neighbours 29, 31 and 33 left clear;
            // AO 1 set to 321.7 lands in register 41 as 321, with the fraction dropped and 40 and
            // 42 untouched.
            Assert.Equal(new[] { false, true, false, true, false }, new[] { slave.Coils[29], slave.Coils[30], slave.Coils[31], slave.Coils[32], slave.Coils[33] });
            Assert.Equal(new ushort[] { 0, 321, 0 }, new[] { slave.HoldingRegisters[40], slave.HoldingRegisters[41], slave.HoldingRegisters[42] });

            // Finish resets the outputs on the device.
            host.Finish();
            Assert.False(slave.Coils[30]);
            Assert.Equal(0, slave.HoldingRegisters[41]);
        }
        finally
        {
            // Finish runs again here so the driver and slave are released even when an assertion
            // fails.
            host.Finish();
            slave.Stop();
        }
    }

    [Fact]
    public void ConfigureFormReturnsSettingsThatOpenTheDriver()
    {
        ModBusDriver driver = new ModBusDriver();
        // Port 502 is never contacted: OpenDriver only takes the settings, and Configure returns
        // with its form still open in OpenForms.
        driver.OpenDriver(0, TcpSettings(502));
        ArrayList settings = null;
        driver.ConfigChanged += delegate(object sender, EventArgs e) { settings = (ArrayList)sender; };
        driver.Configure();
        ModBusCnfFrm form = null;
        foreach (Form f in Application.OpenForms)
        {
            // Keeps the last configuration form found.
            form = f as ModBusCnfFrm ?? form;
        }
        Assert.True(form.radioButton2.Checked);
        Assert.Equal("127.0.0.1", form.textBox2.Text);
        Assert.Equal("30", form.textBox8.Text);
        form.radioButton1.Checked = true;
        form.textBox1.Text = "/dev/ttyUSB0;19200;8;Even;One";
        form.textBox4.Text = "7";
        form.textBox6.Text = "16";
        form.textBox12.Text = "100";
        form.button_ok.PerformClick();

        Assert.True(form.IsDisposed);
        // Worked: textBox6's 16 becomes the DI count at index 0, textBox4's 7 goes to index 5, and
        // textBox12's 100 becomes the AO address at index 11. radioButton1 turns index 12 on and
        // 13 off, while the host and port are kept.
        Assert.Equal(new ArrayList { 16, 3, 2, 2, "/dev/ttyUSB0;19200;8;Even;One", "7", "127.0.0.1", "502",
            (ushort)10, (ushort)30, (ushort)20, (ushort)100, true, false, 1000 }, settings);
        ModBusDriver reopened = new ModBusDriver();
        reopened.OpenDriver(0, settings);
        Assert.Equal("Pronto para conectar.", reopened.MessageStatus);
        // 16 digital inputs after reopening show the list comes back in the order OpenDriver
        // reads.
        Assert.Equal(16, reopened.DigitalInputs().Length);
    }

    [Fact]
    public void DriverWithoutDeviceIsNotReady()
    {
        ModBusDriver driver = new ModBusDriver();
        driver.OpenDriver(0, TcpSettings(FreePort()));
        // Init on a port with nothing listening shows a message box; the timer dismisses it so
        // Init can return.
        using (CloseMessageBoxes())
        {
            driver.Init();
        }
        Assert.False(driver.Ready);
        Assert.NotEqual("Pronto para conectar.", driver.MessageStatus);
        Assert.NotEmpty(driver.MessageStatus);
        // The engine's stop: reset and finish a driver that opened nothing.
        driver.ResetDigitalOutputs();
        driver.ResetAnalogicOutputs();
        driver.Finish();

        // Neither transport chosen: nothing is opened, so the driver is not ready either.
        ArrayList none = TcpSettings(502);
        // Index 12, serial, is already false, so clearing index 13 leaves no transport selected.
        none[13] = false;
        ModBusDriver unconfigured = new ModBusDriver();
        unconfigured.OpenDriver(0, none);
        unconfigured.Init();
        Assert.False(unconfigured.Ready);
        unconfigured.ResetDigitalOutputs();
        unconfigured.Finish();
    }

    [Fact]
    public void OutputsReachDeviceAfterFailedWriteAndAfterModeSwitch()
    {
        // The first device resets the connection, so the writes of the changed outputs fail.
        TcpListener first = new TcpListener(IPAddress.Loopback, 0);
        first.Start();
        int port = ((IPEndPoint)first.LocalEndpoint).Port;
        ModBusDriver driver = new ModBusDriver();
        driver.OpenDriver(0, TcpSettings(port));
        driver.Init();
        using (TcpClient device = first.AcceptTcpClient())
        {
            // Linger on with a zero timeout makes the close send a reset instead of a normal
            // close, so the driver's next writes throw.
            device.Client.LingerState = new LingerOption(true, 0);
        }
        // Stopping the listener frees the port for the slave started below, which takes the same
        // port the driver is set to.
        first.Stop();
        driver.DigitalOutputs(new[] { false, true, false });
        driver.AnalogicOutputs(new[] { 0f, 321f });
        Assert.ThrowsAny<Exception>(() => driver.WriteAllDigitalOutputs());
        Assert.ThrowsAny<Exception>(() => driver.WriteAllAnalogicOutputs());

        ModbusTcpSlave slave = new ModbusTcpSlave();
        slave.Start(port);
        try
        {
            // Finish then Init reconnects to the new slave; the outputs set before the failure
            // must still go out, DO 1 to coil 31 and AO 1, 321, to register 41.
            driver.Finish();
            driver.Init();
            Assert.True(driver.Ready, driver.MessageStatus);
            driver.WriteAllDigitalOutputs();
            driver.WriteAllAnalogicOutputs();
            Assert.True(slave.Coils[31]);
            Assert.Equal(321, slave.HoldingRegisters[41]);

            // Serial chosen in the settings while connected: reset and finish still use the
            // open connection.
            driver.ConfigChanged += delegate { };
            driver.Configure();
            ModBusCnfFrm form = null;
            foreach (Form f in Application.OpenForms)
            {
                form = f as ModBusCnfFrm ?? form;
            }
            form.radioButton1.Checked = true;
            form.button_ok.PerformClick();
            // After the form switched the settings to serial, the reset still goes over the open
            // TCP connection and clears coil 31 and register 41.
            driver.ResetDigitalOutputs();
            driver.ResetAnalogicOutputs();
            Assert.False(slave.Coils[31]);
            Assert.Equal(0, slave.HoldingRegisters[41]);
        }
        finally
        {
            driver.Finish();
            slave.Stop();
        }
    }
}
