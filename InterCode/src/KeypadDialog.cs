/*
 * Builds a fixed-size numeric keypad dialog with a right-aligned text box above a three-column
 * grid of fifteen buttons. Digit, point and sign keys edit the text, and OK or Cancel close the
 * dialog with that result. The caller shows the dialog and then reads NumPad, which parses
 * whatever text the keys left.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace InterCode
{
    /// <summary>
    /// Numeric keypad of the HMI runtimes: a script's KeyPad() shows it and reads NumPad.
    /// </summary>
    public class KeypadDialog : Form
    {
        private TextBox display = new TextBox();

        public KeypadDialog()
        {
            Text = "KeyPad";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(184, 232);
            display.SetBounds(4, 4, 176, 24);
            display.TextAlign = HorizontalAlignment.Right;
            Controls.Add(display);
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "-", "C", "OK", "Cancel" };
            for (int i = 0; i < keys.Length; i++)
            {
                Button key = new Button();
                key.Text = keys[i];
                // Index i maps to column i % 3 and row i / 3, giving five rows of three; e.g. i =
                // 13 ("OK") lands at x = 4 + 1 * 60 = 64, y = 32 + 4 * 40 = 192.
                key.SetBounds(4 + (i % 3) * 60, 32 + (i / 3) * 40, 56, 36);
                key.Click += new EventHandler(Key_Click);
                Controls.Add(key);
                // Setting DialogResult makes a click close the modal dialog, and AcceptButton and
                // CancelButton also bind Enter and Esc to these keys.
                if (keys[i] == "OK") { key.DialogResult = DialogResult.OK; AcceptButton = key; }
                if (keys[i] == "Cancel") { key.DialogResult = DialogResult.Cancel; CancelButton = key; }
            }
        }

        /// <summary>
        /// The number entered, with '.' as the decimal point; 0 when the text is no number.
        /// </summary>
        public double NumPad
        {
            get
            {
                double value;
                // The TryParse result is ignored because a failed parse leaves value at 0, so an
                // empty display or a lone "-" or "." reads as 0.
                double.TryParse(display.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                return value;
            }
        }

        private void Key_Click(object sender, EventArgs e)
        {
            string key = ((Button)sender).Text;
            // C clears and - toggles a leading minus. Other one-character keys append, while OK
            // and Cancel fall through and only close the dialog.
            if (key == "C")
                display.Text = string.Empty;
            else if (key == "-")
                display.Text = display.Text.StartsWith("-") ? display.Text.Substring(1) : "-" + display.Text;
            else if (key.Length == 1)
                display.Text += key;
        }
    }
}
