/*
 * Defines a project's data model and a few helpers. ProgramData gathers every part of a project:
 * code tables, ladder, block and step diagrams, data blocks, driver settings, HMI screens and
 * window geometry. SaveProgramData writes the whole graph to one file with BinaryFormatter, so
 * every nested type is marked Serializable. CallerVerifier's static constructor runs once, on
 * first use of the class. It inspects the method that triggered it, records a CallerFlags value
 * and folds a matching constant into a shared seed. The class also holds a little-endian byte
 * reader and an int-to-string hash map. The interfaces fix the calls exchanged between a host, an
 * HMI and a loaded script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;


internal static partial class CallerVerifier
{
    /// <summary>
    /// Set once by the static constructor to exactly one of the four CallerFlags values, chosen by
    /// where the triggering caller lives.
    /// </summary>
    private static CallerFlags flags;
    private static ByteStreamReader reader;
    private static IntStringMap strings;
    private static byte[] encodedData;
    private static int dataOffset;
    private static byte[] keyBytes;
    private static short marker;
    /// <summary>
    /// Starts at zero, so after the static constructor it equals the final mix value.
    /// </summary>
    private static int seed;
    private static int position;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static CallerVerifier()
    {
        int baseValue = 603823151;
        int delta = 553355194 - baseValue;
        // Capacity 1 yields the minimum table of 16 buckets (see IntStringMap's sizing
        // constructor).
        strings = new IntStringMap(1);

        // Skipping one frame leaves this constructor out, so frame 0 belongs to whatever code
        // caused the type to initialise. GetFrame returns null when there is no such frame.
        StackFrame frame = new StackTrace(1, false).GetFrame(0);
        // mix is built only from fixed constants and the two locals above, then altered by the
        // branches below. The value therefore depends only on which path runs.
        int mix = -~~-(-~-~~((239644609 ^ baseValue) + delta)) ^ -~~-~-~-~(239151571 - baseValue - delta);
        MethodBase method = frame == null ? null : frame.GetMethod();
        if (frame != null)
        {
            // Applied only when a caller frame exists, so a missing frame gives a different mix
            // even before the type checks.
            mix ^= -~-~-~~-~(-306294949 + baseValue ^ delta);
        }

        // Null both when there is no frame and when the method has no declaring type. Both cases
        // land in the NoCaller branch below.
        Type callerType = ((object)method) == null ? null : method.DeclaringType;
        // The tests run in order: the RuntimeMethodHandle type first, then a missing type, then a
        // foreign assembly; anything left is this assembly. Each branch XORs its own constant, so
        // the resulting seed differs per case.
        if (((object)callerType) == typeof(System.RuntimeMethodHandle))
        {
            flags |= CallerFlags.RuntimeHandle;
            mix ^= 654291915 - baseValue + delta;
        }
        else if (((object)callerType) == null)
        {
            mix ^= -~~-~-~-~(553588963 ^ baseValue ^ delta);
            flags |= CallerFlags.NoCaller;
        }
        else if (((object)callerType.Assembly) != ((object)typeof(CallerVerifier).Assembly))
        {
            mix ^= baseValue + 170847023 + delta;
            flags |= CallerFlags.ForeignAssembly;
        }
        else
        {
            mix ^= -~~-~-~-~(553637309 ^ baseValue ^ delta);
            flags |= CallerFlags.OwnAssembly;
        }

        seed = mix + seed;
    }

    /// <summary>
    /// Reads little-endian integers and raw bytes from a stream it takes ownership of. CloseStream
    /// closes that stream and drops the buffer, after which every read fails.
    /// </summary>
    private sealed class ByteStreamReader
    {
        private Stream stream;
        /// <summary>
        /// Four bytes is enough for the widest read, ReadInt32. FillBuffer always writes from index
        /// 0.
        /// </summary>
        private byte[] buffer;
        public ByteStreamReader(Stream source)
        {
            this.stream = source;
            this.buffer = new byte[4];
        }

        public Stream BaseStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.FillBuffer(2);
            // Little-endian: bytes 0x34, 0x12 give 0x1234. The cast to short keeps the sign, so
            // 0xFF, 0xFF gives -1.
            return (short)((int)this.buffer[0] | ((int)this.buffer[1]) << 8);
        }

        public int ReadInt32()
        {
            // Byte 3 shifted by 24 lands in the sign bit, so a top byte of 0x80 or more gives a
            // negative int.
            this.FillBuffer(4);
            return (int)this.buffer[0] | ((int)this.buffer[1]) << 8 | ((int)this.buffer[2]) << 16 | ((int)this.buffer[3]) << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Unlike ReadBytes, a short stream is an error here. The loop keeps calling Read until
        /// exactly count bytes are in the buffer and throws EndOfStreamException if Read returns 0
        /// first.
        /// </summary>
        private void FillBuffer(int count)
        {
            int total = 0;
            int read = 0;
            // Single bytes go through ReadByte, which signals end of stream with -1 rather than 0.
            if (count == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }

                this.buffer[0] = (byte)read;
                return;
            }

            do
            {
                read = this.stream.Read(this.buffer, total, count - total);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }

                total += read;
            }
            while (total < count);
        }

        public void CloseStream()
        {
            // The field is cleared before Close runs, so the reader no longer holds the stream
            // even if Close throws. A second call finds null and does nothing.
            Stream current = this.stream;
            this.stream = null;
            if (current != null)
            {
                current.Close();
            }

            this.buffer = null;
        }

        /// <summary>
        /// Returns up to count bytes. When the stream ends early, the result is trimmed to what was
        /// read instead of throwing. Example: asking for 10 with 6 left returns a 6-byte array. A
        /// count of 0 returns an empty array after one Read call.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0) throw new ArgumentOutOfRangeException();
            byte[] result = new byte[count];
            int total = 0;
            do
            {
                // count is decremented after each read, so it always holds the bytes still wanted.
                // The offset total keeps each chunk after the previous one.
                int read = this.stream.Read(result, total, count);
                if (read == 0)
                {
                    break;
                }

                total += read;
                count -= read;
            }
            while (count > 0);
            if (total != result.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(result, 0, trimmed, 0, total);
                result = trimmed;
            }

            return result;
        }
    }

    /// <summary>
    /// Open-addressing hash map from int to string with linear probing. A null Value marks a free
    /// slot, so a string is found by probing from key &amp; (length - 1) until the key or a free
    /// slot turns up. The table length is always a power of two, so the mask gives a valid slot
    /// even for negative keys.
    /// </summary>
    [DefaultMember("Item")]
    internal sealed class IntStringMap
    {
        private Bucket[] buckets;
        private int count;
        public IntStringMap()
        {
            this.buckets = new Bucket[16];
        }

        /// <summary>
        /// Picks the smallest power of two, at least 16, that is not less than twice the capacity.
        /// Capacity 20 doubles to 40, and 16 doubles to 32 then 64, giving 64 slots. If doubling
        /// overflows to a negative number, the loop stops and the size falls back to 16.
        /// </summary>
        public IntStringMap(int capacity)
        {
            int size = 16;
            capacity <<= 1;
            for (; size < capacity && size > 0; size <<= 1)
            {
            }

            if (size < 0) size = 16;
            this.buckets = new Bucket[size];
        }

        public int Count()
        {
            return this.count;
        }

        /// <summary>
        /// Doubles the table and reinserts each occupied bucket at key &amp; (newLength - 1),
        /// probing linearly past collisions. count is recomputed from the buckets moved. If the
        /// doubled length overflows, the table is left as it is.
        /// </summary>
        private void Grow()
        {
            Bucket[] oldBuckets = this.buckets;
            int oldLength = oldBuckets.Length;
            int newLength = oldLength * 2;
            if (newLength <= 0)
            {
                return;
            }

            Bucket[] newBuckets = new Bucket[newLength];
            int used = 0;
            for (int i = 0; i < oldLength; i++)
            {
                string value = oldBuckets[i].Value;
                if (value != null)
                {
                    int key = oldBuckets[i].Key;
                    int slot = key & (newLength - 1);
                    for (; ; )
                    {
                        if (newBuckets[slot].Value == null)
                        {
                            newBuckets[slot].Value = value;
                            newBuckets[slot].Key = key;
                            used++;
                            break;
                        }

                        slot++;
                        if (slot >= newLength)
                        {
                            slot = 0;
                        }
                    }
                }
            }

            this.buckets = newBuckets;
            this.count = used;
        }

        public string Get(int key)
        {
            Bucket[] table = this.buckets;
            int length = table.Length;
            // Probing stops on a matching key or a free slot. Set grows the table once more than
            // half the slots are used, so a free slot is normally reached. A missing key returns
            // null.
            int slot = key & (length - 1);
            string result = null;
            for (; ; )
            {
                if (table[slot].Key == key)
                {
                    result = table[slot].Value;
                    break;
                }

                if (table[slot].Value == null)
                {
                    break;
                }

                slot++;
                if (slot >= length)
                {
                    slot = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites the value of an existing key or takes the first free slot on the probe path.
        /// Only a new slot raises count. With 16 slots the limit is 8, so adding the ninth distinct
        /// key grows the table to 32.
        /// </summary>
        public void Set(int key, string value)
        {
            Bucket[] table = this.buckets;
            int length = table.Length;
            int limit = length >> 1;
            int slot = key & (length - 1);
            for (; ; )
            {
                int existing = table[slot].Key;
                bool empty = table[slot].Value == null;
                if (existing == key || empty)
                {
                    table[slot].Value = value;
                    if (empty)
                    {
                        table[slot].Key = key;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Grow();
                        }
                    }

                    return;
                }

                slot++;
                if (slot >= length)
                {
                    slot = 0;
                }
            }
        }

        /// <summary>
        /// A slot whose Value is null counts as empty whatever its Key holds.
        /// </summary>
        internal struct Bucket
        {
            public int Key;
            public string Value;
        }
    }
}


namespace InterCode
{
    /// <summary>
    /// All fields are public and saved by BinaryFormatter, which records field names and types.
    /// Renaming, retyping or removing a field therefore affects files already written. The nested
    /// structs and the classes they reference must stay Serializable.
    /// </summary>
    [Serializable()]
    public class ProgramData
    {
        /// <summary>
        /// Creates each collection empty, with globalArea set to an empty string. OnLineOutVars is
        /// the only collection not assigned here and stays null until set elsewhere.
        /// </summary>
        public ProgramData()
        {
            this.InitCodes = new Dictionary<string, int>();
            this.MainCodes = new Dictionary<string, int>();
            this.FunctsCodes = new Dictionary<string, int>();
            this.FunctsParams = new Dictionary<string, string>();
            this.VariablesInfo = new Dictionary<string, string>();
            this.projectProperties = new Dictionary<int, string>();
            this.Sequences = new List<string>();
            this.Drivers = new List<string>();
            this.DriversData = new Dictionary<int, ArrayList>();
            this.DriversEn = new List<bool>();
            this.DataBlocks = new List<DataBlock>();
            this.ScriptInitCodes = new Dictionary<string, string>();
            this.ScriptMainCodes = new Dictionary<string, string>();
            this.ScriptFunCodes = new Dictionary<string, string>();
            this.LadderInitCodes = new Dictionary<string, List<LadderBlock>>();
            this.LadderMainCodes = new Dictionary<string, List<LadderBlock>>();
            this.LadderFunCodes = new Dictionary<string, List<LadderBlock>>();
            this.LBlocksInit = new Dictionary<string, List<LBlocks>>();
            this.LBlocksMain = new Dictionary<string, List<LBlocks>>();
            this.LBlocksFun = new Dictionary<string, List<LBlocks>>();
            this.GrafcetMain = new Dictionary<string, List<Grafcet>>();
            this.GrafcetFun = new Dictionary<string, List<Grafcet>>();
            this.GrafcetList = new Dictionary<string, List<string>>();
            this.GrafcetListLng = new Dictionary<string, List<int>>();
            this.OnLineVars = new Dictionary<string, int>();
            this.Plugins = new List<string>();
            this.globalArea = string.Empty;
            this.HMIScreens = new Dictionary<string, List<HMICtr>>();
            this.varCNT = new Dictionary<string, int>();
            this.varTMR = new Dictionary<string, int>();
            this.FunctsPass = new Dictionary<string, string>();
        }

        public Dictionary<string, int> InitCodes;
        public Dictionary<string, int> MainCodes;
        public Dictionary<string, int> FunctsCodes;
        public Dictionary<string, string> FunctsParams;
        public Dictionary<string, string> VariablesInfo;
        public List<string> Sequences;
        public bool Maximixed = true;
        public string source;
        public string globalArea;
        public List<string> Drivers;
        public Dictionary<int, ArrayList> DriversData;
        public List<bool> DriversEn;
        public List<DataBlock> DataBlocks;
        public Dictionary<string, string> ScriptInitCodes;
        public Dictionary<string, string> ScriptMainCodes;
        public Dictionary<string, string> ScriptFunCodes;
        public Dictionary<string, List<LadderBlock>> LadderInitCodes;
        public Dictionary<string, List<LadderBlock>> LadderMainCodes;
        public Dictionary<string, List<LadderBlock>> LadderFunCodes;
        public Dictionary<string, List<LBlocks>> LBlocksInit;
        public Dictionary<string, List<LBlocks>> LBlocksMain;
        public Dictionary<string, List<LBlocks>> LBlocksFun;
        public Dictionary<string, List<Grafcet>> GrafcetMain;
        public Dictionary<string, List<Grafcet>> GrafcetFun;
        public Dictionary<string, List<string>> GrafcetList;
        public Dictionary<string, List<int>> GrafcetListLng;
        public Dictionary<string, int> OnLineVars;
        public Dictionary<string, int> OnLineOutVars;
        public List<string> Plugins;
        public Dictionary<string, List<HMICtr>> HMIScreens;
        public int MainFrmWidth;
        public int MainFrmHeight;
        public int MainFrmTop;
        public int MainFrmLeft;
        public bool compiled = false;
        public Dictionary<string, int> varCNT;
        public Dictionary<string, int> varTMR;
        public Dictionary<int, string> projectProperties;
        public Dictionary<string, string> FunctsPass;
        /// <summary>
        /// Creates or overwrites the file and serialises this whole object graph into it. The
        /// finally block closes the stream even when serialisation throws. Any exception, including
        /// from opening the file, is shown in a message box rather than passed on, so the caller
        /// cannot detect a failed save.
        /// </summary>
        public void SaveProgramData(string fileName)
        {
            try
            {
                System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
                Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                try
                {
                    formatter.Serialize(stream, this);
                }
                finally
                {
                    stream.Close();
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CallerVerifier.aa(612412901));
            }
        }

        /// <summary>
        /// Adds or replaces a property. Dictionary.Add throws on a duplicate key, and the catch
        /// then removes the old entry and adds the new one. Example: with id 3 already mapped to
        /// "a", ChangeProperties(3, "b") leaves 3 mapped to "b".
        /// </summary>
        public void ChangeProperties(int id, string value)
        {
            try
            {
                this.projectProperties.Add(id, value);
            }
            catch
            {
                this.projectProperties.Remove(id);
                this.projectProperties.Add(id, value);
            }
        }

        [Serializable()]
        public struct LadderBlock
        {
            public int type;
            public string desc;
            public int conex;
            public string operation;
            public int col, row;
            public bool opened;
            /// <summary>
            /// Nested list of the same struct type, so a block can hold a tree of children. It is
            /// null unless assigned.
            /// </summary>
            public List<LadderBlock> hijos;
            public string misc;
        }

        [Serializable()]
        public struct DataBlock
        {
            public string Name;
            public string Type;
            public int Lenght;
            public bool NonVolatil;
            public string[] values;
        }
    }

    [Serializable()]
    public class HMICtr
    {
        [Serializable()]
        public enum EventsType
        {
            None,
            CellContentClick,
            CheckedChanged,
            Click,
            DblClick,
            FormClosing,
            Global,
            KeyDown,
            Load,
            SelectedIndexChanged,
            Scroll,
            TextChanged,
            Tick
        }

        /// <summary>
        /// Only name, eventsCode and listaProp are set here. The other reference fields start null,
        /// apart from the strings given string.Empty defaults below.
        /// </summary>
        public HMICtr(string name)
        {
            this.name = name;
            eventsCode = new Dictionary<string, string>();
            listaProp = new ArrayList();
        }

        public string variable = string.Empty;
        public string text;
        public string variableValue = string.Empty;
        public Point location;
        public Size size;
        public string type;
        public string name;
        public Color backColor;
        public Color foreColor;
        public string fontName;
        public float fontSize;
        public FontStyle fontStyle;
        public Dictionary<string, string> eventsCode;
        public string image;
        public ContentAlignment textAlligment;
        //check
        public bool check;
        //combobox
        public string[] items;
        //datagridview
        public int rows;
        //form
        public string backgrounImage;
        public bool controlBox;
        public bool maximizeBox;
        public bool minimizeBox;
        /// <summary>
        /// Defaults that differ from the type's zero value: new controls start visible and with an
        /// interval of 100.
        /// </summary>
        public bool visible = true;
        public double opacity;
        public FormStartPosition startPos;
        public FormBorderStyle border;
        public FormWindowState state;
        public bool topMost;
        //numeric
        public int maximun;
        public int minimun;
        public int value;
        public BorderStyle borderStyle;
        //picturebox
        public ImageLayout imageLayout;
        public PictureBoxSizeMode sizeMode;
        //progressbar
        public ProgressBarStyle style;
        public int interval = 100;
        //textbox
        public bool multiline;
        public ScrollBars scrollBars;
        public bool enabled;
        //trackbar
        public int largeChange;
        public int smallChange;
        public int tickFreq;
        public Orientation orientation;
        public TickStyle tickstyle;
        //other
        public bool startUpPage;
        public ArrayList listaProp;
        public int order;
        //panel
        public AnchorStyles anchor;
        public DockStyle dock;
        public EventsType events;
    }

    [Serializable()]
    public class LBlocks
    {
        public string variable;
        public string operation;
        public int typ;
        public Point location;
        public int typSR;
        public bool trigger;

        /// <summary>
        /// The three connection fields start at -1 rather than 0, so an unset link can be told
        /// apart from index 0.
        /// </summary>
        public int connectOut = -1;
        public int connectIn1 = -1;
        public int connectIn2 = -1;
    }

    [Serializable()]
    public class Grafcet
    {
        public int typ;
        public int num;
        public Point location;
        public string text;
        /// <summary>
        /// Both connection lists are null until assigned, because the class has no constructor that
        /// creates them.
        /// </summary>
        public List<int> connectOut;
        public List<int> connectIn;
        public string secName;
        public int lang;
    }

    /// <summary>
    /// Static fields, so one Type/Data pair is shared by all code in the process. Each write
    /// replaces what the last caller stored.
    /// </summary>
    public static class LnkDat
    {
        public static string Type;
        public static string Data;
    }

    /// <summary>
    /// Being a struct, a new InterComm has every array null. Copies share the same arrays, because
    /// only the references are copied.
    /// </summary>
    public struct InterComm
    {
        public bool[] Input;
        public bool[] Output;
        public float[] AInput, AOutput;
        public bool[] InpTrigUp, InpTrigDown;
    }

    public interface IHMI
    {
        void ShowHMI(string name);
        object ReadVariable(string name);
        void WriteVariable(string name, object value);
        void ChartPoint(string varName, string chartName, bool legend, int chartType);
        void ChartPoint(string serieName, double value, string chartName, bool legend, int chartType);
        void ChartFIFO(string varName, int numElems, string chartName, bool legend, int chartType);
        void ChartPoints(string serieName, double[] values, string chartName, bool legend, int chartType);
        void ClearChart(string chartName);
        double KeyPad();
        string Keyboard();
        object ReadDB(int num, int element);
    }

    public interface IScript
    {
        /// <summary>
        /// Receives the host as Iinter, through which the script can call back for keys, keypads,
        /// plugins and stopping.
        /// </summary>
        void Initialize(Iinter Host);
        /// <summary>
        /// Takes an array of InterComm, one entry per device, whose arrays carry digital and analog
        /// input and output values.
        /// </summary>
        void InitInternalPLCEngine(InterComm[] devices);
        void InitDBs();
        void LoadVariablesReferences(Dictionary<string, int> vr);
        void Init();
        void Main();
        void Exit();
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
        bool Key(char key);
        bool Key(int key);
        void KeyPadRet(int varNum, double v);
        void KeyPadRetInt(int varNum, int v);
        void KeyPadRetLng(int varNum, long v);
        void KeyPadRetFlt(int varNum, float v);
        void KeyboardRet(int varNum, string v);
        void ForceOut(int n1, int n2, int n3, bool v, bool force);
        void ForceAOut(int n1, int n2, int n3, float v);
        void ForceBoolVar(int n, bool v, bool force);
        void ForceIntVar(int n, int v);
        void ForceLongVar(int n, long v);
        void ForceFloatVar(int n, float v);
        void ForceDoubleVar(int n, double v);
        void ForceStringVar(int n, string v);
        bool GrafcetStepStatus(string name);
        void CloseApp(string name);
    }

    public interface Iinter
    {
        bool Key(char key);
        bool Key(int key);
        void PlaySound(string file);
        void KeyPad(int varNum);
        void KeyPadInt(int varNum);
        void KeyPadLng(int varNum);
        void KeyPadFlt(int varNum);
        void Keyboard(int varNum);
        object Plugin(string plugName, string methodName, object[] parameters);
        void StopPLC();
        bool DriverStatus(int num);
        void CloseApp(string name);
    }
}
