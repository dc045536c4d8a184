// Stand-in for the third-party AGauge control (Gauges.dll), which is not in the code and not
// served by a registry. It holds only the members the HMI designer and runtimes use and draws a
// plain round gauge: base arc, coloured ranges, scale lines with numbers and a needle at Value.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AGaugeApp
{
    /// <summary>
    /// Angles are in degrees, clockwise from three o'clock: MinValue stands at BaseArcStart and
    /// MaxValue at BaseArcStart + BaseArcSweep. Radii are measured from Center. Click comes from
    /// Control on mouse input.
    /// </summary>
    public class AGauge : Control
    {
        /// <summary>
        /// Colour of the needle's pointer.
        /// </summary>
        public enum NeedleColorEnum
        {
            Gray,
            Red,
            Green,
            Blue,
            Yellow
        }

        private Color baseArcColor = Color.Gray;
        private int baseArcRadius = 60, baseArcStart = 135, baseArcSweep = 270, baseArcWidth = 2;
        private Point center = new Point(75, 75);
        private float maxValue = 100f, minValue, value;
        private NeedleColorEnum needleColor1 = NeedleColorEnum.Gray;
        private Color needleColor2 = Color.DimGray;
        private int needleRadius = 55, needleType, needleWidth = 2;
        private Color[] rangesColor = { Color.LightGreen, Color.Red };
        private bool[] rangesEnabled = { true, true };
        private float[] rangesStartValue = { 0f, 80f }, rangesEndValue = { 80f, 100f };
        private int[] rangesInnerRadius = { 50, 50 }, rangesOuterRadius = { 58, 58 };
        private Color scaleLinesInterColor = Color.Black, scaleLinesMajorColor = Color.Black, scaleLinesMinorColor = Color.Gray;
        private int scaleLinesInterInnerRadius = 52, scaleLinesInterOuterRadius = 60, scaleLinesInterWidth = 1;
        private int scaleLinesMajorInnerRadius = 50, scaleLinesMajorOuterRadius = 60, scaleLinesMajorWidth = 2;
        private float scaleLinesMajorStepValue = 10f;
        private int scaleLinesMinorInnerRadius = 55, scaleLinesMinorOuterRadius = 60, scaleLinesMinorWidth = 1, scaleLinesMinorNumOf = 1;
        private Color scaleNumbersColor = Color.Black;
        private string scaleNumbersFormat = string.Empty;
        private int scaleNumbersRadius = 40, scaleNumbersRotation, scaleNumbersStartScaleLine = 1, scaleNumbersStepScaleLines = 1;

        public AGauge()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(150, 150);
        }

        public Color BaseArcColor { get { return baseArcColor; } set { baseArcColor = value; Invalidate(); } }
        public int BaseArcRadius { get { return baseArcRadius; } set { baseArcRadius = value; Invalidate(); } }
        public int BaseArcStart { get { return baseArcStart; } set { baseArcStart = value; Invalidate(); } }
        public int BaseArcSweep { get { return baseArcSweep; } set { baseArcSweep = value; Invalidate(); } }
        public int BaseArcWidth { get { return baseArcWidth; } set { baseArcWidth = value; Invalidate(); } }
        public Point Center { get { return center; } set { center = value; Invalidate(); } }
        public float MaxValue { get { return maxValue; } set { maxValue = value; Invalidate(); } }
        public float MinValue { get { return minValue; } set { minValue = value; Invalidate(); } }
        public float Value { get { return value; } set { this.value = value; Invalidate(); } }
        public NeedleColorEnum NeedleColor1 { get { return needleColor1; } set { needleColor1 = value; Invalidate(); } }
        public Color NeedleColor2 { get { return needleColor2; } set { needleColor2 = value; Invalidate(); } }
        public int NeedleRadius { get { return needleRadius; } set { needleRadius = value; Invalidate(); } }
        /// <summary>
        /// NeedleType is kept but never read here, so every value draws the same plain line and
        /// hub; in the AGauge control it chooses between differently shaped needles.
        /// </summary>
        public int NeedleType { get { return needleType; } set { needleType = value; Invalidate(); } }
        public int NeedleWidth { get { return needleWidth; } set { needleWidth = value; Invalidate(); } }
        public Color[] RangesColor { get { return rangesColor; } set { rangesColor = value; Invalidate(); } }
        public bool[] RangesEnabled { get { return rangesEnabled; } set { rangesEnabled = value; Invalidate(); } }
        public float[] RangesStartValue { get { return rangesStartValue; } set { rangesStartValue = value; Invalidate(); } }
        public float[] RangesEndValue { get { return rangesEndValue; } set { rangesEndValue = value; Invalidate(); } }
        public int[] RangesInnerRadius { get { return rangesInnerRadius; } set { rangesInnerRadius = value; Invalidate(); } }
        public int[] RangesOuterRadius { get { return rangesOuterRadius; } set { rangesOuterRadius = value; Invalidate(); } }
        public Color ScaleLinesInterColor { get { return scaleLinesInterColor; } set { scaleLinesInterColor = value; Invalidate(); } }
        public int ScaleLinesInterInnerRadius { get { return scaleLinesInterInnerRadius; } set { scaleLinesInterInnerRadius = value; Invalidate(); } }
        public int ScaleLinesInterOuterRadius { get { return scaleLinesInterOuterRadius; } set { scaleLinesInterOuterRadius = value; Invalidate(); } }
        public int ScaleLinesInterWidth { get { return scaleLinesInterWidth; } set { scaleLinesInterWidth = value; Invalidate(); } }
        public Color ScaleLinesMajorColor { get { return scaleLinesMajorColor; } set { scaleLinesMajorColor = value; Invalidate(); } }
        public int ScaleLinesMajorInnerRadius { get { return scaleLinesMajorInnerRadius; } set { scaleLinesMajorInnerRadius = value; Invalidate(); } }
        public int ScaleLinesMajorOuterRadius { get { return scaleLinesMajorOuterRadius; } set { scaleLinesMajorOuterRadius = value; Invalidate(); } }
        public float ScaleLinesMajorStepValue { get { return scaleLinesMajorStepValue; } set { scaleLinesMajorStepValue = value; Invalidate(); } }
        public int ScaleLinesMajorWidth { get { return scaleLinesMajorWidth; } set { scaleLinesMajorWidth = value; Invalidate(); } }
        public Color ScaleLinesMinorColor { get { return scaleLinesMinorColor; } set { scaleLinesMinorColor = value; Invalidate(); } }
        public int ScaleLinesMinorInnerRadius { get { return scaleLinesMinorInnerRadius; } set { scaleLinesMinorInnerRadius = value; Invalidate(); } }
        public int ScaleLinesMinorNumOf { get { return scaleLinesMinorNumOf; } set { scaleLinesMinorNumOf = value; Invalidate(); } }
        public int ScaleLinesMinorOuterRadius { get { return scaleLinesMinorOuterRadius; } set { scaleLinesMinorOuterRadius = value; Invalidate(); } }
        public int ScaleLinesMinorWidth { get { return scaleLinesMinorWidth; } set { scaleLinesMinorWidth = value; Invalidate(); } }
        public Color ScaleNumbersColor { get { return scaleNumbersColor; } set { scaleNumbersColor = value; Invalidate(); } }
        public string ScaleNumbersFormat { get { return scaleNumbersFormat; } set { scaleNumbersFormat = value; Invalidate(); } }
        public int ScaleNumbersRadius { get { return scaleNumbersRadius; } set { scaleNumbersRadius = value; Invalidate(); } }
        public int ScaleNumbersRotation { get { return scaleNumbersRotation; } set { scaleNumbersRotation = value; Invalidate(); } }
        public int ScaleNumbersStartScaleLine { get { return scaleNumbersStartScaleLine; } set { scaleNumbersStartScaleLine = value; Invalidate(); } }
        public int ScaleNumbersStepScaleLines { get { return scaleNumbersStepScaleLines; } set { scaleNumbersStepScaleLines = value; Invalidate(); } }

        /// <summary>
        /// Angle of a value on the scale, held to the scale's ends.
        /// </summary>
        private float Angle(float v)
        {
            float span = maxValue - minValue;
            float f = span > 0f ? Math.Max(0f, Math.Min(1f, (v - minValue) / span)) : 0f;
            return baseArcStart + baseArcSweep * f;
        }

        private PointF At(float angle, float radius)
        {
            double a = angle * Math.PI / 180.0;
            return new PointF(center.X + radius * (float)Math.Cos(a), center.Y + radius * (float)Math.Sin(a));
        }

        private static RectangleF Circle(Point c, float radius)
        {
            return new RectangleF(c.X - radius, c.Y - radius, 2 * radius, 2 * radius);
        }

        private void Line(Graphics g, Color color, int width, float v, int inner, int outer)
        {
            using (Pen p = new Pen(color, Math.Max(width, 1)))
                g.DrawLine(p, At(Angle(v), inner), At(Angle(v), outer));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int count = Math.Min(Math.Min(Math.Min(rangesColor.Length, rangesEnabled.Length), Math.Min(rangesStartValue.Length, rangesEndValue.Length)),
                                 Math.Min(rangesInnerRadius.Length, rangesOuterRadius.Length));
            for (int i = 0; i < count; i++)
            {
                int width = rangesOuterRadius[i] - rangesInnerRadius[i];
                if (!rangesEnabled[i] || width <= 0)
                    continue;
                float start = Angle(rangesStartValue[i]);
                float sweep = Angle(rangesEndValue[i]) - start;
                if (sweep != 0f)
                    using (Pen p = new Pen(rangesColor[i], width))
                        g.DrawArc(p, Circle(center, rangesInnerRadius[i] + width / 2f), start, sweep);
            }
            if (baseArcRadius > 0 && baseArcSweep != 0)
                using (Pen p = new Pen(baseArcColor, Math.Max(baseArcWidth, 1)))
                    g.DrawArc(p, Circle(center, baseArcRadius), baseArcStart, baseArcSweep);

            if (scaleLinesMajorStepValue > 0f && maxValue > minValue)
            {
                int line = 1;
                for (float v = minValue; v <= maxValue + scaleLinesMajorStepValue / 1000f; v += scaleLinesMajorStepValue, line++)
                {
                    Line(g, scaleLinesMajorColor, scaleLinesMajorWidth, v, scaleLinesMajorInnerRadius, scaleLinesMajorOuterRadius);
                    if (v + scaleLinesMajorStepValue <= maxValue + scaleLinesMajorStepValue / 1000f)
                    {
                        Line(g, scaleLinesInterColor, scaleLinesInterWidth, v + scaleLinesMajorStepValue / 2f, scaleLinesInterInnerRadius, scaleLinesInterOuterRadius);
                        for (int m = 1; m <= scaleLinesMinorNumOf; m++)
                            Line(g, scaleLinesMinorColor, scaleLinesMinorWidth, v + scaleLinesMajorStepValue * m / (scaleLinesMinorNumOf + 1), scaleLinesMinorInnerRadius, scaleLinesMinorOuterRadius);
                    }
                    if (line >= scaleNumbersStartScaleLine && (line - scaleNumbersStartScaleLine) % Math.Max(scaleNumbersStepScaleLines, 1) == 0)
                    {
                        string text = v.ToString(scaleNumbersFormat);
                        SizeF size = g.MeasureString(text, Font);
                        PointF p = At(Angle(v), scaleNumbersRadius);
                        using (Brush b = new SolidBrush(scaleNumbersColor))
                            g.DrawString(text, Font, b, p.X - size.Width / 2, p.Y - size.Height / 2);
                    }
                }
            }

            using (Pen p = new Pen(Color.FromName(needleColor1.ToString()), Math.Max(needleWidth, 1)))
                g.DrawLine(p, center, At(Angle(value), needleRadius));
            using (Brush b = new SolidBrush(needleColor2))
                g.FillEllipse(b, Circle(center, Math.Max(needleWidth, 3)));
        }
    }
}
