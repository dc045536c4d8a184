/*
 * SysaZa connects a USB digital I/O board with 15 inputs, 16 outputs and no analog channels to the
 * host's IExternalDriver contract. OpenDriver receives the driver number and saved settings, with
 * the serial number at index 4. Configure edits that serial number through configFrm and raises
 * ConfigChanged with the same list layout. Init opens the board through MpusbApi, the Read/Write
 * methods move data between the device and two bool arrays, and Finish closes it. Each read and
 * write to the board is skipped unless MpusbApi reports the device ready.
 */
namespace Lorrerix.ExternalDriver
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;

    public class SysaZa : IExternalDriver
    {

        #region GLOBAL VARIABLES

        /// <summary>
        /// Driver number from OpenDriver, narrowed to short. It is shown in the configuration
        /// window title and stored in its Tag.
        /// </summary>
        private short idxDriver;
        /// <summary>
        /// Created once in the constructor and kept for the driver's lifetime. Init opens its
        /// handles and Finish closes them.
        /// </summary>
        private MpusbApi _driver;
        /// <summary>
        /// A new form is assigned on each Configure call. btnClickHandler reads its text, then
        /// closes and disposes it.
        /// </summary>
        private configFrm frmConfig;

        // Bloque de registros
        private bool[] vDigitalInputs = new bool[15];
        /// <summary>
        /// Outputs 0 to 7 go to the first data byte and 8 to 15 to the second. The setter can
        /// replace this array with the caller's, so it must keep at least 16 entries.
        /// </summary>
        private bool[] vDigitalOutputs = new bool[16];
        /// <summary>
        /// Backing delegate for ConfigChanged. It stays null until a handler subscribes.
        /// </summary>
        private EventHandler ConfigChangedEvent;

        /// <summary>
        /// Board serial number passed to Connect. When empty, Connect matches by VID/PID alone and
        /// opens endpoint 0, and it only succeeds when exactly one board is counted.
        /// </summary>
        private string _sn = string.Empty;

        #endregion

        #region Constructor

        // ----------------------------------------------------------------------------------
        // Constructor
        // ----------------------------------------------------------------------------------

        public SysaZa() {
            // Only the wrapper object is created here; no handle is opened until Init calls
            // Connect.
            _driver = new MpusbApi(); 
        }

        #endregion

        #region IExternalDriver Members

        // ----------------------------------------------------------------------------------
        // Indica si el driver es analógico
        // ----------------------------------------------------------------------------------

        public bool AnalogicDevice
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// There are no analog channels, so both analog getters return null rather than an array.
        /// </summary>
        public float[] AnalogicInputs()
        {
            return null;
        }

        public float[] AnalogicOutputs()
        {
            return null;
        }

        public void AnalogicOutputs(float[] value)
        {
        }

        // ----------------------------------------------------------------------------------
        // Devuelve la Categoría a la que pertenece el driver
        // ----------------------------------------------------------------------------------

        public string Category
        {
            get
            {
                return Resources2.INTRL_PERIFEXTCATNAME_DIO;
            }
        }

        // ----------------------------------------------------------------------------------
        // Evento para notificar del cambio de configuración del driver
        // ----------------------------------------------------------------------------------

        public event EventHandler ConfigChanged
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ConfigChangedEvent = (EventHandler)Delegate.Combine(ConfigChangedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ConfigChangedEvent = (EventHandler)Delegate.Remove(ConfigChangedEvent, value);
            }
        }

        // ----------------------------------------------------------------------------------
        // Llama al formulario de configuración del driver
        // ----------------------------------------------------------------------------------

        public void Configure() {

            // A fresh form is built on every call. Only the serial number carries over, through
            // the prefill below.
            frmConfig = new configFrm();

            // Settings are applied only through this button. Closing the window by its border
            // keeps the old _sn and raises no ConfigChanged.
            frmConfig.button1.Click += new EventHandler(btnClickHandler);
            frmConfig.Tag = idxDriver;
            frmConfig.Text = "Configuration Driver N°:" + idxDriver.ToString();
            frmConfig.textBox1.Text = _sn;

            // Blocks until the form closes. btnClickHandler runs inside this modal loop.
            frmConfig.ShowDialog();
        
        }

        /// <summary>
        /// The text is read before Close and Dispose, which destroy the text box. The list is [15,
        /// 16, 0, 0, serial], and OpenDriver later reads the serial back from index 4.
        /// </summary>
        private void btnClickHandler(Object sender, EventArgs e) {
        
            _sn = frmConfig.textBox1.Text ;

            frmConfig.Close();
            frmConfig.Dispose();
            
            ArrayList list = new ArrayList();

            list.Add(TotalDigitalInputsNumber);
            list.Add(TotalDigitalOutputsNumber);
            list.Add(0);
            list.Add(0);
            list.Add(_sn);

            // The list is passed as sender, and the button's EventArgs are forwarded unchanged.
            ConfigChangedEvent(list, e);
        }

        // ----------------------------------------------------------------------------------
        // Descripción del driver
        // ----------------------------------------------------------------------------------

        public string Description
        {
            get {
                return Resources2.INTRL_PERIFEXTNIRTEC;
            }
        }

        // ----------------------------------------------------------------------------------
        // Define el driver como digital
        // ----------------------------------------------------------------------------------

        public bool DigitalDevice
        {
            get
            {
                return true;
            }
        }

        // ----------------------------------------------------------------------------------
        // Lee todas las Entradas Digitales del dispositivo externo y las asigna a
        // las variables DigitalInputs del protocolo
        // ----------------------------------------------------------------------------------

        public bool[] DigitalInputs()
        {
            // Returns the live array, not a copy, so the caller sees values stored by later
            // ReadAllDigitalInputs calls.
            return vDigitalInputs;
        }

        // ----------------------------------------------------------------------------------
        // Lee todas las Salidas Digitales del protocolo y los asigna a las salidas
        // del dispositivo externo
        // ----------------------------------------------------------------------------------

        public bool[] DigitalOutputs()
        {
            return vDigitalOutputs;
        }

        public void DigitalOutputs(bool[] value)
        {
            // Stores the caller's array reference. Later changes by the caller reach the next
            // WriteAllDigitalOutputs, and ResetDigitalOutputs clears the caller's array too.
            vDigitalOutputs = value;
        }

        // ----------------------------------------------------------------------------------
        // Se llama cuando se detiene la simulación y el driver debe liberar los 
        // recursos tomados durante la simulación
        // ----------------------------------------------------------------------------------

        public void Finish()
        {
            // Disconnect skips handles that are not open, so calling Finish without a successful
            // Init only clears the ready flag.
            _driver.Disconnect();
        }

        // ----------------------------------------------------------------------------------
        // Devuelve una descripción del driver (opcional)
        // ----------------------------------------------------------------------------------

        public string IdValue
        {
            get
            {
                return string.Empty;
            }
        }

        // ----------------------------------------------------------------------------------
        // Imagen de la categoría a la que pertenece el driver
        // ----------------------------------------------------------------------------------

        public Icon ImageCategory
        {
            get
            {
                return Resources2.GetCategoryIcon();
            }
        }

        // ----------------------------------------------------------------------------------
        // Imagen correspondiente al driver
        // ----------------------------------------------------------------------------------

        public Icon ImageDriver
        {
            get
            {
                return Resources2.GetDriverIcon();
            }
        }

        // ----------------------------------------------------------------------------------
        // Se llama cuando comienza la simulación y se debe
        // inicializar el dispositivo externo
        // ----------------------------------------------------------------------------------

        public void Init()
        {
            // Connect first closes any earlier handles. The device becomes ready only if exactly
            // one matching board is counted and both handles open; otherwise MessageStatus says
            // why.
            _driver.Connect(_sn);
        }

        public string MessageStatus
        {
            get
            {
                // Set by Connect to "Connected!", "Handle = -1" or "Not Connected"; empty before
                // the first Connect.
                return _driver.StatusMessage;
            }
        }

        // ----------------------------------------------------------------------------------
        // Devuelve el nombre del driver
        // ----------------------------------------------------------------------------------

        public string Name
        {
            get {
                return Resources2.LORRERIX_NAME;
            }
        }

        // ----------------------------------------------------------------------------------
        // Se llama una vez al paso del constructor de la clase y pasa el número del driver. Aquí se
        // deben tener en cuenta los parámetros de configuración del driver que se pasaron
        // en args, es el XML que guarda los datos de configuración que se retornaron en
        // el evento ConfigChanged
        // ----------------------------------------------------------------------------------

        public void OpenDriver(int driverNumber, ArrayList args)
        {
            // The cast keeps only the low 16 bits, so numbers above 32767 wrap.
            this.idxDriver = (short) driverNumber;

            if (args != null)
            {
                // Index 4 holds the serial number written by btnClickHandler. If args has no
                // non-empty entry there, _sn keeps its previous value.
                if (args.Count > 4 && (string)args[4] != string.Empty) { 
                    this._sn = (string)args[4];
                    return;
                }
            }
            else
            {
                // A null argument list clears the serial number, so Init will look for a single
                // unnamed board.
                this._sn = string.Empty;
            }
        
        }

        public void PLCStatus(bool status)
        {
        }

        public void ReadAllAnalogicInputs()
        {
        }

        public void ReadAllDigitalInputs()
        {
            // Sends the one-byte request 0x03 and expects a 3-byte reply, with 1000 ms timeouts
            // for both the write and the read.
            if (_driver.IsDeviceReady)
            {
                byte[] vOut = new byte[1];
                byte[] vIn = new byte[3];
                uint lengthIn;

                vOut[0] = 0x03;
                lengthIn= 3;

                // Inputs are updated only when the exchange returns 1. On failure or timeout,
                // vDigitalInputs keeps its previous values.
                if(_driver.Read(vOut,1,vIn,ref lengthIn,1000,1000) == 1)
                {
                    byte b1 = vIn[0];
                    byte b2 = vIn[1];
                    byte swState = vIn[2];

                    //First Byte
                    for (int i = 0; i < 6; i++)
                    {
                        // Math.Pow returns a double; the cast gives the mask 1 << i. Bits 0 to 5
                        // of the first byte become inputs 0 to 5, and bits 6 and 7 are not used.
                        int bit = (int)Math.Pow(2, i);
                        vDigitalInputs[i] = ((b1 & bit) == bit);
                    }

                    // Second Byte
                    vDigitalInputs[6] = ((b2 & 0x01) == 0x01);
                    // Bits 1 and 2 of the second byte become inputs 7 and 8, after bit 0 was
                    // mapped to input 6.
                    for (int i = 1; i< 3; i++)
                    {
                        int bit = (int)Math.Pow(2, i);
						vDigitalInputs[i+6] = ((b2 & bit) == bit);
                    }

                    // Bits 6 and 7 of the second byte become inputs 9 and 10, so bits 3 to 5 are
                    // not used. Example: b2 = 0xC1 sets inputs 6, 9 and 10.
                    for (int i = 6; i < 8; i++)
                    {
                        int bit = (int)Math.Pow(2, i);
                        vDigitalInputs[i + 3] = ((b2 & bit) == bit);
                    }

                    // Switch
                    for (int i = 0; i < 4; i++)
                    {
                        int bit = (int)Math.Pow(2, i);
                        // The low four bits of the third byte become inputs 11 to 14, which fills
                        // all 15 entries.
                        vDigitalInputs[i + 11] = ((swState & bit) == bit);
                    }

                }
            }
        }


        // ----------------------------------------------------------------------------------
        // Devuelve si el driver está preparado
        // ----------------------------------------------------------------------------------

        public bool Ready
        {
            get {
                return _driver.IsDeviceReady;
            }
        }

        public void ResetAnalogicOutputs()
        {
        }

        // ----------------------------------------------------------------------------------
        // Resetea todas los salidas digitales poniéndolas en 0 (false)
        // ----------------------------------------------------------------------------------

        public void ResetDigitalOutputs()
        {
            // Clears the output array and sends the same 3-byte frame as WriteAllDigitalOutputs,
            // with both data bytes zero. Nothing is cleared while the device is not ready.
            if (_driver.IsDeviceReady) { 

                byte[] vOut = new byte[3];

                for (int i = 0; i < 16; i++)
                {
                    vDigitalOutputs[i] = false;
                }

                vOut[0] = 0xFF;
                vOut[1] = 0x00;
                vOut[2] = 0x00;

                _driver.Write(vOut, 3, 1000);
            }
        }

        public int TotalAnalogicInputsNumber
        {
            get
            {
                return 0;
            }
        }

        // ----------------------------------------------------------------------------------
        // Total de Salidas Analógicas
        // ----------------------------------------------------------------------------------

        public int TotalAnalogicsOutputNumber
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Matches the length of vDigitalInputs and the indices 0 to 14 filled by
        /// ReadAllDigitalInputs.
        /// </summary>
        public int TotalDigitalInputsNumber { // Total de Entradas Digitales
            get {
                return 15;
            }
        }

        // ----------------------------------------------------------------------------------
        // Total de Salidas Digitales 
        // ----------------------------------------------------------------------------------

        public int TotalDigitalOutputsNumber
        {
            get
            {
                return 16;
            }
        }

        public void WriteAllAnalogicOutputs()
        {
        }

        // ----------------------------------------------------------------------------------
        // Actualiza las Salidas Digitales
        // ----------------------------------------------------------------------------------

        public void WriteAllDigitalOutputs()
        {
            // Output i sets bit i of byte 1, and output i + 8 sets bit i of byte 2. Each bit is
            // added at most once, so addition acts as OR. Example: outputs 0 and 9 on gives bytes
            // 0x01 and 0x02.
            if (_driver.IsDeviceReady)
            {
                byte[] vOut = new byte[3];

                for (int i = 0; i < 8; i++)
                {
                    if (vDigitalOutputs[i])
                    {
                        vOut[1] = (byte) (vOut[1] + (byte)Math.Pow(2, i));
                    }

                    if (vDigitalOutputs[i + 8])
                    {
                        vOut[2] = (byte) (vOut[2] + (byte)Math.Pow(2, i));
                    }

                }


                // Byte 0 is always 0xFF in output frames; the two packed data bytes follow it.
                vOut[0] = 0xFF;

                _driver.Write(vOut,3,1000);
            }
        }
        #endregion


    }
}
