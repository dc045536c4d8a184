// Stand-in for the third-party GraphLed control (GraphLed.dll), which is not in the code and not
// served by a registry. It holds only the members the HMI runtimes use and draws a plain LED.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GraphLed
{
    /// <summary>
    /// A round LED: lit in Color when On, dark otherwise. Click comes from Control on mouse input.
    /// </summary>
    public class GraphLed : Control
    {
        private Color color = Color.Lime;
        private bool on;

        public GraphLed()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(24, 24);
        }

        public Color Color
        {
            get { return color; }
            set { color = value; Invalidate(); }
        }

        public bool On
        {
            get { return on; }
            set { on = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = new Rectangle(1, 1, Math.Max(Width - 3, 1), Math.Max(Height - 3, 1));
            using (Brush b = new SolidBrush(on ? color : ControlPaint.Dark(color, 0.5f)))
                e.Graphics.FillEllipse(b, r);
            e.Graphics.DrawEllipse(Pens.Black, r);
        }
    }
}
