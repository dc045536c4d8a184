using System.Collections.Generic;
using InterCode;
using Lorrerix.PLCEngine;
using Xunit;

public class CommUtilsTests
{
    /// <summary>Records what reaches it and answers from that record.</summary>
    private class RecordingComm : IComm
    {
        public Dictionary<int, int> Ints = new Dictionary<int, int>();
        public WorkMode Mode = WorkMode.IDLE;
        public void Connect() { }
        public void Disconnect() { }
        public WorkMode ReadWorkMode() { return Mode; }
        public void SetWorkMode(WorkMode workMode) { Mode = workMode; }
        public string ProgramName() { return "p"; }
        public object ReadDB(int num, int elem) { return null; }
        public void WriteDB(int num, int elem, object value) { }
        public bool varbool(int n) { return false; }
        public int varint(int n) { return Ints[n]; }
        public long varlong(int n) { return 0; }
        public float varfloat(int n) { return 0; }
        public double vardouble(int n) { return 0; }
        public string varstring(int n) { return null; }
        public long varcnt(int n) { return 0; }
        public bool vartmr(int n) { return false; }
        public long mSecsEllapsed() { return 0; }
        public bool varInp(int dev, int n) { return false; }
        public bool varOut(int dev, int n) { return false; }
        public float varAInp(int dev, int n) { return 0; }
        public float varAOut(int dev, int n) { return 0; }
        public bool varTrue() { return true; }
        public bool varFalse() { return false; }
        public ProgramData SendProgram() { return null; }
        public void ReceiveProgram(ProgramData pd) { }
        public bool Key(int key) { return false; }
        public bool Key(char key) { return false; }
        public void ForceOut(int n1, int n2, int n3, bool v, bool force) { }
        public void ForceAOut(int n1, int n2, int n3, float v) { }
        public void ForceBoolVar(int n, bool v, bool force) { }
        public void ForceIntVar(int n, int v) { Ints[n] = v; }
        public void ForceLongVar(int n, long v) { }
        public void ForceFloatVar(int n, float v) { }
        public void ForceDoubleVar(int n, double v) { }
        public void ForceStringVar(int n, string v) { }
        public void Reset() { }
        public bool GrafcetStepStatus(string name) { return false; }
    }

    [Fact]
    public void CommUtilsForwardsToTheAttachedComm()
    {
        IComm before = Cache.Observer;
        RecordingComm comm = new RecordingComm();
        Cache.Attach(comm);
        try
        {
            CommUtils cu = new CommUtils();
            cu.ForceIntVar(3, 42);
            cu.SetWorkMode(WorkMode.RUN);
            Assert.Equal(42, cu.varInt(3));
            Assert.Equal(WorkMode.RUN, cu.ReadWorkMode());
        }
        finally
        {
            Cache.Attach(before);
        }
    }
}
