// Stand-in: the PLC engine's state (variables, counters, timers, data blocks, IO images, work
// mode), which the real PLC runtime keeps and which is not in the code. Held in memory; it runs
// no ladder or grafcet program and stays in the work mode set (RUN at start: it scans its
// drivers, and the HMI runtime refreshes and forces only in RUN).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using InterCode;
using Lorrerix.PLCEngine;

namespace PLCEngineHost
{
	/// <summary>
	/// The IComm attached with Cache.Attach. Variables are indexed as ProgramData.OnLineVars
	/// numbers them, counters and timers as varCNT and varTMR do, data blocks as DataBlocks lists
	/// them and IO images by device (the driver's index in ProgramData.Drivers).
	/// </summary>
	public class MemoryComm : IComm
	{
		/// <summary>
		/// Held while a call or a driver scan works on the state.
		/// </summary>
		public readonly object SyncRoot = new object();

		private ProgramData program;
		private string programName;
		private WorkMode workMode = WorkMode.RUN;
		private object[] variables;
		private long[] counters;
		private bool[] timers;
		private object[][] dataBlocks;
		private InterComm[] devices;
		private Stopwatch clock = Stopwatch.StartNew();
		private Queue<int> keys = new Queue<int>();

		public MemoryComm(ProgramData pd, string name)
		{
			programName = name;
			Load(pd);
		}

		/// <summary>
		/// IO image of each device: Input and AInput filled by the drivers' scan, Output and
		/// AOutput handed to them.
		/// </summary>
		public InterComm[] Devices
		{
			get { return devices; }
		}

		/// <summary>
		/// Sizes the IO image of device n as its driver reports.
		/// </summary>
		public void SizeDevice(int n, int inputs, int outputs, int aInputs, int aOutputs)
		{
			lock (SyncRoot)
			{
				devices[n].Input = new bool[inputs];
				devices[n].Output = new bool[outputs];
				devices[n].AInput = new float[aInputs];
				devices[n].AOutput = new float[aOutputs];
			}
		}

		/// <summary>
		/// A key typed at the host's console; Key answers true once for it.
		/// </summary>
		public void PressKey(int key)
		{
			lock (SyncRoot)
			{
				keys.Enqueue(key);
			}
		}

		private void Load(ProgramData pd)
		{
			program = pd;
			variables = new object[Size(pd.OnLineVars)];
			counters = new long[Size(pd.varCNT)];
			timers = new bool[Size(pd.varTMR)];
			dataBlocks = new object[pd.DataBlocks.Count][];
			for (int i = 0; i < dataBlocks.Length; i++)
			{
				ProgramData.DataBlock db = pd.DataBlocks[i];
				dataBlocks[i] = new object[db.Lenght];
				for (int j = 0; j < db.Lenght; j++)
				{
					dataBlocks[i][j] = db.values != null && j < db.values.Length ? db.values[j] : string.Empty;
				}
			}
			devices = new InterComm[pd.Drivers.Count];
			for (int i = 0; i < devices.Length; i++)
			{
				SizeDevice(i, 0, 0, 0, 0);
			}
		}

		private static int Size(Dictionary<string, int> indexes)
		{
			int size = 0;
			if (indexes != null)
			{
				foreach (int n in indexes.Values)
				{
					size = Math.Max(size, n + 1);
				}
			}
			return size;
		}

