/*
 * Drives each device driver against a state file of "key value" lines that the device libraries
 * read and update. A test writes the device's state, calls the driver, and reads back through Get
 * what the driver wrote. The last test configures drivers through their dialogs, saves the
 * project, runs it in EngineServer, and checks inputs and forced outputs through CommUtils.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using InterCode;
using Lorrerix.ExternalDriver;
using Lorrerix.PLCEngine;
using PLCEngineHost;
using Xunit;
using Lcd = LCD_USB_Lorrerix_16x2.LCD_USB_Lorrerix_16x2;

// The drivers on native device libraries, run through the stand-in libraries of stubs/DeviceLibs,
// whose device state is the file named by DEVICE_STATE.
public class DeviceDriverTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own state file.
	/// </summary>
	readonly string state = Path.GetTempFileName();

	public DeviceDriverTests()
	{
		// The variable is process-wide, so it points the libraries at this instance's file until
		// Dispose clears it.
		Environment.SetEnvironmentVariable("DEVICE_STATE", state);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("DEVICE_STATE", null);
		File.Delete(state);
	}

	/// <summary>
	/// Returns the text after "key " on the first line that starts with it, or null if no line
	/// does.
	/// </summary>
	string Get(string key)
	{
		foreach (string line in File.ReadAllLines(state))
			if (line.StartsWith(key + " "))
				return line.Substring(key.Length + 1);
		return null;
	}

	[Fact]
	public void Joystick1ReadsAxesAndButtons()
	{
		// A button mask of 0x8005 sets bits 0, 2 and 15, the three buttons that the loop expects
		// on.
		File.WriteAllText(state, "joy_devs 1\njoy_x 100\njoy_y 32767\njoy_z 65535\njoy_buttons 0x8005\n");
		var joy = new Joystick1();
		joy.OpenDriver(0, null);
		Assert.True(joy.Ready);
		joy.ReadAllAnalogicInputs();
		joy.ReadAllDigitalInputs();
		Assert.Equal(new float[] { 100, 32767, 65535 }, joy.AnalogicInputs());
		bool[] buttons = joy.DigitalInputs();
		for (int i = 0; i < 16; i++)
			Assert.Equal(i == 0 || i == 2 || i == 15, buttons[i]);
	}

	[Fact]
	public void SysaZaWritesOutputsAndReadsInputs()
	{
		File.WriteAllText(state, "usb_board 1\nusb_inputs 0x21 0xC3 0x09\n");
		var board = new SysaZa();
		board.OpenDriver(0, null);
		board.Init();
		Assert.True(board.Ready);
		Assert.Equal("Connected!", board.MessageStatus);

		board.ReadAllDigitalInputs();
		bool[] inputs = board.DigitalInputs();
		int[] on = { 0, 5, 6, 7, 9, 10, 11, 14 };
		for (int i = 0; i < 15; i++)
			Assert.Equal(Array.IndexOf(on, i) >= 0, inputs[i]);

		bool[] outputs = new bool[16];
		outputs[0] = outputs[7] = outputs[9] = true;
		board.DigitalOutputs(outputs);
		board.WriteAllDigitalOutputs();
		// Outputs 0 and 7 give 1 + 128 = 129 in the first value, and output 9 is bit 1 of the
		// second value, giving 2.
		Assert.Equal("129 2", Get("usb_outputs"));
		board.ResetDigitalOutputs();
		Assert.Equal("0 0", Get("usb_outputs"));
		// Resetting also clears the array passed to DigitalOutputs.
		Assert.False(outputs[0]);
		board.Finish();
	}

	[Fact]
	public void SysaZaWithASerialNumberOpensOnlyThatBoard()
	{
		// Two boards are present, so an open without a serial number leaves the driver not ready.
		File.WriteAllText(state, "usb_board 2\nusb_board_serial 1234567\n");
		var board = new SysaZa();
		board.OpenDriver(0, null);
		board.Init();
		Assert.False(board.Ready);

		board.OpenDriver(0, new ArrayList { 15, 16, 0, 0, "1234567" });
		board.Init();
		Assert.True(board.Ready);
		// The board opened by its serial number is both written and read.
		File.AppendAllText(state, "usb_inputs 0x01 0 0\n");
		bool[] outputs = new bool[16];
		outputs[1] = true;
		board.DigitalOutputs(outputs);
		board.WriteAllDigitalOutputs();
		Assert.Equal("2 0", Get("usb_outputs"));
		board.ReadAllDigitalInputs();
		Assert.True(board.DigitalInputs()[0]);
		board.OpenDriver(0, new ArrayList { 15, 16, 0, 0, "7654321" });
		board.Init();
		Assert.False(board.Ready);
	}

	[Fact]
	public void ParallelPortWritesDataAndReadsStatus()
	{
		// Status 0xA8: bits 3, 5 and 7 high; the first four inputs are inverted.
		File.WriteAllText(state, "port_889 0xA8\nport_633 0xF8\n");
		var lpt = new ParallelPort();
		lpt.OpenDriver(0, null);
		lpt.ReadAllDigitalInputs();
		Assert.Equal(new[] { false, true, false, true, true, false, false, false }, lpt.DigitalInputs());

		lpt.DigitalOutputs(new[] { true, false, false, true, false, false, false, true });
		lpt.WriteAllDigitalOutputs();
		// Outputs 0, 3 and 7 give 1 + 8 + 128 = 137 at the data port.
		Assert.Equal("137", Get("port_888"));
		lpt.ResetDigitalOutputs();
		Assert.Equal("0", Get("port_888"));

		// The fifth entry selects base 632, so status is read from port_633 instead of port_889.
		lpt.OpenDriver(1, new ArrayList { 5, 8, 9, 9, 632 });
		lpt.ReadAllDigitalInputs();
		Assert.Equal(new[] { false, false, false, false, true, false, false, false }, lpt.DigitalInputs());
	}

	[Fact]
	public void LcdSendsTextAndCursorPackets()
	{
		File.WriteAllText(state, "lcd 1\nlcd_text old\n");
		var lcd = new Lcd();
		lcd.InitializeLCD("");
		Assert.Equal("", Get("lcd_text"));
		lcd.SetText("Hello, 16x2 LCD world");
		lcd.SetCursorPos(3, 2);
		// The text is cut to its first 16 characters.
		Assert.Equal("Hello, 16x2 LCD ", Get("lcd_text"));
		Assert.Equal("3 2", Get("lcd_cursor"));
		lcd.SetCursorPos(17, 1);
		// Column 17 is rejected and the cursor stays where it was, as the status text then
		// reports.
		Assert.Equal("3 2", Get("lcd_cursor"));
		Assert.Equal("Connected with Lorrerix USB 15I16O card. Cursor Coordinates Not OK!", lcd.LCDStatus());
		lcd.Finish();
	}

	[Fact]
	public void DriversReportNotReadyWithoutDevice()
	{
		var joy = new Joystick1();
		joy.OpenDriver(0, null);
		Assert.False(joy.Ready);
		Assert.Equal("Driver nao reconhecido.", joy.MessageStatus);

		var board = new SysaZa();
		board.OpenDriver(0, null);
		board.Init();
		Assert.False(board.Ready);
		Assert.Equal("Not Connected", board.MessageStatus);

		var lcd = new Lcd();
		lcd.InitializeLCD("");
		lcd.SetText("lost");
		Assert.Null(Get("lcd_text"));
		Assert.Equal("ERROR: LCD USB Lorrerix 16x2 Not connected!. ", lcd.LCDStatus());
	}

	// Configures a driver in the host, answering its dialog with answer.
	static void Configure(ProgramData pd, string name, Action<Form> answer)
	{
		Thread user = new Thread(delegate()
		{
			// Waits for the dialog that DriverHost.Configure shows while it blocks the test
			// thread.
			while (Application.OpenForms.Count == 0)
				Thread.Sleep(20);
			Form f = Application.OpenForms[0];
			// Closing a dialog before X has shown it hangs Mono's WinForms.
			Thread.Sleep(300);
			// Answers on the dialog's own thread through Invoke, since WinForms controls must be
			// touched there.
			f.Invoke((MethodInvoker)delegate { answer(f); });
		});
		user.Start();
		DriverHost.Configure(pd, DriverHost.DefaultFolder, name);
		user.Join();
	}

	void WaitFor(Func<bool> condition)
	{
		// Polls for up to 100 tries of 50 ms each, about five seconds, then asserts once more.
		for (int i = 0; i < 100 && !condition(); i++)
			Thread.Sleep(50);
		Assert.True(condition());
	}

	[Fact]
	public void DriversConfiguredAndRunInTheEngineHost()
	{
		File.WriteAllText(state, "joy_devs 1\njoy_x 500\njoy_buttons 2\nusb_board 2\nusb_board_serial 7654321\nusb_inputs 1 0 0\nport_633 0x88\n");
		ProgramData pd = new ProgramData();
		pd.Drivers.Add("Joystick1");
		pd.DriversEn.Add(true);
		// Two boards: SysaZa opens the one with the serial number typed in its dialog.
		Configure(pd, "SysaZa", f =>
		{
			f.Controls["textBox1"].Text = "7654321";
			((Button)f.Controls["button1"]).PerformClick();
		});
		Configure(pd, "ParallelPort", f =>
		{
			((RadioButton)f.Controls["radioButton2"]).Checked = true;
			((Button)f.Controls["button1"]).PerformClick();
		});
		// SysaZa is driver 1 and ParallelPort is driver 2, after the joystick at 0; entry 4 of
		// each holds the chosen serial number and port base.
		Assert.Equal("7654321", pd.DriversData[1][4]);
		Assert.Equal(632, pd.DriversData[2][4]);
		string file = Path.GetTempFileName();
		pd.SaveProgramData(file);

		int port = ModbusDriverTests.FreePort();
		// Keeps the current observer so that it can be restored after the server stops.
		IComm before = Cache.Observer;
		EngineServer server = new EngineServer();
		server.Start(file, port);
		try
		{
			CommUtils cu = new CommUtils();
			WaitFor(() => cu.varAInp(0, 0) == 500 && cu.varInp(0, 1) && cu.varInp(1, 0) && cu.varInp(2, 4));
			Assert.False(cu.varInp(0, 0));
			Assert.False(cu.varInp(2, 0));
			Assert.True(cu.varInp(2, 1));

			cu.ForceOut(1, 9, 0, true, true);
			cu.ForceOut(2, 3, 0, true, true);
			// Output 9 of board 1 appears as 2 in the second value, and data bit 3 of the parallel
			// port as 8.
			WaitFor(() => Get("usb_outputs") == "0 2" && Get("port_632") == "8");
		}
		finally
		{
			server.Stop();
			Cache.Attach(before);
			File.Delete(file);
		}
		// Stopping the server resets the board's outputs.
		Assert.Equal("0 0", Get("usb_outputs"));
	}
}
