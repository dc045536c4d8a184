using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Ports;
using System.Net.Sockets;
using Modbus;
using Modbus.Device;

namespace Lorrerix.ExternalDriver
{
    /// <summary>
    /// Driver de comunicação ModBus (RTU serial ou Ethernet/IP)
    /// </summary>
    public class ModBusDriver : IExternalDriver
    {
        #region Campos

        //Matriz de bites que representa as entradas do dispositivo
        private bool[] digitalInputs = null;
        //Matriz de bites que representam as saídas do dispositivo
        private bool[] digitalOutputs = null;
        //Matriz de valores que representam as entradas analógicas do dispositivo
        private float[] analogicInputs = null;
        //Matriz de valores que representam as saídas analógicas do dispositivo
        private float[] analogicOutputs = null;
        //Matriz de bites que representam as saídas do dispositivo "atual". Usado apenas em escrita, para saber se alguma saída foi alterada.
        private float[] AnalogicOutputsCurrent = null;
        private bool[] DigitalOutputsCurrent = null;

        private bool totalReady = false;
        private string messageStatus = string.Empty;

        /// <summary>
        /// Formulário de configuração do driver
        /// </summary>
        private CnfFrm formConfig;
        /// <summary>
        /// Número do driver em execução
        /// </summary>
        private int driverNumber;
        /// <summary>
        /// Total de Entradas
        /// </summary>
        private int driverTotalDigitalInputs = 8;
        /// <summary>
        /// Total de Saídas
        /// </summary>
        private int driverTotalDigitalOutputs = 8;
        /// <summary>
        /// Total de Entradas
        /// </summary>
        private int driverTotalAnalogicInputs = 0;
        /// <summary>
        /// Total de Saídas
        /// </summary>
        private int driverTotalAnalogicOutputs = 0;

        /// <summary>
        /// String contendo os parâmetros de comunicação
        /// </summary>
        private string strCom1 = "COM1;9600;8;None;One";
        private string strUnitId = "1";
        private string strIp = "192.168.0.1";
        private string strPort = "502";
        private ushort ReadNumDigitalInputs = 8;
        private ushort WriteNumDigitalOutputs = 8;
        private ushort ReadNumAnalogicInputs = 0;
        private ushort WriteNumAnalogicOutputs = 0;
        private ushort readFirstDigitalInputs = 1;
        private ushort writeFirstDigitalOutputs = 1;
        private ushort readFirstAnalogicInputs = 1;
        private ushort writeFirstAnalogicOutputs = 1;
        private bool useRtu = false;
        private bool useTcpIp = false;
        private byte unitIdPlc = 1;
        private int intervalCycleRead = 1000;

        /// <summary>
        /// Evento disparado quando ocorre a finalização da configuração do driver
        /// </summary>
        private EventHandler configChangedHandler;
        private System.Windows.Forms.Timer write_timer = new Timer();

        /// <summary>
        /// Conexão com PLC via Ethernet
        /// </summary>
        private TcpClient tcpIpConnection = null;
        /// <summary>
        /// Master de comunicação Ethernet/IP
        /// </summary>
        private ModbusIpMaster ipModbusMaster = null;

        /// <summary>
        /// Porta serial de comunicação com o módulo
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1 = null;
        /// <summary>
        /// Master de comunicação Serial
        /// </summary>
        private IModbusSerialMaster rtuModbusMaster = null;

        #endregion

