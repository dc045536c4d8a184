using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Lorrerix.ExternalDriver
{
    public partial class ConfigFrm : Form
    {
        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.applyButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.outputsComboBox = new System.Windows.Forms.ComboBox();
            this.inputsComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(12, 188);
            this.applyButton.Name = "bt_cancela";
            this.applyButton.Size = new System.Drawing.Size(235, 38);
            this.applyButton.TabIndex = 0;
            this.applyButton.Text = "Salvar";
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Modelo de Controle";
            // 
            // outputsComboBox
            // 
            this.outputsComboBox.FormattingEnabled = true;
            this.outputsComboBox.Location = new System.Drawing.Point(145, 144);
            this.outputsComboBox.Name = "cb_output";
            this.outputsComboBox.Size = new System.Drawing.Size(102, 21);
            this.outputsComboBox.TabIndex = 15;
            this.outputsComboBox.Text = "16";
            // 
            // inputsComboBox
            // 
            this.inputsComboBox.FormattingEnabled = true;
            this.inputsComboBox.Location = new System.Drawing.Point(145, 107);
            this.inputsComboBox.Name = "cb_inputs";
            this.inputsComboBox.Size = new System.Drawing.Size(102, 21);
            this.inputsComboBox.TabIndex = 14;
            this.inputsComboBox.Text = "16";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 147);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(119, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Total de Saídas (Byte 8)";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(111, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Total de Entradas (Byte 8)";
            // 
            // addressTextBox
            // 
            this.addressTextBox.Location = new System.Drawing.Point(148, 15);
            this.addressTextBox.Name = "tb_IP";
            this.addressTextBox.Size = new System.Drawing.Size(102, 20);
            this.addressTextBox.TabIndex = 16;
            this.addressTextBox.Text = "127.0.0.1";
            this.addressTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(148, 49);
            this.portTextBox.Name = "tb_port";
            this.portTextBox.Size = new System.Drawing.Size(102, 20);
            this.portTextBox.TabIndex = 18;
            this.portTextBox.Text = "8080";
            this.portTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "Porta";
            // 
            // ConfigFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(276, 238);
            this.Controls.Add(this.portTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.addressTextBox);
            this.Controls.Add(this.outputsComboBox);
            this.Controls.Add(this.inputsComboBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.applyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ConfigFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configurar TCPIP Client";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.InitializeDefaultValues);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        internal Button applyButton;
        private Label label1;
        internal ComboBox outputsComboBox;
        internal ComboBox inputsComboBox;
        private Label label7;
        private Label label4;
        internal TextBox addressTextBox;
        internal TextBox portTextBox;
        private Label label3;
    }
}
