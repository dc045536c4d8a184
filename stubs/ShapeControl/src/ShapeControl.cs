// Stand-in for the third-party ShapeControl control (ShapeControl.dll), which is not in the code
// and not served by a registry. It holds only the members the HMI designer and runtimes use and
// draws its shape plainly.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Shapes
{
    /// <summary>
    /// The shape that a ShapeControl draws.
    /// </summary>
    public enum ShapeType
    {
        Rectangle,
        Ellipse
    }

    /// <summary>
    /// A shape filled with BackColor, or with a gradient from CenterColor to SurroundColor when
    /// UseGradient is set, outlined in BorderColor and showing Text in its middle. Outside the
    /// shape the parent's colour shows. Click and DoubleClick come from Control on mouse input.
    /// </summary>
    public class ShapeControl : Control
    {
        private Color borderColor = Color.Black;
        private int borderWidth = 1;
        private Color centerColor = Color.White;
        private Color surroundColor = Color.Gray;
        private ShapeType shape = ShapeType.Rectangle;
        private bool useGradient;

        public ShapeControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(80, 80);
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; Invalidate(); }
        }

        public Color CenterColor
        {
            get { return centerColor; }
            set { centerColor = value; Invalidate(); }
        }

        public Color SurroundColor
        {
            get { return surroundColor; }
            set { surroundColor = value; Invalidate(); }
        }

        public ShapeType Shape
        {
            get { return shape; }
            set { shape = value; Invalidate(); }
        }

        public bool UseGradient
        {
            get { return useGradient; }
            set { useGradient = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(Parent != null ? Parent.BackColor : SystemColors.Control);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int inset = Math.Max(borderWidth, 1);
            Rectangle r = new Rectangle(inset / 2, inset / 2, Width - inset, Height - inset);
            if (r.Width <= 0 || r.Height <= 0)
                return;
            using (GraphicsPath path = new GraphicsPath())
            {
                if (shape == ShapeType.Ellipse)
                    path.AddEllipse(r);
                else
                    path.AddRectangle(r);
                if (useGradient)
                {
                    using (PathGradientBrush b = new PathGradientBrush(path))
                    {
                        b.CenterColor = centerColor;
                        b.SurroundColors = new Color[] { surroundColor };
                        e.Graphics.FillPath(b, path);
                    }
                }
                else
                {
                    using (Brush b = new SolidBrush(BackColor))
                        e.Graphics.FillPath(b, path);
                }
                if (BackgroundImage != null)
                {
                    e.Graphics.SetClip(path);
                    e.Graphics.DrawImage(BackgroundImage, r);
                    e.Graphics.ResetClip();
                }
                if (borderWidth > 0)
                {
                    using (Pen p = new Pen(borderColor, borderWidth))
                        e.Graphics.DrawPath(p, path);
                }
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
