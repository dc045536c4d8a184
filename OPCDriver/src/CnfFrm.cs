/*
 * Builds the OPC driver settings dialog, with single-line boxes for the server URL and update rate
 * and four multi-line boxes for the digital and analog input and output items, one item per line.
 * The list properties copy a List<string> into a box's lines and read it back through Items. Items
 * trims each line and drops blank ones, so a round trip can lose empty entries and surrounding
 * spaces. AddBox places each caption with its box 16 pixels below.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Lorrerix.ExternalDriver
{
    //Formulario de Configuração do Driver OPC: URL do servidor, taxa de atualização e os itens de cada grupo de portas (um por linha)
    public class CnfFrm : Form
    {
        public TextBox textBox1; //URL do Servidor OPC
        public TextBox textBox2; //Taxa de Atualização em ms
        public Button applyButton;
        private TextBox dInpBox;
        private TextBox dOutBox;
        private TextBox aInpBox;
        private TextBox aOutBox;

        public CnfFrm()
        {
            InitializeComponent();
        }

        //Itens das Entradas Digitais
        public List<string> DInpList
        {
            get { return Items(dInpBox); }
            // Setting null throws, since ToArray is called on value.
            set { dInpBox.Lines = value.ToArray(); }
        }

        //Itens das Saídas Digitais
        public List<string> DOutList
        {
            get { return Items(dOutBox); }
            set { dOutBox.Lines = value.ToArray(); }
        }

        //Itens das Entradas Analogicas
        public List<string> AInpList
        {
            get { return Items(aInpBox); }
            set { aInpBox.Lines = value.ToArray(); }
        }

        //Itens das Saídas Analogicas
        public List<string> AOutList
        {
            get { return Items(aOutBox); }
            set { aOutBox.Lines = value.ToArray(); }
        }

        //Uma linha não vazia por item
        private static List<string> Items(TextBox box)
        {
            List<string> items = new List<string>();
            foreach (string line in box.Lines)
            {
                // For example, the lines "  a ", "" and "   " yield the single item "a".
                if (line.Trim().Length > 0)
                {
                    items.Add(line.Trim());
                }
            }
            return items;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBox1 = AddBox("URL do Servidor OPC", 12, 12, 456, 20);
            this.textBox2 = AddBox("Taxa de Atualização (ms)", 12, 56, 160, 20);
            this.dInpBox = AddBox("Entradas Digitais", 12, 100, 222, 120);
            this.dOutBox = AddBox("Saídas Digitais", 246, 100, 222, 120);
            this.aInpBox = AddBox("Entradas Analogicas", 12, 244, 222, 120);
            this.aOutBox = AddBox("Saídas Analogicas", 246, 244, 222, 120);
            this.applyButton = new Button();
            this.applyButton.Text = "Aplicar";
            this.applyButton.Location = new Point(12, 376);
            this.applyButton.Size = new Size(456, 30);
            this.Controls.Add(this.applyButton);
            this.ClientSize = new Size(480, 418);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = "Configuração OPC Driver";
            this.ResumeLayout(false);
        }

        private TextBox AddBox(string caption, int x, int y, int width, int height)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(x, y);
            label.Size = new Size(width, 15);
            TextBox box = new TextBox();
            // Boxes taller than 20 pixels become multi-line with a vertical scroll bar, so the URL
            // and rate boxes, at height 20, stay single-line.
            box.Multiline = height > 20;
            box.ScrollBars = box.Multiline ? ScrollBars.Vertical : ScrollBars.None;
            box.Location = new Point(x, y + 16);
            box.Size = new Size(width, height);
            this.Controls.Add(label);
            this.Controls.Add(box);
            return box;
        }
    }
}
