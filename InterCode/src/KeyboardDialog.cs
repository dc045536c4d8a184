/*
 * Shows a modal one-line text prompt. OK and Cancel carry DialogResult values, so ShowDialog
 * closes on either, and the caller decides from the result whether to use InputText.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InterCode
{
    /// <summary>
    /// Text entry of the HMI runtimes: a script's Keyboard() shows it and reads InputText.
    /// </summary>
    public class KeyboardDialog : Form
    {
        private TextBox input = new TextBox();

        public KeyboardDialog()
        {
            Text = "Keyboard";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(304, 64);
            input.SetBounds(4, 4, 296, 24);
            Controls.Add(input);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(144, 34, 76, 26);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(224, 34, 76, 26);
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter presses OK and Escape presses Cancel, so both end the dialog without a mouse.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string InputText
        {
            // Returns the box's text whichever button closed the dialog.
            get { return input.Text; }
        }
    }
}
