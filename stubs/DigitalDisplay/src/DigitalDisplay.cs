// Stand-in for the third-party DigitalDisplay control (DigitalDisplay.dll), which is not in the
// code and not served by a registry. It holds only the members the HMI designer and runtimes use
// and draws its Text plainly as digits on a two-colour background.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DigDisplay
{
    /// <summary>
    /// Shows Text, aligned left or right, on a gradient from BackColor_1 to BackColor_2. Text
    /// longer than TotalCharCount characters keeps its last characters.
    /// Click comes from Control on mouse input.
    /// </summary>
    public class DigitalDisplay : Control
    {
        public enum Alignment
        {
            Left,
            Right
        }

        private int totalCharCount = 8;
        private Alignment textAlignment = Alignment.Right;
        private Color backColor1 = Color.Black;
        private Color backColor2 = Color.DimGray;

        public DigitalDisplay()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            ForeColor = Color.Lime;
            Font = new Font(FontFamily.GenericMonospace, 14f, FontStyle.Bold);
            Size = new Size(120, 32);
        }

        public int TotalCharCount
        {
            get { return totalCharCount; }
            set { totalCharCount = Math.Max(value, 1); Invalidate(); }
        }

        public Alignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; Invalidate(); }
        }

        public Color BackColor_1
        {
            get { return backColor1; }
            set { backColor1 = value; Invalidate(); }
        }

        public Color BackColor_2
        {
            get { return backColor2; }
            set { backColor2 = value; Invalidate(); }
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
            if (r.Width <= 0 || r.Height <= 0)
                return;
            using (Brush b = new LinearGradientBrush(r, backColor1, backColor2, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(b, r);
            string text = Text ?? string.Empty;
            if (text.Length > totalCharCount)
                text = text.Substring(text.Length - totalCharCount);
            TextRenderer.DrawText(e.Graphics, text, Font, r, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix
                | (textAlignment == Alignment.Left ? TextFormatFlags.Left : TextFormatFlags.Right));
        }
    }
}
