/*
 * Declares the engine's three working modes and the connection interface a communicator
 * implements. The interface covers connecting, reading and setting the mode, reading and forcing
 * variables, inputs and outputs, and exchanging the program as ProgramData from InterCode.
 */
using InterCode;

namespace Lorrerix.PLCEngine
{
	/// <summary>
	/// The PLC engine's working state, as Cache forwards to it.
	/// </summary>
	public enum WorkMode
	{
		IDLE,
		RUN,
		STOP
	}

	/// <summary>
	/// The connection attached with Cache.Attach: every call of CommUtils ends here.
	/// </summary>
	public interface IComm
	{
		void Connect();
		void Disconnect();
		WorkMode ReadWorkMode();
		void SetWorkMode(WorkMode workMode);
		string ProgramName();
		object ReadDB(int num, int elem);
		void WriteDB(int num, int elem, object value);
		bool varbool(int n);
		int varint(int n);
		long varlong(int n);
		float varfloat(int n);
		double vardouble(int n);
		string varstring(int n);
		long varcnt(int n);
		bool vartmr(int n);
		long mSecsEllapsed();
		bool varInp(int dev, int n);
		bool varOut(int dev, int n);
		float varAInp(int dev, int n);
		float varAOut(int dev, int n);
		bool varTrue();
		bool varFalse();
		ProgramData SendProgram();
		void ReceiveProgram(ProgramData pd);
		/// <summary>
		/// Key has int and char overloads, so a call with a char literal binds to the char one.
		/// </summary>
		bool Key(int key);
		bool Key(char key);
		void ForceOut(int n1, int n2, int n3, bool v, bool force);
		void ForceAOut(int n1, int n2, int n3, float v);
		void ForceBoolVar(int n, bool v, bool force);
		void ForceIntVar(int n, int v);
		void ForceLongVar(int n, long v);
		void ForceFloatVar(int n, float v);
		void ForceDoubleVar(int n, double v);
		void ForceStringVar(int n, string v);
		void Reset();
		bool GrafcetStepStatus(string name);
	}
}
