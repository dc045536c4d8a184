#region Bibliotecas

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Lorrerix.ExternalDriver;
using System.Drawing;
using Opc.Da;
using Opc;
using OpcCom;
using Factory = OpcCom.Factory;

#endregion

namespace Lorrerix.ExternalDriver
{
    //Classe controladora do Driver
    public class OPCDriver : IExternalDriver
    {
        #region Propriedades

        private bool[] di = null; //Vetor que representa as Entradas Digitais
        private bool[] DO = null; //Vetor que representa as Saídas Digitais
        private float[] ai = null; //Vetor que representa as Entradas Analogicas
        private float[] AO = null; //Vetor que representa as Saídas Analogicas
        private float[] OldAO = null; //Vetor que representa o antigo valor das Saídas Analogicas
        private bool[] OldDO = null; //Vetor que representa o antigo valor das Saídas Digitais
        private bool ReadyStatus = false; //Indica o Status do Driver, -> Pronto para uso
        private CnfFrm cfg = null; //Instancia do Formulario de Configuração do Driver
        private int index = 0; //Numero do Driver, é o seu id de abertura
        private int di_length = 0; //Quantidade de portas de Entrada Digital.
        private int DO_length = 0; //Quantidade de portas de Saída Digital.      
        private int ai_length = 0; //Quantidade de portas de Entrada Analogicas.
        private int AO_length = 0; //Quantidade de portas de Saída Analogicas.
        private string URL = @"opcda://opcserver.example/PACSoft.OPCServer.1"; //URL do Servidor OPC
        private int UpdateRate = 100; //Taxa de Atualização da Leitura das variaveis do Servidor OPC em ms
        public string id_mensagem_status = String.Empty; //Mensagem de Status
        private event EventHandler config_event;
        private OpcCom.Factory fact = new OpcCom.Factory();
        private List<Item> _digitalInputs = new List<Item>();
        private List<Item> _digitalOutputs = new List<Item>();
        private List<Item> _analogInputs = new List<Item>();
        private List<Item> _analogOutputs = new List<Item>();
        private List<string> DInpList = null;
        private List<string> DOutList = null;
        private List<string> AInpList = null;
        private List<string> AOutList = null;
        private Opc.Da.Server Servidor = null;
        private Subscription sub = null;
        private Subscription sub2 = null;
        private SubscriptionState SubState1 = null;
        private SubscriptionState SubState2 = null;
        private Subscription sub3;
        private SubscriptionState SubState3;
        #endregion

        #region Eventos

        public event EventHandler ConfigChanged
        {
            add { config_event += value; }
            remove { config_event -= value; }
        }

        #endregion

        #region Driver

        //Função de Abertura do Driver
        public void OpenDriver(int driverNumber, System.Collections.ArrayList args)
        {
            //Aramazena o Id de Abertura do Driver //OK
            index = driverNumber;
            //Armazena os parametros de Abertura do Driver //OK
            if (args != null)
            {
                //Tenta carrega os Parametros de Abertura do Driver.
                try
                {
                    // The args order is fixed: four port counts, URL, update rate, then the four
                    // name lists. It must match the paramsd list built in cfg_ClickHandler. A
                    // wrong type or a missing entry stops here, leaves the later fields unset, and
                    // records the error in the status message instead of throwing.
                    di_length = (int)args[0];
                    DO_length = (int)args[1];
                    ai_length = (int)args[2];
                    AO_length = (int)args[3];
                    di = new bool[di_length];
                    DO = new bool[DO_length];
                    ai = new float[ai_length];
                    AO = new float[AO_length];
                    OldAO = new float[AO_length];
                    OldDO = new bool[DO_length];
                    URL = (string)args[4];
                    UpdateRate = (int)args[5];
                    // Spaces are trimmed only here, so a URL typed in the configuration form keeps
                    // any spaces until the driver is opened again.
                    URL = URL.Trim();
                    DInpList = (List<string>)args[6];
                    DOutList = (List<string>)args[7];
                    AInpList = (List<string>)args[8];
                    AOutList = (List<string>)args[9];
                    id_mensagem_status = "opened";
                }
                catch (Exception ex)
                {
                    id_mensagem_status = "Falha: Parametros: "+ex.Message;
                }
            }
        }

