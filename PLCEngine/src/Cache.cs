/*
 * Keeps one shared access point that forwards every PLC operation to an IComm implementation held
 * in a static field. Attach must run before any other member is used, because each instance method
 * dereferences Observer directly; with no observer attached, a call throws NullReferenceException.
 * GetInstance creates the single Cache lazily and the instance stores no data of its own, so all
 * state lives in the attached observer.
 */
using InterCode;

namespace Lorrerix.PLCEngine
{
	public class Cache
	{
		/// <summary>
		/// Created by the first GetInstance call and reused after that; the private constructor
		/// stops other code from making more instances.
		/// </summary>
		private static Cache instance;

		/// <summary>
		/// Static and public, so every Cache reference shares it, and code can assign it directly
		/// without going through Attach.
		/// </summary>
		public static IComm Observer;
        
		private Cache()
		{
		}
		/// <summary>
		/// Overwrites any observer attached earlier, so every later call from any caller goes to
		/// the new target.
		/// </summary>
		public static void Attach(IComm observer)
		{
			Cache.Observer = observer;
		}
		public static Cache GetInstance()
		{
			// Only the first call finds null here; every later call returns that same object.
			if (Cache.instance == null)
			{
				Cache.instance = new Cache();
			}
			return Cache.instance;
		}
		public void Connect()
		{
			Cache.Observer.Connect();
		}
		public void Disconnect()
		{
			Cache.Observer.Disconnect();
		}
		/// <summary>
		/// Each member from here down passes its arguments and result through unchanged, with no
		/// checks or conversion.
		/// </summary>
		public WorkMode ReadWorkMode()
		{
			return Cache.Observer.ReadWorkMode();
		}
		public void SetWorkMode(WorkMode workMode)
		{
			Cache.Observer.SetWorkMode(workMode);
		}
		public string ProgramName()
		{
			return Cache.Observer.ProgramName();
		}
		public object ReadDB(int num, int elem)
		{
			return Cache.Observer.ReadDB(num, elem);
		}
		public void WriteDB(int num, int elem, object value)
		{
			Cache.Observer.WriteDB(num, elem, value);
		}
		public bool varBool(int n)
		{
			return Cache.Observer.varbool(n);
		}
		public int varInt(int n)
		{
			return Cache.Observer.varint(n);
		}
		public long varLong(int n)
		{
			return Cache.Observer.varlong(n);
		}
		public float varFloat(int n)
		{
			return Cache.Observer.varfloat(n);
		}
		public double varDouble(int n)
		{
			return Cache.Observer.vardouble(n);
		}
		public string varString(int n)
		{
			return Cache.Observer.varstring(n);
		}
		public long varCNT(int n)
		{
			return Cache.Observer.varcnt(n);
		}
		public bool varTMR(int n)
		{
			return Cache.Observer.vartmr(n);
		}
		public long mSecsEllapsed()
		{
			return Cache.Observer.mSecsEllapsed();
		}
		public bool varInp(int dev, int n)
		{
			return Cache.Observer.varInp(dev, n);
		}
		public bool varOut(int dev, int n)
		{
			return Cache.Observer.varOut(dev, n);
		}
		public float varAInp(int dev, int n)
		{
			return Cache.Observer.varAInp(dev, n);
		}
		public float varAOut(int dev, int n)
		{
			return Cache.Observer.varAOut(dev, n);
		}
		public bool varTrue()
		{
			return Cache.Observer.varTrue();
		}
		public bool varFalse()
		{
			return Cache.Observer.varFalse();
		}
		public ProgramData SendProgram()
		{
			return Cache.Observer.SendProgram();
		}
		public void ReceiveProgram(ProgramData pd)
		{
			Cache.Observer.ReceiveProgram(pd);
		}
		/// <summary>
		/// The int and char overloads are chosen by the static type of the argument, and each
		/// forwards its value exactly as received.
		/// </summary>
		public bool Key(int key)
		{
			return Cache.Observer.Key(key);
		}
		public bool Key(char key)
		{
			return Cache.Observer.Key(key);
		}
		public void ForceOut(int n1, int n2, int n3, bool v, bool force)
		{
			Cache.Observer.ForceOut(n1, n2, n3, v, force);
		}
		public void ForceAOut(int n1, int n2, int n3, float v)
		{
			Cache.Observer.ForceAOut(n1, n2, n3, v);
		}
		public void ForceBoolVar(int n, bool v, bool force)
		{
			Cache.Observer.ForceBoolVar(n, v, force);
		}
		public void ForceIntVar(int n, int v)
		{
			Cache.Observer.ForceIntVar(n, v);
		}
		public void ForceLongVar(int n, long v)
		{
			Cache.Observer.ForceLongVar(n, v);
		}
		public void ForceFloatVar(int n, float v)
		{
			Cache.Observer.ForceFloatVar(n, v);
		}
		public void ForceDoubleVar(int n, double v)
		{
			Cache.Observer.ForceDoubleVar(n, v);
		}
		public void ForceStringVar(int n, string v)
		{
			Cache.Observer.ForceStringVar(n, v);
		}
		public void Reset()
		{
			Cache.Observer.Reset();
		}
		public bool GrafcetStepStatus(string name)
		{
			return Cache.Observer.GrafcetStepStatus(name);
		}
	}
}
