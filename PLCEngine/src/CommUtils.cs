/*
 * Exposes the PLC operations through an object that derives from MarshalByRefObject, so it can be
 * called through a proxy from another application domain. Each method fetches the Cache singleton
 * and forwards its arguments and return value unchanged, which means the work is done by whichever
 * IComm observer is attached to Cache. Instances hold no state, so any number of them share that
 * one observer, and it must be attached before the first call.
 */
using InterCode;

namespace Lorrerix.PLCEngine
{
	/// <summary>
	/// Because of MarshalByRefObject, a remote caller works on this object in place rather than on
	/// a serialized copy.
	/// </summary>
	public class CommUtils : System.MarshalByRefObject
	{
		/// <summary>
		/// Creating an instance does not touch Cache, so construction is valid even before an
		/// observer is attached.
		/// </summary>
		public CommUtils()
		{
		}
		public void Connect()
		{
			// GetInstance is called anew in every method instead of being stored, so each call
			// reaches the current singleton and whichever observer is attached at that moment.
			Cache.GetInstance().Connect();
		}
		public void Disconnect()
		{
			Cache.GetInstance().Disconnect();
		}
		public void SetWorkMode(WorkMode wm)
		{
			Cache.GetInstance().SetWorkMode(wm);
		}
		public WorkMode ReadWorkMode()
		{
			return Cache.GetInstance().ReadWorkMode();
		}
		public string ProgramName()
		{
			return Cache.GetInstance().ProgramName();
		}
		public object ReadDB(int num, int elem)
		{
			return Cache.GetInstance().ReadDB(num, elem);
		}
		public void WriteDB(int num, int elem, object value)
		{
			Cache.GetInstance().WriteDB(num, elem, value);
		}
		public bool varBool(int n)
		{
			return Cache.GetInstance().varBool(n);
		}
		public int varInt(int n)
		{
			return Cache.GetInstance().varInt(n);
		}
		public long varLong(int n)
		{
			return Cache.GetInstance().varLong(n);
		}
		public float varFloat(int n)
		{
			return Cache.GetInstance().varFloat(n);
		}
		public double varDouble(int n)
		{
			return Cache.GetInstance().varDouble(n);
		}
		public string varString(int n)
		{
			return Cache.GetInstance().varString(n);
		}
		public long varCNT(int n)
		{
			return Cache.GetInstance().varCNT(n);
		}
		public bool varTMR(int n)
		{
			return Cache.GetInstance().varTMR(n);
		}
		public long mSecsEllapsed()
		{
			return Cache.GetInstance().mSecsEllapsed();
		}
		public bool varInp(int dev, int n)
		{
			return Cache.GetInstance().varInp(dev, n);
		}
		public bool varOut(int dev, int n)
		{
			return Cache.GetInstance().varOut(dev, n);
		}
		public float varAInp(int dev, int n)
		{
			return Cache.GetInstance().varAInp(dev, n);
		}
		public float varAOut(int dev, int n)
		{
			return Cache.GetInstance().varAOut(dev, n);
		}
		public bool varTrue()
		{
			return Cache.GetInstance().varTrue();
		}
		public bool varFalse()
		{
			return Cache.GetInstance().varFalse();
		}
		public ProgramData SendProgram()
		{
			return Cache.GetInstance().SendProgram();
		}
		public void ReceiveProgram(ProgramData pd)
		{
			Cache.GetInstance().ReceiveProgram(pd);
		}
		/// <summary>
		/// The overload is chosen by the caller's argument type; a char stays a char here rather
		/// than being converted to its code.
		/// </summary>
		public bool Key(int key)
		{
			return Cache.GetInstance().Key(key);
		}
		public bool Key(char key)
		{
			return Cache.GetInstance().Key(key);
		}
		public void ForceOut(int n1, int n2, int n3, bool v, bool force)
		{
			Cache.GetInstance().ForceOut(n1, n2, n3, v, force);
		}
		public void ForceAOut(int n1, int n2, int n3, float v)
		{
			Cache.GetInstance().ForceAOut(n1, n2, n3, v);
		}
		public void ForceBoolVar(int n, bool v, bool force)
		{
			Cache.GetInstance().ForceBoolVar(n, v, force);
		}
		public void ForceIntVar(int n, int v)
		{
			Cache.GetInstance().ForceIntVar(n, v);
		}
		public void ForceLongVar(int n, long v)
		{
			Cache.GetInstance().ForceLongVar(n, v);
		}
		public void ForceFloatVar(int n, float v)
		{
			Cache.GetInstance().ForceFloatVar(n, v);
		}
		public void ForceDoubleVar(int n, double v)
		{
			Cache.GetInstance().ForceDoubleVar(n, v);
		}
		public void ForceStringVar(int n, string v)
		{
			Cache.GetInstance().ForceStringVar(n, v);
		}
		public void Reset()
		{
			Cache.GetInstance().Reset();
		}
		/// <summary>
		/// Returns whatever the observer reports for this name; no lookup or validation happens at
		/// this layer.
		/// </summary>
		public bool GrafcetStepStatus(string name)
		{
			return Cache.GetInstance().GrafcetStepStatus(name);
		}
	}
}
