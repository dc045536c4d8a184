/*
 * Simple fixed-size dialog that lets the user pick one of two parallel port base addresses with
 * radio buttons. The button and both radio buttons are public so the owning driver can preset,
 * read and handle them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Lorrerix
{
	public class ConfigFrm : Form
	{
		public ConfigFrm()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.radioButton1 = new RadioButton();
			this.radioButton2 = new RadioButton();
			this.button1 = new Button();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 20);
			this.label1.Name = "label1";
			this.label1.Size = new Size(85, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "LPT1 Address:";
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new Point(116, 20);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new Size(86, 17);
			this.radioButton1.TabIndex = 1;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "0x378 (888)";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new Point(116, 43);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new Size(86, 17);
			this.radioButton2.TabIndex = 2;
			this.radioButton2.Text = "0x278 (632)";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.button1.Location = new Point(15, 82);
			this.button1.Name = "button1";
			this.button1.Size = new Size(265, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(292, 115);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.radioButton2);
			base.Controls.Add(this.radioButton1);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.Name = "ConfigFrm";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Parallel port config";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private Label label1;

		public Button button1;

		public RadioButton radioButton1;

		public RadioButton radioButton2;
	}
}
