/*
 * Adapts Client to IExternalDriver as a digital-only device whose pins travel eight to a byte.
 * OpenDriver sets the counts and endpoint from saved arguments and allocates the pin arrays. Init
 * then builds the buffers and connects. ReadAllDigitalInputs unpacks the client's receive buffer
 * into pinsIn, and WriteAllDigitalOutputs packs pinsOut and sends it. Configure shows ConfigFrm,
 * and its apply handler raises ConfigChanged with the same argument layout OpenDriver reads.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Lorrerix.ExternalDriver
{
    public class TCPIPClient : IExternalDriver
    {
        #region Atributos
        /// <summary>
        /// Allocated in OpenDriver from the pin counts; DigitalOutputs(bool[]) replaces pinsOut
        /// with the caller's array.
        /// </summary>
        bool[] pinsIn;
        bool[] pinsOut;
        bool state;
        int indexDriver;

        int numPinsIn = 8;
        int numPinsOut = 8;
        string statusMessage = string.Empty;
        int port = 8080;

        string ip = "127.0.0.1";
        ConfigFrm dlg;

        Client client;
        byte[] byteData;
        /// <summary>
        /// 128 bytes hold up to 1024 outputs, the largest count the dialog allows.
        /// </summary>
        byte[] sendData;

        private event EventHandler configChanged;

        #endregion

        #region Métodos de Iterface
        public bool AnalogicDevice { get { return false; } }
        public float[] AnalogicInputs() { return null; }
        public float[] AnalogicOutputs() { return null; }
        public void AnalogicOutputs(float[] value) { }

        public string Category { get { return "Dispositivos de Rede"; } }
        public event EventHandler ConfigChanged { add { configChanged += value; } remove { configChanged -= value; } }
        #region Configurar
        public void Configure()
        {
            dlg = new ConfigFrm();
            dlg.Tag = indexDriver;

            dlg.addressTextBox.Text = ip;
            dlg.portTextBox.Text = port.ToString();
            dlg.inputsComboBox.Text = numPinsIn.ToString();
            dlg.outputsComboBox.Text = numPinsOut.ToString();

            // Values are stored only when the dialog's apply button is clicked.
            dlg.applyButton.Click += applyButton_Click;
            dlg.Show();
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            if (IsNumeric(dlg.inputsComboBox.Text))
            {
                numPinsIn = Int32.Parse(dlg.inputsComboBox.Text);
            }

            if (IsNumeric(dlg.outputsComboBox.Text))
            {
                numPinsOut = Int32.Parse(dlg.outputsComboBox.Text);
            }

            if (IsNumeric(dlg.portTextBox.Text))
            {
                port = Int32.Parse(dlg.portTextBox.Text);
            }

            // The address is taken as typed; it is first parsed when Client.Connect runs.
            ip = dlg.addressTextBox.Text;

            // An out-of-range count falls back to 8, for example 2000 becomes 8.
            if (numPinsIn < 0 || numPinsIn > 1024) numPinsIn = 8;
            if (numPinsOut < 0 || numPinsOut > 1024) numPinsOut = 8;

            dlg.Close();
            dlg.Dispose();

            // Layout: 0 and 1 are the pin counts, 2 and 3 are zeros that OpenDriver skips, 4 is
            // the IP and 5 the port. The list is passed as the event's sender.
            ArrayList args = new ArrayList();
            args.Add(numPinsIn);
            args.Add(numPinsOut);
            args.Add(0);
            args.Add(0);
            args.Add(ip);
            args.Add(port);
            configChanged.Invoke(args, e);
        }

        private bool IsNumeric(string st)
        {
            int retNum;
            // The same test as the Int32.Parse that follows it, so "16.5" or "8,080" keeps the
            // previous value.
            return Int32.TryParse(st, out retNum);
        }
        #endregion

        public string Description { get { return "Dispositivo Conectado à Rede por Protocolo"; } }

        public bool DigitalDevice { get { return true; } }
        public bool[] DigitalInputs() { return pinsIn; }
        public bool[] DigitalOutputs() { return pinsOut; }
        public void DigitalOutputs(bool[] value) { pinsOut = value; }
        #region Finalizar
        public void Finish()
        {
            client.Close();
        }
        #endregion
        public string IdValue { get { return string.Empty; } }
        public Icon ImageCategory { get { return StringResources.lorrerixIcon_64x64(); } }
        public Icon ImageDriver { get { return StringResources.lorrerixIcon_64x64(); } }
        #region Inicializar
        public void Init()
        {
            byteData = new byte[128];
            sendData = new byte[128];

            client = new Client(ip, port);
            client.Connect();
        }
        #endregion
        #region Mensagens de Comunicação
        public string MessageStatus
        {
            get
            {
                if (client != null) statusMessage = client.Status;
                else statusMessage = "Inoperante";

                return statusMessage;
            }
        }
        #endregion
        public string Name { get { return "TCP IP Client"; } }
        #region Abrir Driver
        public void OpenDriver(int driverNumber, ArrayList args)
        {
            indexDriver = driverNumber;

            if (args != null)
            {
                try
                {
                    // A short list or a wrong type throws, and the catch resets all four values
                    // together, even ones already assigned.
                    numPinsIn = (int)args[0];
                    numPinsOut = (int)args[1];

                    ip = (string)args[4];
                    port = (int)args[5];
                }
                catch
                {
                    ip = "127.0.0.1";
                    port = 8080;
                    numPinsIn = 8;
                    numPinsOut = 8;
                }
            }

            // The arrays exist only after this call, so reads, writes and ResetDigitalOutputs
            // depend on OpenDriver running first.
            pinsIn = new bool[numPinsIn];
            pinsOut = new bool[numPinsOut];
        }
        #endregion
        public void PLCStatus(bool status) { }
        public void ReadAllAnalogicInputs() { }
        public void ReadAllDigitalInputs()
        {
            // While not connected, pinsIn keeps its previous values.
            if (client.conected == false) return;

            int val;
            int mod;
            int cnt = 0;

            byteData = client.Message;

            // Bit j of byte i goes to pin i*8+j, lowest bit first. For example, byte 0 = 5 sets
            // pins 0 and 2 true and pin 1 false.
            for (int i = 0; i < numPinsIn / 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // The mask runs 1, 2, 4 … 128; a pin is true only when its bit is set.
                    mod = (int)Math.Pow(2.0, j);
                    val = byteData[i] & mod;
                    pinsIn[cnt] = val == mod ? true : false; cnt++;
                }
            }
        }
        public bool Ready
        {
            get
            {
                // False until Init has created the client.
                if (client != null) state = client.conected;
                else state = false;

                return state;
            }
        }
        #region Resetar
        public void ResetAnalogicOutputs() { }
        public void ResetDigitalOutputs()
        {
            if (numPinsOut > 0)
            {
                // This clears only the array; the device sees the change on the next
                // WriteAllDigitalOutputs.
                for (int i = 0; i < numPinsOut; i++)
                {
                    pinsOut[i] = false;
                }
            }
        }
        #endregion
        public int TotalAnalogicInputsNumber { get { return 0; } }
        public int TotalAnalogicsOutputNumber { get { return 0; } }
        public int TotalDigitalInputsNumber { get { return numPinsIn; } }
        public int TotalDigitalOutputsNumber { get { return numPinsOut; } }
        public void WriteAllAnalogicOutputs() { }
        public void WriteAllDigitalOutputs()
        {
            if (client.conected == false) return;

            int j = 0;
            byte mod = 0;
            // This is the inverse of the input unpacking: pin k of each group adds 2^k. For
            // example, pins 0 and 3 true give byte 1+8 = 9.
            for (int i = 0; i < numPinsOut / 8; i++)
            {
                mod = 0;
                for (int k = 0; k < 8; k++)
                {
                    if (pinsOut[j])
                        mod += (byte)(Math.Pow(2.0, k));
                    j++;
                }
                sendData[i] = mod;
            }
            // The whole 128-byte array is sent each time; bytes past numPinsOut/8 stay zero from
            // Init.
            client.SendMessage(sendData);
        }
        #endregion
    }
}