        //Função de Inicialização do Driver
        public void Init()
        {
            try
            {
                Servidor = new Opc.Da.Server(fact, null);
                Servidor.Url = new Opc.URL(URL);
                id_mensagem_status = "Conectando-se ao OPCServer";
                Servidor.Connect();
                SubState1 = new SubscriptionState();
                SubState1.Name = "Group0";
                SubState1.UpdateRate = UpdateRate;
                SubState1.Active = true;

                SubState2 = new SubscriptionState();
                SubState2.Name = "Group1";
                // Only the digital group uses the configured rate; the analog group always asks
                // for 100 ms.
                SubState2.UpdateRate = 100;
                SubState2.Active = true;

                sub = (Subscription)Servidor.CreateSubscription(SubState1);
                sub2 = (Subscription)Servidor.CreateSubscription(SubState2);
                
                // The item lists are filled anew on each Init, so a second Init adds no item twice.
                _digitalInputs.Clear();
                _analogInputs.Clear();
                // DInpList and AInpList must be set by OpenDriver or the form before Init runs; if
                // either is null, the loop throws and is caught below, so Ready stays false.
                foreach(string a in DInpList){
                    Opc.Da.Item item = new Opc.Da.Item();
                    item.ItemName = a;
                    _digitalInputs.Add(item);
                }
                
                foreach(string a in AInpList){
                    Opc.Da.Item item = new Opc.Da.Item();
                    item.ItemName = a;
                    _analogInputs.Add(item);
                }
                
                sub.AddItems(_digitalInputs.ToArray());
                sub2.AddItems(_analogInputs.ToArray());
                
                SubState3 = new SubscriptionState();
                SubState3.Name = "Write";
                // This group is inactive because it is used only for explicit writes, not for
                // updates from the server.
                SubState3.Active = false;

                sub3 = (Subscription)Servidor.CreateSubscription(SubState3);

                id_mensagem_status = "Occorreu um sucesso na inicialização";
                ReadyStatus = true;
            }
            catch (Exception ex)
            {
                ReadyStatus = false;
                id_mensagem_status = ex.Message;
                // Any failure during connection or setup shows a message box and sets Ready to
                // false. A server connected before the failure stays in Servidor, and Finish
                // disconnects it.
                MessageBox.Show(ex.Message, "Falha: driver init");
            }
           
        }

        //Função de Finalização do Driver
        public void Finish()
        {
            if (Servidor != null)
            {
                Servidor.Disconnect();
                Servidor.Dispose();
            }
        }

        //Função de Configuração do Driver
        public void Configure()
        {
            cfg = new CnfFrm();
            cfg.applyButton.Click += new EventHandler(cfg_ClickHandler);
            cfg.Tag = index;
            cfg.textBox1.Text = URL;
            cfg.textBox2.Text = UpdateRate.ToString();
            if(DInpList != null){
                cfg.DInpList = DInpList;
            }
            if(DOutList!= null){
                cfg.DOutList = DOutList;
            }
            if(AInpList != null){
                cfg.AInpList = AInpList;
            }
            if(AOutList != null){
                cfg.AOutList = AOutList;
            }
            cfg.Show();
        }

        //Evento executado ao clicar no botão de aplicar do Formulario de Configuração do Driver
        private void cfg_ClickHandler(object sender, EventArgs e)
        {
            URL = cfg.textBox1.Text;
            // If the text is not a number, TryParse sets UpdateRate to 0.
            int.TryParse(cfg.textBox2.Text, out UpdateRate);
            DInpList = cfg.DInpList;
            DOutList = cfg.DOutList;
            AInpList = cfg.AInpList;
            AOutList = cfg.AOutList;
            cfg.Close();
            cfg.Dispose();
            
            //Ajusta os valores dos novos parametros
            di_length = DInpList.Count;
            DO_length = DOutList.Count;
            ai_length = AInpList.Count;
            AO_length = AOutList.Count;
            di = new bool[di_length];
            DO = new bool[DO_length];
            ai = new float[ai_length];
            AO = new float[AO_length];
            OldAO = new float[AO_length];
            OldDO = new bool[DO_length];

            //Arumaza os valores de abertura do driver para futuro carregamento
            System.Collections.ArrayList paramsd = new System.Collections.ArrayList();
            paramsd.Add(di_length);
            paramsd.Add(DO_length);
            paramsd.Add(ai_length);
            paramsd.Add(AO_length);
            paramsd.Add(URL);
            paramsd.Add(UpdateRate);
            paramsd.Add(DInpList);
            paramsd.Add(DOutList);
            paramsd.Add(AInpList);
            paramsd.Add(AOutList);

            //Executa o Metodo de evento de configuração
            config_event(paramsd, e);
        }