		public void Connect()
		{
			Console.WriteLine("Client connected");
		}
		public void Disconnect()
		{
			Console.WriteLine("Client disconnected");
		}
		public WorkMode ReadWorkMode()
		{
			lock (SyncRoot) return workMode;
		}
		public void SetWorkMode(WorkMode workMode)
		{
			lock (SyncRoot) this.workMode = workMode;
			Console.WriteLine("Work mode: " + workMode);
		}
		public string ProgramName()
		{
			lock (SyncRoot) return programName;
		}
		public object ReadDB(int num, int elem)
		{
			lock (SyncRoot) return dataBlocks[num][elem];
		}
		public void WriteDB(int num, int elem, object value)
		{
			lock (SyncRoot) dataBlocks[num][elem] = value;
		}
		public bool varbool(int n)
		{
			lock (SyncRoot) return Convert.ToBoolean(variables[n]);
		}
		public int varint(int n)
		{
			lock (SyncRoot) return Convert.ToInt32(variables[n]);
		}
		public long varlong(int n)
		{
			lock (SyncRoot) return Convert.ToInt64(variables[n]);
		}
		public float varfloat(int n)
		{
			lock (SyncRoot) return Convert.ToSingle(variables[n]);
		}
		public double vardouble(int n)
		{
			lock (SyncRoot) return Convert.ToDouble(variables[n]);
		}
		public string varstring(int n)
		{
			lock (SyncRoot) return Convert.ToString(variables[n]);
		}
		public long varcnt(int n)
		{
			lock (SyncRoot) return counters[n];
		}
		public bool vartmr(int n)
		{
			lock (SyncRoot) return timers[n];
		}
		public long mSecsEllapsed()
		{
			return clock.ElapsedMilliseconds;
		}
		public bool varInp(int dev, int n)
		{
			lock (SyncRoot) return devices[dev].Input[n];
		}
		public bool varOut(int dev, int n)
		{
			lock (SyncRoot) return devices[dev].Output[n];
		}
		public float varAInp(int dev, int n)
		{
			lock (SyncRoot) return devices[dev].AInput[n];
		}
		public float varAOut(int dev, int n)
		{
			lock (SyncRoot) return devices[dev].AOutput[n];
		}
		public bool varTrue()
		{
			return true;
		}
		public bool varFalse()
		{
			return false;
		}
		public ProgramData SendProgram()
		{
			lock (SyncRoot) return program;
		}
		/// <summary>
		/// The received program replaces the running one: its variables and data blocks start
		/// afresh; the IO images keep their sizes where the device is still there.
		/// </summary>
		public void ReceiveProgram(ProgramData pd)
		{
			lock (SyncRoot)
			{
				InterComm[] old = devices;
				Load(pd);
				Array.Copy(old, devices, Math.Min(old.Length, devices.Length));
			}
		}
		public bool Key(int key)
		{
			lock (SyncRoot)
			{
				if (keys.Count > 0 && keys.Peek() == key)
				{
					keys.Dequeue();
					return true;
				}
				return false;
			}
		}
		public bool Key(char key)
		{
			return Key((int)key);
		}
		/// <summary>
		/// n1 is the device, n2 the output, n3 the ladder rung that drives it (unused: no ladder
		/// runs, so a forced output keeps its value whether force is set or not).
		/// </summary>
		public void ForceOut(int n1, int n2, int n3, bool v, bool force)
		{
			lock (SyncRoot) devices[n1].Output[n2] = v;
		}
		public void ForceAOut(int n1, int n2, int n3, float v)
		{
			lock (SyncRoot) devices[n1].AOutput[n2] = v;
		}
		public void ForceBoolVar(int n, bool v, bool force)
		{
			lock (SyncRoot) variables[n] = v;
		}
		public void ForceIntVar(int n, int v)
		{
			lock (SyncRoot) variables[n] = v;
		}
		public void ForceLongVar(int n, long v)
		{
			lock (SyncRoot) variables[n] = v;
		}
		public void ForceFloatVar(int n, float v)
		{
			lock (SyncRoot) variables[n] = v;
		}
		public void ForceDoubleVar(int n, double v)
		{
			lock (SyncRoot) variables[n] = v;
		}
		public void ForceStringVar(int n, string v)
		{
			lock (SyncRoot) variables[n] = v;
		}
		/// <summary>
		/// Clears variables, counters, timers, outputs and the elapsed time; data blocks keep
		/// their values.
		/// </summary>
		public void Reset()
		{
			lock (SyncRoot)
			{
				Array.Clear(variables, 0, variables.Length);
				Array.Clear(counters, 0, counters.Length);
				Array.Clear(timers, 0, timers.Length);
				for (int i = 0; i < devices.Length; i++)
				{
					Array.Clear(devices[i].Output, 0, devices[i].Output.Length);
					Array.Clear(devices[i].AOutput, 0, devices[i].AOutput.Length);
				}
				keys.Clear();
				clock.Reset();
				clock.Start();
			}
		}
		/// <summary>
		/// No grafcet runs, so no step is active.
		/// </summary>
		public bool GrafcetStepStatus(string name)
		{
			return false;
		}
	}
}
