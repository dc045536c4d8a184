/*
 * Fixed-size dialog with one serial-number text box (seven characters at most) and an OK button.
 * Both are public so SysaZa.Configure can prefill the box and handle the click.
 */
namespace Lorrerix
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class configFrm : Form
    {
        private IContainer components;
        private Label labelSN;
        public TextBox textBox1;
        public Button button1;

        public configFrm() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSN = new Label();

            this.textBox1 = new TextBox();

            this.button1 = new Button();

            base.SuspendLayout();

            this.labelSN.AutoSize = true;
            this.labelSN.Location = new Point(12, 18);
            this.labelSN.Name = "labelSN";
            this.labelSN.Size = new Size(340, 13);
            this.labelSN.TabIndex = 0;
            this.labelSN.Text = "Please Insert Serial Number (Leave it blank if you only have one board connected!)";

            this.textBox1.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.textBox1.ForeColor = Color.FromArgb(0, 0, 192);
            this.textBox1.Location = new Point(122, 43);
            this.textBox1.MaxLength = 7;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(100, 24);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "";
            this.textBox1.TextAlign = HorizontalAlignment.Center;

            this.button1.Location = new Point(122, 83);
            this.button1.Name = "button1";
            this.button1.Size = new Size(100, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(373, 118);

            base.Controls.Add(this.button1);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.labelSN);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Name = "configFrm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Driver";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

    }
}
