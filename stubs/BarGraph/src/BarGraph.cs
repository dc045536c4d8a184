// Stand-in for the third-party GraphComponents bar graph control (BarGraph.dll), which is not in
// the code and not served by a registry. It holds only the members the HMI designer and runtimes
// use and draws a plain bar at its value. The enums hold every member name that the designer
// and the two runtimes use.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GraphComponents
{
    /// <summary>
    /// Direction the bar grows in: UpDonw and Vertical grow upwards, LeftRight and Horizontal to
    /// the right.
    /// </summary>
    public enum Orientation
    {
        UpDonw,
        LeftRight,
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Where the value is written: inside the bar area (Center, Near), beside it (Left, Right),
    /// above it (Up, Above), below it (Down, Below) or not at all (None).
    /// </summary>
    public enum TextAlignment
    {
        Center,
        Near,
        Left,
        Right,
        Up,
        Down,
        Above,
        Below,
        None
    }

    /// <summary>
    /// Part of the scale that carries tick marks (one every tenth of the range).
    /// </summary>
    public enum Graduation
    {
        None,
        NoGraduation,
        Small,
        Medium,
        Large,
        OneThird,
        TwoThird,
        Complete,
        A0_100,
        B_20_80,
        A_30_70
    }

    /// <summary>
    /// A bar filled from MinimumValue up to BarValue, in AboveRangeColor above AboveRangeValue,
    /// in BelowRangeColor below BelowRangeValue and in BarColor between. Click comes from Control
    /// on mouse input.
    /// </summary>
    public class BarGraph : Control
    {
        private Color aboveRangeColor = Color.Red;
        private float aboveRangeValue = 80f;
        private Color barColor = Color.Green;
        private float barValue;
        private Color belowRangeColor = Color.Yellow;
        private float belowRangeValue = 20f;
        private float maximumValue = 100f;
        private float minimumValue;
        private bool showRangeLines = true;
        private bool showRangeValues = true;
        private BorderStyle borderStyle = BorderStyle.FixedSingle;
        private Orientation barOrientation = Orientation.Vertical;
        private TextAlignment valueAlignment = TextAlignment.Center;
        private Graduation barGraduation = Graduation.None;

        public BarGraph()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(60, 150);
        }

        public Color AboveRangeColor { get { return aboveRangeColor; } set { aboveRangeColor = value; Invalidate(); } }
        public float AboveRangeValue { get { return aboveRangeValue; } set { aboveRangeValue = value; Invalidate(); } }
        public Color BarColor { get { return barColor; } set { barColor = value; Invalidate(); } }
        public float BarValue { get { return barValue; } set { barValue = value; Invalidate(); } }
        public Color BelowRangeColor { get { return belowRangeColor; } set { belowRangeColor = value; Invalidate(); } }
        public float BelowRangeValue { get { return belowRangeValue; } set { belowRangeValue = value; Invalidate(); } }
        public float MaximumValue { get { return maximumValue; } set { maximumValue = value; Invalidate(); } }
        public float MinimumValue { get { return minimumValue; } set { minimumValue = value; Invalidate(); } }
        public bool ShowRangeLines { get { return showRangeLines; } set { showRangeLines = value; Invalidate(); } }
        public bool ShowRangeValues { get { return showRangeValues; } set { showRangeValues = value; Invalidate(); } }
        public BorderStyle BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
        public Orientation BarOrientation { get { return barOrientation; } set { barOrientation = value; Invalidate(); } }
        public TextAlignment ValueAlignment { get { return valueAlignment; } set { valueAlignment = value; Invalidate(); } }
        public Graduation BarGraduation { get { return barGraduation; } set { barGraduation = value; Invalidate(); } }

        private bool Vertical
        {
            get { return barOrientation == Orientation.UpDonw || barOrientation == Orientation.Vertical; }
        }

        /// <summary>
        /// Part of the range (0 to 1) that v stands at, held inside the range.
        /// </summary>
        private float Fraction(float v)
        {
            float span = maximumValue - minimumValue;
            if (span <= 0f)
                return 0f;
            return Math.Max(0f, Math.Min(1f, (v - minimumValue) / span));
        }

        /// <summary>
        /// The rectangle of the bar area from the scale's start up to fraction f.
        /// </summary>
        private RectangleF Part(RectangleF area, float f)
        {
            if (Vertical)
                return new RectangleF(area.X, area.Bottom - area.Height * f, area.Width, area.Height * f);
            return new RectangleF(area.X, area.Y, area.Width * f, area.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle client = ClientRectangle;
            if (client.Width < 8 || client.Height < 8)
                return;
            RectangleF area = RectangleF.Inflate(client, -4, -4);
            if (valueAlignment == TextAlignment.Up || valueAlignment == TextAlignment.Above)
                area = new RectangleF(area.X, area.Y + Font.Height, area.Width, area.Height - Font.Height);
            else if (valueAlignment == TextAlignment.Down || valueAlignment == TextAlignment.Below)
                area.Height -= Font.Height;

            Color fill = barValue > aboveRangeValue ? aboveRangeColor : barValue < belowRangeValue ? belowRangeColor : barColor;
            using (Brush b = new SolidBrush(fill))
                g.FillRectangle(b, Part(area, Fraction(barValue)));
            g.DrawRectangle(Pens.Gray, area.X, area.Y, area.Width, area.Height);

            float from = 0f, to = 1f;
            switch (barGraduation)
            {
                case Graduation.None:
                case Graduation.NoGraduation:
                    to = -1f;
                    break;
                case Graduation.OneThird: to = 1f / 3f; break;
                case Graduation.TwoThird: to = 2f / 3f; break;
                case Graduation.B_20_80: from = 0.2f; to = 0.8f; break;
                case Graduation.A_30_70: from = 0.3f; to = 0.7f; break;
            }
            for (float f = from; f <= to + 0.001f; f += 0.1f)
                DrawMark(g, area, f, Pens.Black, 0.25f);

            if (showRangeLines)
            {
                DrawMark(g, area, Fraction(aboveRangeValue), Pens.Red, 1f);
                DrawMark(g, area, Fraction(belowRangeValue), Pens.Blue, 1f);
            }
            if (showRangeValues)
            {
                DrawNumber(g, area, aboveRangeValue);
                DrawNumber(g, area, belowRangeValue);
            }

            if (valueAlignment != TextAlignment.None)
            {
                TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
                switch (valueAlignment)
                {
                    case TextAlignment.Left: flags |= TextFormatFlags.Left | TextFormatFlags.VerticalCenter; break;
                    case TextAlignment.Right: flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter; break;
                    case TextAlignment.Up:
                    case TextAlignment.Above: flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.Top; break;
                    case TextAlignment.Down:
                    case TextAlignment.Below: flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom; break;
                    case TextAlignment.Near: flags |= TextFormatFlags.HorizontalCenter | (Vertical ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter); break;
                    default: flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter; break;
                }
                TextRenderer.DrawText(g, barValue.ToString("0.##"), Font, client, ForeColor, flags);
            }

            if (borderStyle == BorderStyle.FixedSingle)
                ControlPaint.DrawBorder(g, client, Color.Black, ButtonBorderStyle.Solid);
            else if (borderStyle == BorderStyle.Fixed3D)
                ControlPaint.DrawBorder3D(g, client, Border3DStyle.Sunken);
        }

        /// <summary>
        /// A line across the bar area at fraction f, over the given part of its width.
        /// </summary>
        private void DrawMark(Graphics g, RectangleF area, float f, Pen pen, float length)
        {
            if (Vertical)
            {
                float y = area.Bottom - area.Height * f;
                g.DrawLine(pen, area.X, y, area.X + area.Width * length, y);
            }
            else
            {
                float x = area.X + area.Width * f;
                g.DrawLine(pen, x, area.Bottom, x, area.Bottom - area.Height * length);
            }
        }

        private void DrawNumber(Graphics g, RectangleF area, float v)
        {
            float f = Fraction(v);
            PointF p = Vertical ? new PointF(area.X, area.Bottom - area.Height * f - Font.Height)
                                : new PointF(area.X + area.Width * f, area.Y);
            using (Brush b = new SolidBrush(ForeColor))
                g.DrawString(v.ToString("0.##"), Font, b, p);
        }
    }
}
