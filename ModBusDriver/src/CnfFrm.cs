/*
 * Lays out a fixed dialog for ModBus driver settings, where two radio buttons choose RTU or TCP
 * mode and AddField places each labelled text box on a two-column grid. Checking either radio
 * button runs one handler that enables the serial port and unit fields for RTU, or the IP and TCP
 * port fields otherwise. The fields and the OK button are public, so the code that opens the form
 * fills and reads them directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lorrerix.ExternalDriver
{
    /// <summary>
    /// Formulário de configuração do driver ModBus: modo (RTU ou TCP), parâmetros de comunicação,
    /// primeiro endereço e quantidade de cada grupo de entradas e saídas.
    /// </summary>
    public class CnfFrm : Form
    {
        public RadioButton radioButton1;
        public RadioButton radioButton2;
        public TextBox textBox1;
        public TextBox textBox2;
        public TextBox textBox3;
        public TextBox textBox4;
        public TextBox textBox5;
        public TextBox textBox6;
        public TextBox textBox7;
        public TextBox textBox8;
        public TextBox textBox9;
        public TextBox textBox10;
        public TextBox textBox11;
        public TextBox textBox12;
        public TextBox textBox13;
        public Button button_ok;

        public CnfFrm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.radioButton1 = new RadioButton();
            this.radioButton1.Text = "RTU (serial)";
            this.radioButton1.Location = new Point(12, 12);
            this.radioButton1.Size = new Size(120, 20);
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            this.radioButton2 = new RadioButton();
            this.radioButton2.Text = "Ethernet (TCP/IP)";
            this.radioButton2.Location = new Point(150, 12);
            this.radioButton2.Size = new Size(140, 20);
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.radioButton2);

            this.textBox1 = AddField("Porta serial (porta;baud;bits;paridade;stop)", 0, 0, 2);
            this.textBox4 = AddField("Unidade (unit id)", 1, 0, 1);
            this.textBox2 = AddField("Endereço IP", 2, 0, 1);
            this.textBox3 = AddField("Porta TCP", 2, 1, 1);
            this.textBox13 = AddField("Intervalo de leitura (ms)", 3, 0, 1);
            this.textBox5 = AddField("Primeira entrada digital", 4, 0, 1);
            this.textBox6 = AddField("Entradas digitais", 4, 1, 1);
            this.textBox8 = AddField("Primeira saída digital", 5, 0, 1);
            this.textBox7 = AddField("Saídas digitais", 5, 1, 1);
            this.textBox10 = AddField("Primeira entr. analógica", 6, 0, 1);
            this.textBox9 = AddField("Entradas analógicas", 6, 1, 1);
            this.textBox12 = AddField("Primeira saída analógica", 7, 0, 1);
            this.textBox11 = AddField("Saídas analógicas", 7, 1, 1);

            this.button_ok = new Button();
            this.button_ok.Text = "OK";
            this.button_ok.Location = new Point(12, 370);
            this.button_ok.Size = new Size(276, 30);
            this.Controls.Add(this.button_ok);

            this.ClientSize = new Size(300, 412);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = "Configuração ModBus";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Rótulo e caixa de texto na linha e coluna dadas (duas colunas por linha).
        /// </summary>
        private TextBox AddField(string caption, int row, int column, int columns)
        {
            Label label = new Label();
            label.Text = caption;
            // Rows are 41 pixels apart, with the box 16 below its label; e.g. row 2, column 1 puts
            // the label at (156, 122) and the box at (156, 138), and columns = 2 makes the box 276
            // wide.
            label.Location = new Point(12 + column * 144, 40 + row * 41);
            label.Size = new Size(144 * columns - 6, 15);
            TextBox textBox = new TextBox();
            textBox.Location = new Point(12 + column * 144, 56 + row * 41);
            textBox.Size = new Size(144 * columns - 12, 20);
            this.Controls.Add(label);
            this.Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// Habilita os campos do modo escolhido: porta serial e unidade em RTU, IP e porta em TCP.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so it runs for the one checked and the one
            // unchecked; it reads only radioButton1, so both runs give the same result.
            textBox1.Enabled = textBox4.Enabled = radioButton1.Checked;
            textBox2.Enabled = textBox3.Enabled = !radioButton1.Checked;
        }
    }
}
