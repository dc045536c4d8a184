// Stand-in: the PLC engine's driver host, which is not in the code. It loads the IO drivers
// (IExternalDriver plug-ins) that a project names, scans them into the engine's IO images and
// configures them at design time.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InterCode;
using Lorrerix.ExternalDriver;

namespace PLCEngineHost
{
	/// <summary>
	/// Device n is ProgramData.Drivers[n]: the assembly name of the driver without ".dll", loaded
	/// from DefaultFolder, beside PLCEngineHost.exe.
	/// </summary>
	public class DriverHost
	{
		public const int ScanPeriod = 100;

		private MemoryComm comm;
		private IExternalDriver[] drivers = new IExternalDriver[0];
		private string[] status = new string[0];
		private System.Threading.Timer timer;

		public DriverHost(MemoryComm comm)
		{
			this.comm = comm;
		}

		public static string DefaultFolder
		{
			get { return Path.GetDirectoryName(typeof(DriverHost).Assembly.Location); }
		}

		/// <summary>
		/// The driver of each device, null where it is disabled or failed to load.
		/// </summary>
		public IExternalDriver[] Drivers
		{
			get { return drivers; }
		}

		/// <summary>
		/// Creates the type of folder/name.dll that implements IExternalDriver.
		/// </summary>
		public static IExternalDriver CreateDriver(string folder, string name)
		{
			Assembly asm = Assembly.LoadFrom(Path.Combine(folder, name + ".dll"));
			foreach (Type t in asm.GetTypes())
			{
				if (t.IsClass && !t.IsAbstract && typeof(IExternalDriver).IsAssignableFrom(t))
				{
					return (IExternalDriver)Activator.CreateInstance(t);
				}
			}
			throw new TypeLoadException(name + ".dll holds no IExternalDriver");
		}

		/// <summary>
		/// Opens, initialises and starts each enabled driver of the project and sizes its device's
		/// IO image; a driver that fails is reported and left out.
		/// </summary>
		public void Load(ProgramData pd)
		{
			drivers = new IExternalDriver[pd.Drivers.Count];
			status = new string[pd.Drivers.Count];
			for (int n = 0; n < pd.Drivers.Count; n++)
			{
				if (n >= pd.DriversEn.Count || !pd.DriversEn[n])
				{
					continue;
				}
				try
				{
					IExternalDriver d = CreateDriver(DefaultFolder, pd.Drivers[n]);
					ArrayList args;
					pd.DriversData.TryGetValue(n, out args);
					d.OpenDriver(n, args);
					d.Init();
					d.PLCStatus(true);
					comm.SizeDevice(n, d.TotalDigitalInputsNumber, d.TotalDigitalOutputsNumber,
						d.TotalAnalogicInputsNumber, d.TotalAnalogicsOutputNumber);
					drivers[n] = d;
					Report(n, d.Ready + " " + d.MessageStatus);
				}
				catch (Exception ex)
				{
					Report(n, "not loaded: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// One scan of every driver: inputs into the IO image, outputs from it.
		/// </summary>
		public void Scan()
		{
			for (int n = 0; n < drivers.Length; n++)
			{
				IExternalDriver d = drivers[n];
				if (d == null)
				{
					continue;
				}
				try
				{
					InterComm dev = comm.Devices[n];
					if (d.DigitalDevice)
					{
						d.ReadAllDigitalInputs();
					}
					if (d.AnalogicDevice)
					{
						d.ReadAllAnalogicInputs();
					}
					lock (comm.SyncRoot)
					{
						if (d.DigitalDevice)
						{
							Copy(d.DigitalInputs(), dev.Input);
							d.DigitalOutputs((bool[])dev.Output.Clone());
						}
						if (d.AnalogicDevice)
						{
							Copy(d.AnalogicInputs(), dev.AInput);
							d.AnalogicOutputs((float[])dev.AOutput.Clone());
						}
					}
					if (d.DigitalDevice)
					{
						d.WriteAllDigitalOutputs();
					}
					if (d.AnalogicDevice)
					{
						d.WriteAllAnalogicOutputs();
					}
					Report(n, d.Ready + " " + d.MessageStatus);
				}
				catch (Exception ex)
				{
					Report(n, "scan failed: " + ex.Message);
				}
			}
		}

		private static void Copy(Array from, Array to)
		{
			if (from != null)
			{
				Array.Copy(from, to, Math.Min(from.Length, to.Length));
			}
		}

		/// <summary>
		/// Prints the status of device n when it changes.
		/// </summary>
		private void Report(int n, string text)
		{
			if (status[n] != text)
			{
				status[n] = text;
				Console.WriteLine("Driver " + n + ": " + text);
			}
		}

		/// <summary>
		/// Scans every ScanPeriod milliseconds until Finish.
		/// </summary>
		public void Start()
		{
			timer = new System.Threading.Timer(delegate { lock (this) Scan(); }, null, 0, ScanPeriod);
		}

		/// <summary>
		/// Stops the scan and the drivers.
		/// </summary>
		public void Finish()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
			lock (this)
			{
				for (int n = 0; n < drivers.Length; n++)
				{
					IExternalDriver d = drivers[n];
					if (d == null)
					{
						continue;
					}
					try
					{
						d.ResetDigitalOutputs();
						d.ResetAnalogicOutputs();
						d.PLCStatus(false);
						d.Finish();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Driver " + n + ": finish failed: " + ex.Message);
					}
				}
				drivers = new IExternalDriver[0];
			}
		}

		/// <summary>
		/// Design-time part: adds the driver name to the project (or takes its entry), runs its
		/// Configure on a thread with a message loop and stores the ArrayList that ConfigChanged
		/// sends as DriversData[n]. Returns n, the device number.
		/// </summary>
		public static int Configure(ProgramData pd, string folder, string name)
		{
			int n = pd.Drivers.IndexOf(name);
			if (n < 0)
			{
				n = pd.Drivers.Count;
				pd.Drivers.Add(name);
				pd.DriversEn.Add(true);
			}
			IExternalDriver d = CreateDriver(folder, name);
			ArrayList args;
			// Opened with the stored settings, or null as Load does, so that its dialog shows them.
			pd.DriversData.TryGetValue(n, out args);
			d.OpenDriver(n, args);
			d.ConfigChanged += delegate(object sender, EventArgs e)
			{
				pd.DriversData[n] = (ArrayList)sender;
			};
			Thread t = new Thread(delegate()
			{
				d.Configure();
				// A driver whose dialog is modal has returned by now; one that shows it modeless
				// gets a message loop until its dialog closes (each closes it before it sends
				// ConfigChanged).
				if (Application.OpenForms.Count > 0)
				{
					Application.Run(new ApplicationContext(Application.OpenForms[0]));
				}
			});
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			t.Join();
			return n;
		}
	}
}
