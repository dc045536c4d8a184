// Stand-in: the PLC engine program, which is not in the code. PLCEngineHost.exe serves a
// project's PLC state to the HMI runtimes and hosts its IO drivers (see EngineServer), or
// configures one driver of the project (see DriverHost.Configure).
using System;
using System.Threading;
using InterCode;

namespace PLCEngineHost
{
	public static class Program
	{
		/// <summary>
		/// PLCEngineHost.exe project-file [port]
		/// PLCEngineHost.exe --configure project-file driver-name
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length == 3 && args[0] == "--configure")
			{
				ProgramData pd = EngineServer.LoadProject(args[1]);
				int n = DriverHost.Configure(pd, DriverHost.DefaultFolder, args[2]);
				pd.SaveProgramData(args[1]);
				Console.WriteLine("Driver " + n + " " + args[2] + ": " + (pd.DriversData.ContainsKey(n) ? pd.DriversData[n].Count + " settings" : "no settings") + " stored");
				return 0;
			}
			if (args.Length < 1 || args.Length > 2 || args[0].StartsWith("--"))
			{
				Console.WriteLine("Usage: PLCEngineHost.exe <project file> [port]");
				Console.WriteLine("       PLCEngineHost.exe --configure <project file> <driver name>");
				return 1;
			}
			int port = int.Parse(args.Length > 1 ? args[1] : EngineServer.LoadProject(args[0]).projectProperties[6]);
			EngineServer server = new EngineServer();
			server.Start(args[0], port);
			Console.WriteLine("Serving tcp://127.0.0.1:" + port + "/" + EngineServer.ServiceName + "; typed keys go to Key; quit or Ctrl+C stops");

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				quit.Set();
			};
			Thread input = new Thread(delegate()
			{
				string line;
				// At the end of the input (none when started in the background) only Ctrl+C stops.
				while ((line = Console.ReadLine()) != null)
				{
					if (line == "quit")
					{
						quit.Set();
						return;
					}
					foreach (char c in line)
					{
						server.Comm.PressKey(c);
					}
				}
			});
			input.IsBackground = true;
			input.Start();
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
