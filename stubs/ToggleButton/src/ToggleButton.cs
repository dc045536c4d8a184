// Stand-in for the third-party ToggleButton control (ToggleButton.dll), which is not in the code
// and not served by a registry. It holds only the members the HMI runtimes use and draws a plain
// button, raised when released and sunken when On.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ToggleButton
{
    /// <summary>
    /// A push button. Interlocked, each press flips On and it stays; otherwise On follows the
    /// mouse button (true while pressed). OnMyClickDown is raised after On is set on press,
    /// OnMyClickUp after release.
    /// </summary>
    public class ToggleButton : Control
    {
        private Color textColor = Color.Black;
        private bool on;
        private bool interlocked;

        public event EventHandler OnMyClickDown;
        public event EventHandler OnMyClickUp;

        public ToggleButton()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(75, 23);
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; Invalidate(); }
        }

        public bool On
        {
            get { return on; }
            set { on = value; Invalidate(); }
        }

        public bool Interlocked
        {
            get { return interlocked; }
            set { interlocked = value; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            On = interlocked ? !on : true;
            if (OnMyClickDown != null)
                OnMyClickDown(this, EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (!interlocked)
                On = false;
            if (OnMyClickUp != null)
                OnMyClickUp(this, EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            if (on)
            {
                using (Brush b = new SolidBrush(ControlPaint.Dark(BackColor, 0.1f)))
                    e.Graphics.FillRectangle(b, r);
            }
            ControlPaint.DrawBorder3D(e.Graphics, r, on ? Border3DStyle.Sunken : Border3DStyle.Raised);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, textColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
