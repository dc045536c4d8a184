/*
 * Exposes the first joystick's three axes and sixteen buttons as analog and digital inputs through
 * IExternalDriver, using the Windows multimedia joystick calls in winmm.dll. OpenDriver creates
 * the input arrays, checks that joystick devices are reported, makes a trial read and sets the
 * ready flag and status message from the outcome. ReadAllAnalogicInputs and ReadAllDigitalInputs
 * each poll joystick 0 again into the shared joyData struct and copy values into their own array
 * only when ready and the poll succeeds. OpenDriver must run before the read methods, because the
 * arrays are created there. Output members do nothing, return null or report zero.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Lorrerix.ExternalDriver
{
    public class Joystick1 : IExternalDriver
    {
        #region Construtores
        public Joystick1()
        {
        }
        #endregion //Construtores

        #region Funcoes do Joystick
        [DllImport("winmm.dll")]
        private static extern int joyGetPos(int uJoyID, ref JoystickState pji);

        [DllImport("winmm.dll")]
        public static extern uint joyGetNumDevs();

        /// <summary>
        /// Sequential layout keeps the fields in the order the native call fills them: X, Y, Z,
        /// then the button mask.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct JoystickState
        {
            public int AxisX; // Coordenada XY da posição da joystick.
            public int AxisY; // Coordenada XY da posição da joystick.
            public int AxisZ; // Coordenada Z da posição da joystick.
            public int Buttons; // Estado atual dos botões.
        }
        #endregion // Funcoes do Joystick

        #region Variaveis Locais
        private bool[] _DigitalInputs;
        private float[] _AnalogicInputs;
        private string _dStatus = string.Empty;
        private int _driverNumber = 0;
        private bool _ready=true;

        // Variaveis Funcoes do Joystick
        JoystickState joyData = new JoystickState();
        #endregion //Variaveis Locais

        #region IExternalDriver Implemantation
        public bool AnalogicDevice
        {
            get { return true; }
        }

        public float[] AnalogicInputs()
        {
            return _AnalogicInputs;
        }

        public float[] AnalogicOutputs()
        {
            return null;
        }

        public void AnalogicOutputs(float[] value)
        {
        }

        public string Category
        {
            get { return "Dispositivo";}
        }

        public event EventHandler ConfigChanged;

        public void Configure()
        {
        }

        public string Description
        {
            get { return "Joystick_Analog_Digital"; }
        }

        public bool DigitalDevice
        {
            get { return true; }
        }

        public bool[] DigitalInputs()
        {
            return _DigitalInputs;
        }

        public bool[] DigitalOutputs()
        {
            return null;
        }
       
        public void DigitalOutputs(bool[] value)
        {
        }

        public void Finish()
        {
        }

        public string IdValue
        {
            get { return string.Empty; }
        }

        public Icon ImageCategory
        {
            get { return DriverResources.circuitIcon; }
        }

        public Icon ImageDriver
        {
            get { return DriverResources.circuitIcon;}
        }

        public void Init()
        {
        }

        public string MessageStatus
        {
            // Empty until OpenDriver writes a result.
            get { return _dStatus; }
        }

        public string Name
        {
            get { return "Joystick_1"; }
        }
        
        public void OpenDriver(int driverNumber, ArrayList args)
        {
            // Arrays are replaced on every open, so earlier readings are lost; their sizes match
            // TotalAnalogicInputsNumber (3) and TotalDigitalInputsNumber (16).
            _AnalogicInputs = new float[3];
            _DigitalInputs = new bool[16];
            _driverNumber = driverNumber;
            try
            {
                joyData = new JoystickState();

                // With zero devices reported no read is tried; otherwise the trial read of
                // joystick 0 decides readiness.
                if (joyGetNumDevs() == 0)
			    {
                    _dStatus="Driver nao reconhecido.";
                    _ready = false;
                }
                else
			    {
                    // joyGetPos returns 0 on success and a nonzero error code otherwise.
                    int x = joyGetPos(0, ref joyData);
				    if (x == 0)		// Success
				    {
				        _dStatus="Sucesso na leitura da Interface";
				        _ready = true;
				    }
				    else			// Error
				    {
					    _dStatus="Nao foi possivel se conectar com o Joystick.";
					    _ready = false;
				    }
                }
            }
            catch (Exception ex)
            {
                // Failures of the native calls, such as the library not loading, end up in the
                // status message instead of reaching the caller.
                _dStatus = "Erro no OpenDrive: " + ex.Message;
                _ready = false;
                return;
            }
        }

        public void PLCStatus(bool status)
        {
        }

        public void ReadAllAnalogicInputs()
        {
            // When not ready the array keeps its last values, which are zeros just after
            // OpenDriver.
            if (_ready )
            {
                int x = joyGetPos(0, ref joyData);
                // A failed poll also leaves the previous readings in place.
                if (x == 0)		// Success
                { 
                    // Raw axis positions are stored without scaling to any range.
                    _AnalogicInputs[0] = joyData.AxisX;
                    _AnalogicInputs[1] = joyData.AxisY;
                    _AnalogicInputs[2] = joyData.AxisZ;                    
                }
            }
        }

        public void ReadAllDigitalInputs()
        {
            if (_ready)
            {
                int x = joyGetPos(0, ref joyData);
                if (x == 0)		// Success
                {
                    int joy = joyData.Buttons;

                    // Bit cnt of the mask becomes input cnt; only the low 16 bits are read.
                    for (int cnt = 0; cnt < 16; cnt++)
                    {
                        // vlr is 2 to the power cnt, so r equals vlr only when that bit is set;
                        // for Buttons = 5 (binary 101) inputs 0 and 2 are true and the rest false.
                        int vlr = (int)Math.Pow(2, cnt);
                        int r = joy & vlr;
                        _DigitalInputs[cnt] = (r == vlr);
                    }
                } 
            }
        }

        public bool Ready
        {
            get { return _ready; }
        }

        public void ResetAnalogicOutputs()
        {
        }

        public void ResetDigitalOutputs()
        {
        }

        /// <summary>
        /// These counts must stay equal to the array sizes set in OpenDriver.
        /// </summary>
        public int TotalAnalogicInputsNumber
        {
            get { return 3; }
        }

        public int TotalAnalogicsOutputNumber
        {
            get { return 0; }
        }

        public int TotalDigitalInputsNumber
        {
            get { return 16; }
        }

        public int TotalDigitalOutputsNumber
        {
            get { return 0; }
        }

        public void WriteAllAnalogicOutputs()
        {
        }

        public void WriteAllDigitalOutputs()
        {
        }
        #endregion
    }
}
