// Stand-in for the TCP IO device that the TCPIPClient driver talks to (the device itself is not
// here). It listens on 127.0.0.1, sends its inputs packed eight to a byte (input i is bit i % 8
// of byte i / 8) in a 128-byte frame on connect and on each change, and shows the outputs of the
// 128-byte frames it receives. Typing an input number toggles that input.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TCPIODevice
{
	class Program
	{
		static byte[] inputs = new byte[128];
		static NetworkStream stream;

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("TCP IO device on 127.0.0.1:" + port + ", type an input number to toggle it");
			new Thread(Serve) { IsBackground = true }.Start(listener);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				int index;
				if (!int.TryParse(line.Trim(), out index) || index < 0 || index >= 1024)
					continue;
				lock (inputs)
				{
					inputs[index / 8] ^= (byte) (1 << (index % 8));
					Send();
				}
				Console.WriteLine("inputs on: " + Bits(inputs));
			}
			Thread.Sleep(Timeout.Infinite);
		}

		static void Send()
		{
			try
			{
				if (stream != null)
					stream.Write(inputs, 0, inputs.Length);
			}
			catch (IOException)
			{
			}
		}

		static void Serve(object listener)
		{
			while (true)
			{
				TcpClient client = ((TcpListener) listener).AcceptTcpClient();
				Console.WriteLine("client connected");
				lock (inputs)
				{
					stream = client.GetStream();
					Send();
				}
				byte[] frame = new byte[128];
				string outputs = null;
				try
				{
					while (Fill(stream, frame))
					{
						string received = Bits(frame);
						if (received != outputs)
							Console.WriteLine("outputs on: " + (outputs = received));
					}
				}
				catch (IOException)
				{
				}
				lock (inputs)
					stream = null;
				client.Close();
				Console.WriteLine("client closed");
			}
		}

		static bool Fill(NetworkStream from, byte[] frame)
		{
			for (int count = 0, read; count < frame.Length; count += read)
			{
				if ((read = from.Read(frame, count, frame.Length - count)) == 0)
					return false;
			}
			return true;
		}

		static string Bits(byte[] frame)
		{
			StringBuilder text = new StringBuilder();
			for (int index = 0; index < frame.Length * 8; index++)
			{
				if ((frame[index / 8] & (1 << (index % 8))) != 0)
					text.Append(index).Append(' ');
			}
			return text.Length == 0 ? "none" : text.ToString();
		}
	}
}
