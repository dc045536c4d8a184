/*
 * Drives a digital-only board through one parallel port by reading and writing raw I/O registers.
 * OpenDriver must run first: it allocates the input and output arrays and picks the base address
 * from the stored settings. After that, the host reads inputs from the port at base + 1 into
 * entrada and writes saida as one byte to the base port. Configure shows ConfigFrm, and its OK
 * handler raises ConfigChanged with a settings list whose index 4 is the port that OpenDriver
 * reads back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Lorrerix;

namespace Lorrerix.ExternalDriver
{
    public class ParallelPort : IExternalDriver
    {
        /// <summary>
        /// Input states filled by ReadAllDigitalInputs. OpenDriver allocates 8 slots, but only
        /// indexes 0 to 4 are ever written.
        /// </summary>
        bool[] entrada;

        /// <summary>
        /// Output states, where index i maps to bit i of the byte written to the base port.
        /// </summary>
        bool[] saida;

        // Number of Driver
        int driverNumber;
        
        /// <summary>
        /// Base port address in decimal, either 888 or 632. Inputs are read from the next address.
        /// </summary>
        int porta;
        /// <summary>
        /// Kept in a field so the click handler can read the radio buttons and close the same
        /// dialog instance.
        /// </summary>
        ConfigFrm ufrm;

        public ParallelPort()
        {

        }
        #region IExternalDriver Members

        public event EventHandler ConfigChanged;

        public bool AnalogicDevice
        {
            get { return false; }
        }

        public float[] AnalogicInputs()
        {
           // Nothing to return, this class doesn't support analog
            return null;
        }

        public float[] AnalogicOutputs()
        {
            // Nothing to return, this class doesn't support analog
            return null;
        }

        public void AnalogicOutputs(float[] value)
        {
            // Nothing to do here, this class doesn't support analog
        }

        public string Category
        {
            get
            {
                return "Custom Board Teste PDV";
            }
        }

        /// <summary>
        /// A new dialog is built on each call. Any porta other than 888 preselects the second
        /// address. ShowDialog blocks until button1_Click closes the form.
        /// </summary>
        public void Configure()
        {
            ufrm = new ConfigFrm();
            ufrm.button1.Click += new EventHandler(button1_Click);
            ufrm.Tag = this.driverNumber;
            ufrm.Text = "Parallel port config (" + this.driverNumber.ToString();
            if (this.porta == 888)
            {
                ufrm.radioButton1.Checked = true;
                ufrm.radioButton2.Checked = false;
            }
            else
            {
                ufrm.radioButton1.Checked = false;
                ufrm.radioButton2.Checked = true;
            }
            ufrm.ShowDialog();
        }

        /// <summary>
        /// Maps the checked radio button back to a port address, for example radioButton1 gives
        /// 888, then publishes the new settings.
        /// </summary>
        void button1_Click(object sender, EventArgs e)
        {
            // Salva configuração
            if (ufrm.radioButton1.Checked)
            {
                this.porta = 888;
            }
            else
            {
                this.porta = 632;
            }
            ufrm.Close();
            ufrm.Dispose();
            // Only index 4 carries live data, the chosen port. OpenDriver reads it back from that
            // position, so the order of these entries must be kept.
            ArrayList toStore = new ArrayList();
            toStore.Add(5);
            toStore.Add(8);
            toStore.Add(9);
            toStore.Add(9);
            toStore.Add(this.porta);
            this.ConfigChanged(toStore, e);
        }

        public string Description
        {
            get { return "Teste do PDV"; }
        }

        public bool DigitalDevice
        {
            get { return true; }
        }

        public bool[] DigitalInputs()
        {
            return this.entrada;
        }

        public bool[] DigitalOutputs()
        {
            return this.saida;
        }

        /// <summary>
        /// Stores the caller's array itself. WriteAllDigitalOutputs later reads 8 elements from it,
        /// so it needs at least that many.
        /// </summary>
        public void DigitalOutputs(bool[] value)
        {
            this.saida = value;
        }

        public void Finish()
        {
            
        }

        public string IdValue
        {
            get { return string.Empty; }
        }

        public System.Drawing.Icon ImageCategory
        {
            get { return ResourceStrings.GetIcon(); }
        }

        public System.Drawing.Icon ImageDriver
        {
            get { return ResourceStrings.GetIcon(); }
        }

        public void Init()
        {
            
        }

        public string MessageStatus
        {
            get { return "teste"; }
        }

        public string Name
        {
            get { return "Blank Driver"; }
        }

        /// <summary>
        /// If args has no index 4, or that entry is not a boxed int, the cast or index throws and
        /// the catch falls back to 888. Reads and writes before this call would find null arrays.
        /// </summary>
        public void OpenDriver(int driverNumber, ArrayList args)
        {
            this.driverNumber = driverNumber;
            entrada = new bool[8];
            saida = new bool[8];
            if (args != null)
            {
                try
                {
                    this.porta = (int)args[4];
                }
                catch
                {
                    this.porta = 888;
                }
            }
            else
            {
                this.porta = 888;
            }
        }

        private bool IsNumeric(string val)
        {
            bool isNumericKey;
            double decimalValue;
            isNumericKey = double.TryParse(
                val,
                System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo,
                out decimalValue);
            return isNumericKey;
        }

        public void PLCStatus(bool status)
        {
            
        }

        public void ReadAllAnalogicInputs()
        {
            // Nothing to read, this class doesn't support analog
        }

        public void ReadAllDigitalInputs()
        {
            // Read ALL inputs from the device
            int Val = ParallelPortNative.Inp32(this.porta + 1);
            // Takes bits 3 to 7 of the status byte into entrada[0..4]. Example: Val = 88 (64+16+8)
            // sets bits 3, 4 and 6, so the masks 8, 16, 32, 64 and 128 give true, true, false,
            // true, false.
            for (int i = 0; i < 5; i++)
            {
                int twoVal = (int)Math.Pow(2, i + 3);
                int resu = Val & twoVal;
                entrada[i] = resu == twoVal;
            }
            // Only the first four inputs are inverted, while input 4 (bit 7) keeps its raw value.
            // In the example, entrada[0..3] becomes false, false, true, false.
            for (int i = 0; i < 4; i++)
            {
                entrada[i] = !entrada[i];
            }
        }

        public bool Ready { get { return true; } }

        public void ResetAnalogicOutputs()
        {
            // Nothing to reset, this class doesn't support analog
        }

        // Reset all outputs
        public void ResetDigitalOutputs()
        {
            // Clears the cached states and the port together so DigitalOutputs() matches the
            // hardware afterwards.
            for (int i = 0; i < 8; i++)
            {
                saida[i] = false;
            }
            ParallelPortNative.Out32(this.porta, 0);
        }

        public int TotalAnalogicInputsNumber
        {
            get { return 0; }
        }

        public int TotalAnalogicsOutputNumber
        {
            get { return 0; }
        }

        // Number of Digital Input
        public int TotalDigitalInputsNumber
        {
            get { return 5; }
        }

        // Number of Digital output
        public int TotalDigitalOutputsNumber
        {
            get { return 8; }
        }

        public void WriteAllAnalogicOutputs()
        {
            // Nothing to write, this class doesn't support analog
        }

        public void WriteAllDigitalOutputs()
        {
            // Write ALL outputs params to the device
            int valor = 0;
            // Packs the 8 states into a byte. For example, saida[0] and saida[2] true gives 1 + 4
            // = 5.
            for (int i = 0; i < 8; i++)
            {
                if (saida[i])
                {
                    valor += (int)Math.Pow(2, i);
                }
            }
            ParallelPortNative.Out32(this.porta, valor);
        }

        #endregion
    }
}