        #endregion

        #region EntradaSaida

        //Função para zera a memoria de saídas digitais
        public void ResetDigitalOutputs()
        {
            for (int i = 0; i < DO_length; i++)
            {
                DO[i] = false;
                // Writes 0 only for outputs whose last written state was true, then clears DO and
                // OldDO together so the next WriteAllDigitalOutputs sees no change.
                if (OldDO[i] != DO[i])
                {
                    OldDO[i] = DO[i];
                    WriteItem(DOutList[i], 0);
                }
            }
        }

        //Função para zera a memoria de saídas analogicas
        public void ResetAnalogicOutputs()
        {
            for (int i = 0; i < AO_length; i++)
            {
                AO[i] = 0;
                if (OldAO[i] != AO[i])
                {
                    OldAO[i] = AO[i];
                    WriteItem(AOutList[i], 0);
                }
            }
        }

     
        //Função para Realizar a leitura dos estados das entradas digitais do equipamento
        public void ReadAllDigitalInputs()
        {
            //Obtem os dados do Dispositivo
            Opc.IRequest request;
            // The read completes asynchronously, so di is filled later in ReadDICompleted, not
            // when this method returns. Calling this before Init has succeeded fails, because sub
            // is still null.
            sub.Read(sub.Items, null, new ReadCompleteEventHandler(ReadDICompleted), out request);
        }

        /// <summary>
        /// Results are matched to di by position, so this assumes the server returns them in the
        /// order the items were added in Init. If more results come back than di holds (for
        /// example, after the apply button resized di to a shorter list while sub still holds the
        /// old items), the index goes out of range.
        /// </summary>
        private void ReadDICompleted(object requestHandle, Opc.Da.ItemValueResult[] results)
        {
            for (int i = 0; i < results.Length; i++)
            {
                di[i] = Convert.ToBoolean(results[i].Value);
            }
        }

        //Função para Realizar a leitura dos valores das entradas analogicas do equipamento
        public void ReadAllAnalogicInputs()
        {
            //Obtem os dados do Dispositivo
            Opc.IRequest request;
            sub2.Read(sub2.Items, null, new ReadCompleteEventHandler(ReadAICompleted), out request);
        }

        /// <summary>
        /// Same positional rule as ReadDICompleted, applied to ai and the "Group1" items.
        /// Convert.ToSingle throws on a value that cannot be converted, which ends the loop part
        /// way through.
        /// </summary>
        private void ReadAICompleted(object requestHandle, Opc.Da.ItemValueResult[] results)
        {
            for (int i = 0; i < results.Length; i++)
            {
                ai[i] = Convert.ToSingle(results[i].Value);
            }
        }

        //Função para Realizar a escrita dos estados em todas saídas digitais do equipamento
        public void WriteAllDigitalOutputs()
        {
            for (int i = 0; i < DO_length; i++)
            {
                // Only outputs that changed since the last write are sent, one WriteItem call
                // each. OldDO starts all false, so outputs that start false are never written
                // until they change.
                if (OldDO[i] != DO[i])
                {
                    OldDO[i] = DO[i];
                    // Digital outputs go to the server as the integers 1 and 0, not as booleans.
                    if (DO[i])
                    {
                        WriteItem(DOutList[i], 1);
                    }
                    else
                    {
                        WriteItem(DOutList[i], 0);
                    }

                }
            }
        }

        //Função para Realizar a escrita dos estados em todas saídas analogicas do equipamento
        public void WriteAllAnalogicOutputs()
        {
            for (int i = 0; i < AO_length; i++)
            {
                if (OldAO[i] != AO[i])
                {
                    OldAO[i] = AO[i];
                    // The value is rounded to an int before writing, so 2.6 is sent as 3 and 2.4
                    // as 2. OldAO keeps the unrounded float, so a change from 2.4 to 2.45 still
                    // triggers a write of the same 2.
                    WriteItem(AOutList[i], Convert.ToInt32(AO[i]));
                }
            }
        }

