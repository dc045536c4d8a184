// Stand-in: the PLC engine runtime's server part, which is not in the code. It serves
// Lorrerix.PLCEngine.CommUtils over .NET Remoting at tcp://127.0.0.1:<port>/PLCSysMonitor, the
// address the HMI runtimes connect to, with a MemoryComm attached and the project's drivers scanned.
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters.Binary;
using InterCode;
using Lorrerix.PLCEngine;

namespace PLCEngineHost
{
	public class EngineServer
	{
		public const string ServiceName = "PLCSysMonitor";

		private TcpChannel channel;
		private CommUtils service;
		private DriverHost drivers;

		public MemoryComm Comm;

		/// <summary>
		/// Reads a project file written by ProgramData.SaveProgramData; a file that is not there
		/// gives a new project.
		/// </summary>
		public static ProgramData LoadProject(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return new ProgramData();
			}
			using (FileStream stream = File.OpenRead(fileName))
			{
				return (ProgramData)new BinaryFormatter().Deserialize(stream);
			}
		}

		/// <summary>
		/// Serves the project on 127.0.0.1:port. A project without connection properties gets
		/// 127.0.0.1 and the port recorded (ids 4, 5 and 6, as MainForm2.ConnectToPlc reads them).
		/// </summary>
		public void Start(string projectFile, int port)
		{
			ProgramData pd = LoadProject(projectFile);
			if (!pd.projectProperties.ContainsKey(4) || !pd.projectProperties.ContainsKey(5) || !pd.projectProperties.ContainsKey(6))
			{
				pd.ChangeProperties(4, "127.0.0.1");
				pd.ChangeProperties(5, "127.0.0.1");
				pd.ChangeProperties(6, port.ToString());
				pd.SaveProgramData(projectFile);
			}
			IDictionary props = new Hashtable();
			props["name"] = "PLCEngineHost:" + port;
			props["port"] = port;
			props["bindTo"] = "127.0.0.1";
			props["machineName"] = "127.0.0.1";
			channel = new TcpChannel(props, null, null);
			ChannelServices.RegisterChannel(channel, false);

			Comm = new MemoryComm(pd, Path.GetFileNameWithoutExtension(projectFile));
			Cache.Attach(Comm);
			drivers = new DriverHost(Comm);
			drivers.Load(pd);
			drivers.Start();
			service = new CommUtils();
			RemotingServices.Marshal(service, ServiceName, typeof(CommUtils));
		}

		/// <summary>
		/// Stops serving and finishes the drivers.
		/// </summary>
		public void Stop()
		{
			RemotingServices.Disconnect(service);
			channel.StopListening(null);
			ChannelServices.UnregisterChannel(channel);
			drivers.Finish();
		}
	}
}
