/*
 * Exercises the two TCP/IP drivers against real loopback sockets. The client driver packs digital
 * states into a 128-byte frame, one bit per point, low bit first, and must drop to not ready when
 * its device disconnects. The HTML server driver serves a page of buttons and lamps and toggles
 * inputs from query strings. Both configuration forms must keep the old count or port when given
 * non-integer text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Lorrerix.ExternalDriver;
using Xunit;

public class TcpIpDriverTests
{
	[Fact]
	public void ClientSendsPackedOutputsAndUnpacksInputs()
	{
		TcpListener device = new TcpListener(IPAddress.Loopback, 0);
		device.Start();
		TCPIPClient driver = new TCPIPClient();
		try
		{
			// Settings: input count, output count, two zeros, host, port.
			driver.OpenDriver(0, new ArrayList { 16, 16, 0, 0, "127.0.0.1", ((IPEndPoint) device.LocalEndpoint).Port });
			driver.Init();
			using (TcpClient connection = device.AcceptTcpClient())
			{
				Assert.True(driver.Ready);
				byte[] inputs = new byte[128];
				// Bits are read low bit first: 0x05 sets inputs 0 and 2, and 0x80 in the second
				// byte sets input 15.
				inputs[0] = 0x05;
				inputs[1] = 0x80;
				connection.GetStream().Write(inputs, 0, inputs.Length);
				// Polls up to 250 times at 20 ms, about 5 s, until the last input arrives.
				for (int wait = 0; wait < 250 && !driver.DigitalInputs()[15]; wait++)
				{
					Thread.Sleep(20);
					driver.ReadAllDigitalInputs();
				}
				Assert.Equal(new[] { 0, 2, 15 }, On(driver.DigitalInputs()));

				bool[] outputs = new bool[16];
				// Packed the same way: outputs 1 and 8 and 15 become 0x02 and 0x81.
				outputs[1] = outputs[8] = outputs[15] = true;
				driver.DigitalOutputs(outputs);
				driver.WriteAllDigitalOutputs();
				byte[] frame = new byte[128];
				// Without this timeout, a read loop that never receives 128 bytes would block the
				// test instead of failing it.
				connection.ReceiveTimeout = 5000;
				for (int count = 0; count < frame.Length; )
					count += connection.GetStream().Read(frame, count, frame.Length - count);
				Assert.Equal(0x02, frame[0]);
				Assert.Equal(0x81, frame[1]);
			}
			// The device has closed the connection: the driver is no longer ready.
			for (int wait = 0; wait < 250 && driver.Ready; wait++)
				Thread.Sleep(20);
			Assert.False(driver.Ready);
			// Disposing the accepted connection is what closes the device side and leads to this
			// status.
			Assert.Equal("Inoperante", driver.MessageStatus);
		}
		finally
		{
			driver.Finish();
			device.Stop();
		}
	}

	/// <summary>
	/// With no device to connect to, the driver reports not ready and its scan does nothing.
	/// </summary>
	[Fact]
	public void ClientWithoutDeviceIsNotReadyAndSkipsScan()
	{
		TCPIPClient driver = new TCPIPClient();
		driver.OpenDriver(0, new ArrayList { 8, 8, 0, 0, "127.0.0.1", ModbusDriverTests.FreePort() });
		driver.Init();
		Assert.False(driver.Ready);
		driver.ReadAllDigitalInputs();
		driver.WriteAllDigitalOutputs();
		Assert.Equal(new int[0], On(driver.DigitalInputs()));
		driver.Finish();
	}

	[Fact]
	public void ClientSettingsKeepCountAndPortForNonIntegerText()
	{
		TCPIPClient driver = new TCPIPClient();
		driver.OpenDriver(0, new ArrayList { 16, 16, 0, 0, "127.0.0.1", 8080 });
		ArrayList settings = null;
		driver.ConfigChanged += delegate(object sender, EventArgs e) { settings = (ArrayList) sender; };
		driver.Configure();
		Form form = null;
		foreach (Form f in Application.OpenForms)
			if (f.GetType().Assembly == typeof(TCPIPClient).Assembly)
				form = f;
		form.Controls["cb_inputs"].Text = "16.5";
		form.Controls["cb_output"].Text = "24";
		form.Controls["tb_port"].Text = "9,090";
		((Button) form.Controls["bt_cancela"]).PerformClick();
		// The output count takes the integer 24. The input count stays 16 because "16.5" is not an
		// integer, and the port stays 8080 because "9,090" is not one either.
		Assert.Equal(new ArrayList { 16, 24, 0, 0, "127.0.0.1", 8080 }, settings);
	}

	/// <summary>
	/// Lists the indices of the true entries; { false, true, true } gives { 1, 2 }.
	/// </summary>
	static int[] On(bool[] states)
	{
		List<int> on = new List<int>();
		for (int index = 0; index < states.Length; index++)
			if (states[index])
				on.Add(index);
		return on.ToArray();
	}

	/// <summary>
	/// Sends a minimal HTTP/1.1 GET and reads until the server closes the connection, so a reply
	/// only ends when the server hangs up. A stalled read throws after 5 s.
	/// </summary>
	static string Get(int port, string path)
	{
		using (TcpClient client = new TcpClient("127.0.0.1", port))
		{
			NetworkStream stream = client.GetStream();
			byte[] request = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
			stream.Write(request, 0, request.Length);
			client.ReceiveTimeout = 5000;
			StringBuilder response = new StringBuilder();
			byte[] buffer = new byte[4096];
			for (int count; (count = stream.Read(buffer, 0, buffer.Length)) > 0; )
				response.Append(Encoding.UTF8.GetString(buffer, 0, count));
			return response.ToString();
		}
	}

	[Fact]
	public void HtmlServerServesPageAndButtonTogglesInput()
	{
		int port = ModbusDriverTests.FreePort();
		TCPIP_HTML_Server driver = new TCPIP_HTML_Server();
		// Settings: four inputs, two outputs, two zeros, port, button size, input names, output
		// names.
		driver.OpenDriver(0, new ArrayList { 4, 2, 0, 0, port, new Point(120, 30),
			new List<string> { "Start", "Stop", "Up", "Down" }, new List<string> { "Motor", "Lamp" } });
		driver.Init();
		try
		{
			driver.DigitalOutputs(new[] { false, true });
			string page = Get(port, "/");
			Assert.StartsWith("HTTP/1.1 200 OK", page);
			// The button size 120 by 30 becomes the width and height in pixels. An input that is
			// off is drawn silver.
			Assert.Contains("<button name=\"in\" value=\"2\" style=\"width:120px;height:30px;background:silver\">Up</button>", page);
			Assert.Contains("background:lime\">Lamp</span>", page);

			// The first request for input 2 turns it on. Input 9 is outside the four inputs, so it
			// changes nothing, and a second request for input 2 turns it back off.
			Get(port, "/?in=2");
			Assert.Equal(new[] { 2 }, On(driver.DigitalInputs()));
			Assert.Contains("background:lime\">Up</button>", Get(port, "/?in=9"));
			Assert.Equal(new[] { 2 }, On(driver.DigitalInputs()));
			Get(port, "/?in=2");
			Assert.Equal(new int[0], On(driver.DigitalInputs()));
		}
		finally
		{
			driver.Finish();
		}
		// After Finish the port no longer accepts connections.
		Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
	}

	/// <summary>
	/// Reads a private instance field by name. GetField returns null for an unknown name, so a
	/// wrong name fails with a null reference.
	/// </summary>
	static T Field<T>(object o, string name)
	{
		return (T) o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>
	/// The count lists hold empty entries (hidden strings), so counts are typed.
	/// </summary>
	[Fact]
	public void HtmlServerSettingsTakeTypedCountAndKeepPortForNonIntegerText()
	{
		TCPIP_HTML_Server driver = new TCPIP_HTML_Server();
		driver.OpenDriver(0, new ArrayList { 2, 1, 0, 0, 8090, new Point(120, 30),
			new List<string> { "Start", "Stop" }, new List<string> { "Motor" } });
		ArrayList settings = null;
		driver.ConfigChanged += delegate(object sender, EventArgs e) { settings = (ArrayList) sender; };
		driver.Configure();
		Form form = null;
		foreach (Form f in Application.OpenForms)
			if (f.GetType().Assembly == typeof(TCPIP_HTML_Server).Assembly)
				form = f;
		Field<ComboBox>(form, "InputCountComboBox").Text = "4";
		Field<TextBox>(form, "ValueTextBox").Text = "8091.5";
		Field<Button>(form, "ConfirmButton").PerformClick();
		Assert.Equal(new ArrayList { 4, 1, 0, 0, 8090, new Point(120, 30),
			new List<string> { "Start", "Stop", "2", "3" }, new List<string> { "Motor" } }, settings);
	}
}