        //Função para pegar o identificador da unidade
        public string IdValue
        {
            get { return String.Empty; }
        }
    
        //Indica se o driver está pronto para uso
        public bool Ready
        {
            get { return ReadyStatus; }
        }

        //Mensagem de Status
        public string MessageStatus
        {
            get { return id_mensagem_status; }
        }

        #endregion

        #region Dispositivo

        //Função para pegar o número total de entradas digitais
        public int TotalDigitalInputsNumber
        {
            get { return di_length; }
        }

        //Função para pegar o número total de saídas digitais
        public int TotalDigitalOutputsNumber
        {
            get { return DO_length; }
        }

        //Função para pegar o número total entradas analogicas
        public int TotalAnalogicInputsNumber
        {
            get { return ai_length; }
        }

        //Função para pegar o número total de saídas analogicas
        public int TotalAnalogicsOutputNumber
        {
            get { return AO_length; }
        }

        //Se o driver fornece acesso a entres e saidas digitais
        public bool DigitalDevice
        {
            get {return true;}
        }

        //Se o driver fornece acesso a entres e saidas analogicas
        public bool AnalogicDevice
        {
            get { return true; }
        }

        //Categoria do Driver
        public string Category
        {
            get { return "OPC Protocol"; }
        }

        //Imagem de sua categoria no Driver Explorer
        public Icon ImageCategory
        {
            get { return ResourceStrings.CategoryIcon(); }
        }

        //Imagem deste driver
        public Icon ImageDriver
        {
            get { return ResourceStrings.DriverIcon(); }
        }

        //Descrição do Driver
        public string Description
        {
            get
            {
                return "O driver OPCDriver foi desenvolvido para efetuar comunicação com o dispositivo.";
            }
        }

        //Nome do Driver
        public string Name
        {
            get { return "OPC Driver"; }
        }

        #endregion

        #region Controle de IO

        public bool[] DigitalInputs()
        {
            return di;
        }

        public void DigitalOutputs(bool[] value)
        {
            // This keeps the caller's array itself, not a copy. Its length must be at least
            // DO_length, or WriteAllDigitalOutputs indexes past its end.
            DO = value;
        }

        public float[] AnalogicInputs()
        {
            return ai;
        }

        /// <summary>
        /// This keeps the caller's array itself, not a copy. Its length must be at least AO_length
        /// for WriteAllAnalogicOutputs.
        /// </summary>
        public void AnalogicOutputs(float[] value)
        {
            AO = value;
        }

        public bool[] DigitalOutputs()
        {
            return DO;
        }

        public float[] AnalogicOutputs()
        {
            return AO;
        }

        #endregion

        #region PLC

        public void PLCStatus(bool status)
        {

        }
        #endregion

        /// <summary>
        /// Writes one value through the inactive "Write" subscription: clears whatever it held,
        /// adds only this item, copies the server handle the server assigned, then writes. The
        /// subscription holds at most one item between calls, so the write list and sub3.Items line
        /// up by position.
        /// </summary>
        private void WriteItem(string nome, int valor)
        {
            // Without this removal, items from earlier writes would stay in the subscription and
            // sub3.Items[ii] would no longer match values[ii].
            sub3.RemoveItems(sub3.Items);
            List<Item> items = new List<Item>();
            List<ItemValue> values = new List<ItemValue>();

            Opc.Da.Item item = new Opc.Da.Item();
            item.ItemName = nome;
        

            Opc.Da.ItemValue value = new Opc.Da.ItemValue(item);
             value.Value = valor;
            items.Add(item);
            values.Add(value);
            sub3.AddItems(items.ToArray());

            for (int ii = 0; ii < values.Count; ii++)
            {
                // The server handle only exists after AddItems, so it is copied after adding and
                // before Write, matching by index.
                values[ii].ServerHandle = sub3.Items[ii].ServerHandle;
            }

            sub3.Write(values.ToArray());
        }
    }
}