        #region Construtor
        /// <summary>
        /// Cria uma nova instância da classe ModBusDriver.
        /// </summary>
        public ModBusDriver()
        {
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Ocorre quando a configuração do driver foi mudada.
        /// </summary>
        public event EventHandler ConfigChanged
        {
            add { configChangedHandler += value; }
            remove { configChangedHandler -= value; }
        }
        #endregion

        /// <summary>
        /// Na abertura do driver, o correto é receber os dados setados na configuração anteriormente
        /// como parâmetros de entrada. E preencher as matrizes de entrada e saída do driver
        /// Esse método aceita parâmetros como entrada
        /// </summary>
        /// <param name="driverNumber">Número do driver</param>
        /// <param name="args">Lista de parâmetros de configuração</param>
        public void OpenDriver(int driverNumber, ArrayList args)
        {
            this.driverNumber = driverNumber;

            if (args != null)
            {
                // Any cast or parse failure leaves the fields assigned so far and keeps the rest
                // at their previous values; the error only reaches MessageStatus, and Init still
                // runs with whatever was set.
                try
                {
                    //Preenche as informações do driver
                    this.driverTotalDigitalInputs = (int)args[0];
                    this.driverTotalDigitalOutputs = (int)args[1];
                    this.driverTotalAnalogicInputs = (int)args[2];
                    this.driverTotalAnalogicOutputs = (int)args[3];
                    // The arrays are only allocated when args is not null. With null args they
                    // stay null, and the read, write and reset methods index into them.
                    digitalInputs = new bool[driverTotalDigitalInputs];
                    digitalOutputs = new bool[driverTotalDigitalOutputs];
                    analogicInputs = new float[driverTotalAnalogicInputs];
                    analogicOutputs = new float[driverTotalAnalogicOutputs];
                    AnalogicOutputsCurrent = new float[driverTotalAnalogicOutputs];
                    DigitalOutputsCurrent = new bool[driverTotalDigitalOutputs];

                    //Preenche a string de configuração
                    strCom1 = (string)args[4];
                    strUnitId = (string)args[5];
                    strIp = (string)args[6];
                    strPort = (string)args[7];
                    // The order here must match the order WriteHandler adds items to the list:
                    // indices 0-3 are ints, 4-7 strings, 8-11 ushorts, 12-13 bools, 14 an int. A
                    // boxed value only unboxes to its exact type, so a ushort stored where an int
                    // is expected throws InvalidCastException.
                    readFirstDigitalInputs = (ushort)args[8];
                    writeFirstDigitalOutputs = (ushort)args[9];
                    readFirstAnalogicInputs = (ushort)args[10];
                    writeFirstAnalogicOutputs = (ushort)args[11];
                    useRtu = (bool)args[12];
                    useTcpIp = (bool)args[13];
                    intervalCycleRead = (int)args[14];

                    // Read and write counts always equal the array sizes after opening, so a count
                    // above 65535 wraps in the ushort cast while the array keeps the full size.
                    ReadNumDigitalInputs = (ushort)driverTotalDigitalInputs;
                    WriteNumDigitalOutputs = (ushort)driverTotalDigitalOutputs;
                    ReadNumAnalogicInputs = (ushort)driverTotalAnalogicInputs;
                    WriteNumAnalogicOutputs = (ushort)driverTotalAnalogicOutputs;

                    // A unit id outside 0-255 or with non-digit text throws here and lands in the
                    // catch, after every other field has already been taken from args.
                    unitIdPlc = Byte.Parse(strUnitId);

                    messageStatus = "Pronto para conectar.";

                }
                catch (Exception ex)
                {
                    messageStatus = "Erro na preparação do driver: " + ex.Message;
                }

            }
        }

        /// <summary>
        /// Na inicialização do driver, o driver já está pronto para receber parâmetros
        /// e inicializar com eles. Este método não aceita parâmetros de entrada
        /// </summary>
        public void Init()
        {
            //Inicializa o driver 
            try
            {
                // Only one transport is opened. If neither flag is set, no master is created and
                // Ready stays false.
                if (useRtu)
                {
                    //Comunicação serial com o PLC

                    string[] par_ser = strCom1.Split(';');
                    // The string has the form "port;baud;databits;parity;stopbits", for example
                    // "COM1;9600;8;None;One". Fewer than five fields throws
                    // IndexOutOfRangeException, which the catch reports.
                    serialPort1 = new SerialPort(par_ser[0]);
                    serialPort1.BaudRate = int.Parse(par_ser[1]);
                    serialPort1.DataBits = int.Parse(par_ser[2]);

                    // Parity accepts a name or a digit (0 None, 1 Odd, 2 Even). Any other text
                    // leaves SerialPort's default parity.
                    if ((par_ser[3] == "None") || (par_ser[3] == "0"))
                    {
                        serialPort1.Parity = System.IO.Ports.Parity.None;
                    }
                    else if ((par_ser[3] == "Even") || (par_ser[3] == "2"))
                    {
                        serialPort1.Parity = System.IO.Ports.Parity.Even;
                    }
                    else if ((par_ser[3] == "Odd") || (par_ser[3] == "1"))
                    {
                        serialPort1.Parity = System.IO.Ports.Parity.Odd;
                    }

                    // StopBits.None is rejected by SerialPort with ArgumentOutOfRangeException, so
                    // "None" or "0" here ends up in the catch. Unknown text keeps the default.
                    if ((par_ser[4] == "None") || (par_ser[4] == "0"))
                    {
                        serialPort1.StopBits = System.IO.Ports.StopBits.None;
                    }
                    else if (par_ser[4] == "One")
                    {
                        serialPort1.StopBits = System.IO.Ports.StopBits.One;
                    }
                    else if (par_ser[4] == "OnePointFive")
                    {
                        serialPort1.StopBits = System.IO.Ports.StopBits.OnePointFive;
                    }
                    else if (par_ser[4] == "Two")
                    {
                        serialPort1.StopBits = System.IO.Ports.StopBits.Two;
                    }

                    serialPort1.Open();
                    // The master is built on a port that is already open, so Open must come before
                    // this call.
                    rtuModbusMaster = ModbusSerialMaster.CreateRtu(serialPort1);
                    messageStatus = "Conectado em porta serial.";

                    //Timer para leitura dos dados do dispositivo
                    write_timer.Interval = intervalCycleRead;
                    write_timer.Tick += new System.EventHandler(this.write_task);
                    write_timer.Start();
                }
                else if (useTcpIp)
                {
                    // Comunicação Ethernet com o PLC
                    tcpIpConnection = new TcpClient(strIp, int.Parse(strPort));
                    // With TCP there is no timer. The host must call the Read and Write methods
                    // itself.
                    ipModbusMaster = ModbusIpMaster.CreateIp(tcpIpConnection);
                    //Conexão em modo de porta aberta, onde a escrita será realizada em tempo de "execução".
                    messageStatus = "Conectado em porta Ethernet.";

                }
                
                
                totalReady = useRtu || useTcpIp;

            }
            catch (Exception ex)
            {
                totalReady = false;
                messageStatus = ex.Message;
                // The failure is shown in a modal dialog as well as stored, so Init blocks until
                // the user closes it.
                MessageBox.Show(ex.Message, "Erro na inicialização do driver");
            }
        }

        /// <summary>
        /// Finalização do driver
        /// </summary>
        public void Finish()
        {
            // Finish closes the masters that Init created, whatever the flags say now; a master
            // that Init did not create, or that Finish closed, is null.
            if (rtuModbusMaster != null)
            {
                //Fecha a porta serial
                write_timer.Stop();
                // The timer is created once per instance and disposed here, so restarting the
                // serial mode after Finish needs a new driver instance.
                write_timer.Dispose();
                serialPort1.Close();
                rtuModbusMaster.Dispose();
                rtuModbusMaster = null;
            }
            if (ipModbusMaster != null)
            {
                //Fecha a porta Ethernet
                tcpIpConnection.Close();
                ipModbusMaster.Dispose();
                ipModbusMaster = null;
            }
        }

        /// <summary>
        /// Configuração do driver. Ocorre antes da inicilização
        /// Talvez só seja necessário em casos onde o driver possuirá uma
        /// configuração dinâmica (Interface gráfica)
        /// </summary>
        public void Configure()
        {
            //Instancia a interface de configuração do driver
            formConfig = new CnfFrm();
            // WriteHandler is wired to the OK button of each newly created form, so the
            // configuration is applied only when OK is clicked.
            formConfig.button_ok.Click += new System.EventHandler(this.WriteHandler);

            //Envio dos valores alterados na interface para atualização da lista de configurações
            formConfig.Tag = driverNumber;

            // If neither flag is set, neither radio button is checked and all text boxes stay
            // enabled.
            if (useRtu)
            {
                formConfig.radioButton1.Checked = true;
                formConfig.radioButton2.Checked = false;
                formConfig.textBox2.Enabled = false;
                formConfig.textBox3.Enabled = false;
            }
            else if (useTcpIp)
            {
                formConfig.radioButton2.Checked = true;
                formConfig.radioButton1.Checked = false;
                formConfig.textBox1.Enabled = false;
                formConfig.textBox4.Enabled = false;
            }

            // The text boxes are filled with the current field values, so an unchanged form
            // round-trips the present configuration.
            formConfig.textBox1.Text = strCom1;
            formConfig.textBox2.Text = strIp;
            formConfig.textBox4.Text = strUnitId;
            formConfig.textBox3.Text = strPort;
            formConfig.textBox13.Text = intervalCycleRead.ToString();
            formConfig.textBox5.Text = readFirstDigitalInputs.ToString();
            formConfig.textBox6.Text = ReadNumDigitalInputs.ToString();
            formConfig.textBox8.Text = writeFirstDigitalOutputs.ToString();
            formConfig.textBox7.Text = WriteNumDigitalOutputs.ToString();
            formConfig.textBox10.Text = readFirstAnalogicInputs.ToString();
            formConfig.textBox9.Text = ReadNumAnalogicInputs.ToString();
            formConfig.textBox12.Text = writeFirstAnalogicOutputs.ToString();
            formConfig.textBox11.Text = WriteNumAnalogicOutputs.ToString();

            formConfig.Show();
        }

        /// <summary>
        /// Tratamento do evento de alteração da configuração.
        /// </summary>
        private void WriteHandler(object sender, EventArgs e)
        {
            //Atualiza a parametrização de comunicação
            if (formConfig.radioButton1.Checked)
            {
                useRtu = true;
                useTcpIp = false;
            }
            else if (formConfig.radioButton2.Checked)
            {
                useTcpIp = true;
                useRtu = false;
            }
              
            //Atualiza a parametrização de comunicação serial
            strCom1 = formConfig.textBox1.Text;
            strIp = formConfig.textBox2.Text;
            strUnitId = formConfig.textBox4.Text;
            strPort = formConfig.textBox3.Text;
            // TryParse writes 0 on failure, so a bad entry sets the value to zero instead of
            // keeping the old one. The same holds for every TryParse below but the unit id's,
            // which falls back to 1.
            int.TryParse(formConfig.textBox13.Text, out intervalCycleRead);

            //Atualiza a parametrização de leitura digital
            if (!byte.TryParse(strUnitId, out unitIdPlc))
            {
                unitIdPlc = 1;
            }
            ushort.TryParse(formConfig.textBox5.Text, out readFirstDigitalInputs);
            ushort.TryParse(formConfig.textBox6.Text, out ReadNumDigitalInputs);

            //Atualiza os dados de comunicação das saídas
            ushort.TryParse(formConfig.textBox8.Text, out writeFirstDigitalOutputs);
            ushort.TryParse(formConfig.textBox7.Text, out WriteNumDigitalOutputs);

            //Atualiza os dados de comunicação das entradas analógicas
            ushort.TryParse(formConfig.textBox10.Text, out readFirstAnalogicInputs);
            ushort.TryParse(formConfig.textBox9.Text, out ReadNumAnalogicInputs);

            //Atualiza os dados de comunicação das saídas analógicas
            ushort.TryParse(formConfig.textBox12.Text, out writeFirstAnalogicOutputs);
            ushort.TryParse(formConfig.textBox11.Text, out WriteNumAnalogicOutputs);

            //Destrói o form
            formConfig.Close();
            formConfig.Dispose();

            // The read and write counts become the array sizes, the same rule OpenDriver applies.
            driverTotalDigitalInputs = ReadNumDigitalInputs;
            driverTotalDigitalOutputs = WriteNumDigitalOutputs;
            driverTotalAnalogicInputs = ReadNumAnalogicInputs;
            driverTotalAnalogicOutputs = WriteNumAnalogicOutputs;

            //Atualiza as matrizes de entrada e saída do driver
            digitalInputs = new bool[driverTotalDigitalInputs];
            digitalOutputs = new bool[driverTotalDigitalOutputs];
            analogicInputs = new float[driverTotalAnalogicInputs];
            analogicOutputs = new float[driverTotalAnalogicOutputs];
            AnalogicOutputsCurrent = new float[driverTotalAnalogicOutputs];
            DigitalOutputsCurrent = new bool[driverTotalDigitalOutputs];



            //Armazena os dados que serão passados como parâmetros para o driver na próxima inicialização
            System.Collections.ArrayList args = new System.Collections.ArrayList();
            args.Add(driverTotalDigitalInputs);
            args.Add(driverTotalDigitalOutputs);
            args.Add(driverTotalAnalogicInputs);
            args.Add(driverTotalAnalogicOutputs);
            args.Add(strCom1);
            args.Add(strUnitId);
            args.Add(strIp);
            args.Add(strPort);
            args.Add(readFirstDigitalInputs);
            args.Add(writeFirstDigitalOutputs);
            args.Add(readFirstAnalogicInputs);
            args.Add(writeFirstAnalogicOutputs);
            args.Add(useRtu);
            args.Add(useTcpIp);
            args.Add(intervalCycleRead);

            // The args list itself is passed as the sender. With no subscriber the delegate is
            // null and this call throws NullReferenceException.
            configChangedHandler(args, e);
        }

        /// <summary>
        /// Pode acontecer de um driver em execução mudar suas saídas no PLC
        /// e o driver precisar retornar ao estado original. Isso pode ser 
        /// resolvido com o método abaixo.
        /// </summary>
        public void ResetDigitalOutputs()
        {
            // The guard uses the configured count, but the loop uses the array size. Both are set
            // together by OpenDriver and WriteHandler.
            if (WriteNumDigitalOutputs > 0)
            {
                //Inicializa as saídas do PLC
                for (int i = 0; i < driverTotalDigitalOutputs; i++)
                {
                    digitalOutputs[i] = false;
                    // The "Current" copy is cleared too, so the next change scan does not resend
                    // the zeros that are written below.
                    DigitalOutputsCurrent[i] = false;
                }

                // The outputs are reset through the master that Init opened; with none open, only
                // the arrays are cleared.
                if (rtuModbusMaster != null)
                {
                    //Reset das saídas pela porta serial
                    rtuModbusMaster.WriteMultipleCoils(unitIdPlc, writeFirstDigitalOutputs, digitalOutputs);
                }
                else if (ipModbusMaster != null)
                {
                    //Reset das saídas pela porta Ethernet
                    ipModbusMaster.WriteMultipleCoils(writeFirstDigitalOutputs, digitalOutputs);
                }
            }
           
        }

        /// <summary>
        /// Pode acontecer de um driver em execução mudar suas saídas no PLC
        /// e o driver precisar retornar ao estado original. Isso pode ser 
        /// resolvido com o método abaixo.
        /// </summary>
        public void ResetAnalogicOutputs()
        {
            if (WriteNumAnalogicOutputs > 0)
            {
                //Inicializa as saídas do PLC
                for (int i = 0; i < driverTotalAnalogicOutputs; i++)
                {
                    analogicOutputs[i] = 0;
                    AnalogicOutputsCurrent[i] = 0;
                }

                //Escreve as saídas analógicas no driver
                ushort[] outsW = new ushort[analogicOutputs.Length];
                for (int k = 0; k < outsW.Length; k++)
                {
                    // The float-to-ushort cast drops the fraction, so 12.7 is sent as 12. A value
                    // outside 0-65535 gives an unspecified result in an unchecked context.
                    outsW[k] = (ushort)(analogicOutputs[k]);
                }

                if (rtuModbusMaster != null)
                {
                    rtuModbusMaster.WriteMultipleRegisters(unitIdPlc, writeFirstAnalogicOutputs, outsW);
                }
                else if (ipModbusMaster != null)
                {
                    ipModbusMaster.WriteMultipleRegisters(writeFirstAnalogicOutputs, outsW);
                }
            }
        }

        /// <summary>
        /// Leitura de todas as entradas digitais do módulo remoto
        /// </summary>
        public void ReadAllDigitalInputs()
        {
            // In RTU mode this does nothing. write_task reads the inputs on the timer instead.
            if (useTcpIp)
            {
                if (ReadNumDigitalInputs > 0)
                {
                    // The returned array replaces the field, so any array reference the host
                    // obtained earlier through DigitalInputs() no longer updates.
                    digitalInputs = ipModbusMaster.ReadInputs(readFirstDigitalInputs, ReadNumDigitalInputs);
                }
            }
         }

        /// <summary>
        /// Leitura de todas as entradas analógicas do módulo remoto
        /// </summary>
        public void ReadAllAnalogicInputs()
        {
            if (useTcpIp)
            {
                if (ReadNumAnalogicInputs > 0)
                {
                    // Analog inputs are read as holding registers, not input registers. Each raw
                    // 16-bit value is stored as a float with no scaling.
                    ushort[] outp = ipModbusMaster.ReadHoldingRegisters(readFirstAnalogicInputs, ReadNumAnalogicInputs);

                    // outp has ReadNumAnalogicInputs items, which equals the array length, so the
                    // copy stays in bounds as long as both are set together.
                    for (int i = 0; i < outp.Length; i++)
                    {
                        analogicInputs[i] = outp[i];
                    }
                }
            }

       }
        
        /// <summary>
        /// Escrita de todas as saídas digitais do módulo remoto
        /// </summary>
        public void WriteAllDigitalOutputs()
         {
            //A escrita na porta serial é feita por um timer

            //Escrita das saída no módulo remoto
            if (useTcpIp)
            {
                if (WriteNumDigitalOutputs > 0)
                {
                    bool changed = false;
                    // Comparing each value with its last sent copy means the coils are written
                    // only when at least one value differs. All coils are then sent in one
                    // request, not just the changed ones.
                    for (int i = 0; i < driverTotalDigitalOutputs; i++)
                    {
                        // The host may have replaced digitalOutputs through
                        // DigitalOutputs(bool[]). An array shorter than driverTotalDigitalOutputs
                        // throws here, and a longer one sends more coils than configured.
                        if (DigitalOutputsCurrent[i] != digitalOutputs[i])
                        {
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        ipModbusMaster.WriteMultipleCoils(writeFirstDigitalOutputs, digitalOutputs); 
                        // The last sent copy follows only a write that succeeded, so a failed one is
                        // sent again on the next scan.
                        Array.Copy(digitalOutputs, DigitalOutputsCurrent, driverTotalDigitalOutputs);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Escrita de todas as saídas analógicas do módulo remoto
        /// </summary>
        public void WriteAllAnalogicOutputs()
        {
            //Escrita das saída no módulo remoto

            //A escrita na porta serial é feita por um timer
            if (useTcpIp)
            {
                if (WriteNumAnalogicOutputs > 0)
                {
                    bool changed = false;
                    for (int i = 0; i < driverTotalAnalogicOutputs; i++)
                    {
                        // Exact float comparison: any change, even in the fraction, triggers a
                        // write, though the cast below may send the same integer again.
                        if (AnalogicOutputsCurrent[i] != analogicOutputs[i])
                        {
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        //Escreve as saídas analógicas no driver
                        ushort[] outs = new ushort[analogicOutputs.Length];
                        for (int k = 0; k < outs.Length; k++)
                        {
                            // The fraction is truncated: 3.9 is written as 3.
                            outs[k] = (ushort)(analogicOutputs[k]);
                        }
                        ipModbusMaster.WriteMultipleRegisters(writeFirstAnalogicOutputs, outs);  
                        Array.Copy(analogicOutputs, AnalogicOutputsCurrent, driverTotalAnalogicOutputs);
                    }
                  

                }
            }

        }

        /// <summary>
        /// Método utilizado na comuinicação serial com o módulo remoto
        /// Esse timer lê as entradas e escreve as saídas do módulo remoto
        /// a cada intervalo do timer
        /// </summary>
        private void write_task(object sender, EventArgs e)
        {
            try
            {
                //Realiza a leitura das entradas
                if (ReadNumDigitalInputs > 0)
                {
                    // This runs on the UI thread, so each Modbus call and every 100 ms pause below
                    // blocks the interface. An exception here ends the tick and goes to
                    // MessageStatus.
                    digitalInputs = rtuModbusMaster.ReadInputs(unitIdPlc, readFirstDigitalInputs, ReadNumDigitalInputs);
                    // This 100 ms pause separates consecutive RTU requests on the shared serial line.
                    System.Threading.Thread.Sleep(100);
                }

                if (ReadNumAnalogicInputs > 0)
                {
                    ushort[] outp = rtuModbusMaster.ReadHoldingRegisters(unitIdPlc, readFirstAnalogicInputs, ReadNumAnalogicInputs);

                    for (int i = 0; i < outp.Length; i++)
                    {
                        analogicInputs[i] = outp[i];
                    }
                    System.Threading.Thread.Sleep(100);
                }

                //Escreve as saídas de forma não sincronizada
                if (WriteNumDigitalOutputs > 0)
                {
                    // Outputs follow the inputs within the same tick, so one cycle takes at most four
                    // requests plus their pauses.
                    bool changed = false;
                    for (int i = 0; i < driverTotalDigitalOutputs; i++)
                    {
                        if (DigitalOutputsCurrent[i] != digitalOutputs[i])
                        {
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        rtuModbusMaster.WriteMultipleCoils(unitIdPlc, writeFirstDigitalOutputs, digitalOutputs);
                        Array.Copy(digitalOutputs, DigitalOutputsCurrent, driverTotalDigitalOutputs);
                        System.Threading.Thread.Sleep(100);
                    }


                }

                if (WriteNumAnalogicOutputs > 0)
                {

                    bool changed = false;
                    for (int i = 0; i < driverTotalAnalogicOutputs; i++)
                    {
                        if (AnalogicOutputsCurrent[i] != analogicOutputs[i])
                        {
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        //Escreve as saídas analógicas no driver
                        ushort[] outs = new ushort[analogicOutputs.Length];
                        for (int k = 0; k < outs.Length; k++)
                        {
                            outs[k] = (ushort)(analogicOutputs[k]);
                        }

                        // This check is always true here, because the timer only starts in RTU mode.
                        if (useRtu)
                        {
                            rtuModbusMaster.WriteMultipleRegisters(unitIdPlc, writeFirstAnalogicOutputs, outs);
                            Array.Copy(analogicOutputs, AnalogicOutputsCurrent, driverTotalAnalogicOutputs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                messageStatus = ex.Message;
            }
        }
        
        #region Propriedades

        /// <summary>
        /// Identificador do valor
        /// </summary>
        public string IdValue
        {
            // Always empty. The driver does not expose an identifier.
            get { return string.Empty; }
        }

        /// <summary>
        /// Indica se o driver está pronto
        /// </summary>
        public bool Ready
        {
            // True only after Init opens a transport without an exception. It is never reset by
            // Finish.
            get { return totalReady; }

        }

        /// <summary>
        /// Mensagem de status
        /// </summary>
        public string MessageStatus
        {
            get { return messageStatus; }
        }

        /// <summary>
        /// Matriz contendo as entradas
        /// </summary>
        public bool[] DigitalInputs()
        {
            return digitalInputs;
        }

        /// <summary>
        /// Matriz contendo as saídas
        /// </summary>
        public void DigitalOutputs(bool[] value)
        {
            // The host's array is stored by reference, so changes the host makes to it afterwards
            // are seen by the next write scan.
            digitalOutputs = value;
        }

        /// <summary>
        /// Matriz contendo as entradas
        /// </summary>
        public float[] AnalogicInputs()
        {
            return analogicInputs;
        }

        /// <summary>
        /// Matriz contendo as saídas
        /// </summary>
        public void AnalogicOutputs(float[] value)
        {
            analogicOutputs = value;
        }

        /// <summary>
        /// Retorna a matriz contendo as saídas digitais
        /// </summary>
        public bool[] DigitalOutputs()
        {
            return digitalOutputs;
        }

        /// <summary>
        /// Retorna a matriz contendo as saídas analógicas
        /// </summary>
        public float[] AnalogicOutputs()
        {
            return analogicOutputs;
        }

        /// <summary>
        /// Retorna o número de entradas do driver
        /// </summary>
        public int TotalDigitalInputsNumber
        {
            get { return driverTotalDigitalInputs; }
        }

        /// <summary>
        /// Retorna o número de saídas do driver
        /// </summary>
        public int TotalDigitalOutputsNumber
        {
            get { return driverTotalDigitalOutputs; }
        }
        /// <summary>
        /// Retorna o número de entradas do driver
        /// </summary>
        public int TotalAnalogicInputsNumber
        {
            get { return driverTotalAnalogicInputs; }
        }

        /// <summary>
        /// Retorna o número de saídas do driver
        /// </summary>
        public int TotalAnalogicsOutputNumber
        {
            get { return driverTotalAnalogicOutputs; }
        }

        /// <summary>
        /// Retorna se o dispostivo suporta entradas e saídas digitais
        /// </summary>
        public bool DigitalDevice
        {
            get { return true; }
        }

        /// <summary>
        /// Retorna se o dispostivo suporta entradas e saídas analógicas
        /// </summary>
        public bool AnalogicDevice
        {
            get { return true; }
        }

        /// <summary>
        /// Retorna a categoria do dispositivo
        /// </summary>
        public string Category
        {
            // Fixed strings and icons describe the driver to the host. They do not depend on the
            // configuration.
            get { return "PLC - Emulador"; }
        }

        /// <summary>
        /// Retorna o ícone que representa a categoria do driver
        /// </summary>
        public System.Drawing.Icon ImageCategory
        {
            get { return driversExternos.Resource1.getPLC(); }
        }

        /// <summary>
        /// Retorna o ícone que representa o driver
        /// </summary>
        public System.Drawing.Icon ImageDriver
        {
            get { return driversExternos.Resource1.getModbus(); }

        }

        /// <summary>
        /// Descrição do driver
        /// </summary>
        public string Description
        {
            get
            {
                return "Driver Lorrerix para hardware/CLP com protocolo ModBus";
            }
        }

        /// <summary>
        /// Retorna o nome do dispositivo
        /// </summary>
        public string Name
        {
            get { return "Driver ModBus Lorrerix"; }
        }

        #endregion

        #region Funções implementadas apenas por retrocompatibilidade
        /// <summary>
        /// This method is kept only to satisfy the interface and has no effect.
        /// </summary>
        public void PLCStatus(bool status)
        {
        }
        #endregion Funções implementadas apenas por retrocompatibilidade
    }
}
