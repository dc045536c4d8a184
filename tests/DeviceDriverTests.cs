using System;
using System.Collections;
using System.IO;
using Lorrerix.ExternalDriver;
using Xunit;
using Lcd = LCD_USB_Lorrerix_16x2.LCD_USB_Lorrerix_16x2;

// The drivers on native device libraries, run through the stand-in libraries of stubs/DeviceLibs,
// whose device state is the file named by DEVICE_STATE.
public class DeviceDriverTests : IDisposable
{
	readonly string state = Path.GetTempFileName();

	public DeviceDriverTests()
	{
		Environment.SetEnvironmentVariable("DEVICE_STATE", state);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("DEVICE_STATE", null);
		File.Delete(state);
	}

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
		Assert.Equal("129 2", Get("usb_outputs"));
		board.ResetDigitalOutputs();
		Assert.Equal("0 0", Get("usb_outputs"));
		Assert.False(outputs[0]);
		board.Finish();
	}

	[Fact]
	public void SysaZaWithASerialNumberOpensOnlyThatBoard()
	{
		File.WriteAllText(state, "usb_board 2\nusb_board_serial 1234567\n");
		var board = new SysaZa();
		board.OpenDriver(0, null);
		board.Init();
		Assert.False(board.Ready);

		board.OpenDriver(0, new ArrayList { 15, 16, 0, 0, "1234567" });
		board.Init();
		Assert.True(board.Ready);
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
		Assert.Equal("137", Get("port_888"));
		lpt.ResetDigitalOutputs();
		Assert.Equal("0", Get("port_888"));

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
		Assert.Equal("Hello, 16x2 LCD ", Get("lcd_text"));
		Assert.Equal("3 2", Get("lcd_cursor"));
		lcd.SetCursorPos(17, 1);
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
}
