/*
 * Renders a string as seven-segment digits in a transparent user control, rescaling the font on
 * every paint so the text fills the client area and stays centred. Setting DigitColor or DigitText
 * stores the value and invalidates, which triggers the Paint handler wired in InitializeComponent.
 * GetControlProperties and SetControlProperties exchange five values in a fixed order, so an
 * IHMIControl host can save and restore the display.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using HMIDDisplay.Properties;
using Lorrerix.IHMIControl;

namespace HMIDDisplay
{
    /// <summary>
    /// Componente display digital de sete segmentos
    /// </summary>
    public class HMIDDisplay : UserControl, IHMIControl
    {
        private IContainer components;
        private Color _digitColor = Color.DarkGreen;
        private string _digitText = "188.88";
        private string nameID = "";

        #region Propriedades

        [Category("PelvaLin"), Browsable(true), DefaultValue("Color.DarkGreen")]
        public Color DigitColor
        {
            get { return _digitColor; }
            set
            {
                _digitColor = value;
                Invalidate();
            }
        }

        [Category("PelvaLin"), Browsable(true), DefaultValue("188.88")]
        public string DigitText
        {
            get { return _digitText; }
            set
            {
                _digitText = value;
                Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// Inicializa o componente HMIDDisplay
        /// </summary>
        public HMIDDisplay()
        {
            //Seta as propriedades do componente
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            // This style must be set before BackColor is made transparent below, because a Control
            // rejects a transparent back colour without it.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // InitializeComponent sets Name to "DigitalDisplayControl" and a 150x70 size, and the
            // Name assignment after it replaces that name.
            InitializeComponent();
            //Cor de fundo transparente
            BackColor = Color.Transparent;
            //Nome do componente
            Name = "HMIDDisplay";
        }

        /// <summary>
        /// Desenha o texto do componente em dígitos de sete segmentos
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void DigitalGauge_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            SevenSegmentHelper helper = new SevenSegmentHelper(e.Graphics);
            // The text is measured at the current font first, and its ratio to the client area
            // gives the scale factor.
            SizeF stringSize = helper.GetStringSize(_digitText, Font);

            //determina o novo tamanho da fonte
            float xScale = Math.Min(ClientSize.Width / stringSize.Width,
                                     ClientSize.Height / stringSize.Height);
            // Example: a 150x70 client area and a 60x20 measurement give min(2.5, 3.5) = 2.5, so
            // the font grows to 2.5 times its point size. A zero-size client area gives 0, and a
            // zero measurement gives infinity or NaN, so painting is skipped.
            if (xScale <= 0 || float.IsNaN(xScale) || float.IsInfinity(xScale))
                return;
            // A new font is created on each paint and released at the end of the handler.
            // Measuring again with it gives the size used to centre the digits.
            Font newFont = new Font(Font.FontFamily, xScale * Font.SizeInPoints);

            //redimensiona
            stringSize = helper.GetStringSize(_digitText, newFont);

            using (SolidBrush brush = new SolidBrush(_digitColor))
            {
                // An alpha of 20 out of 255 gives a faint copy of the digit colour for the second
                // brush.
                using (SolidBrush darkBrush = new SolidBrush(Color.FromArgb(20, _digitColor)))
                {
                    // draw the glowing 88s
                    helper.DrawDigits(_digitText,
                                       newFont,
                                       brush,
                                       darkBrush,
                                       (ClientSize.Width - stringSize.Width) / 2,
                                       (ClientSize.Height - stringSize.Height) / 2);
                }
            }
            newFont.Dispose();
        }

        #region Métodos do componente

        /// <summary>
        /// These are redeclared only to place them in the PelvaLin category, and each accessor
        /// forwards to the base control.
        /// </summary>
        [Category("PelvaLin")]
        public new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        [Category("PelvaLin")]
        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }
        [Category("PelvaLin")]
        public new Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [Browsable(false)]
        public Icon ControlIcon
        {
            get { return Resources.DigitalD; }
        }

        /// <summary>
        /// The order is the contract with SetControlProperties: colour, text, location, size and
        /// back colour at indices 0 to 4.
        /// </summary>
        public ArrayList GetControlProperties()
        {
            ArrayList lista = new ArrayList();
            lista.Add(DigitColor);
            lista.Add(DigitText);
            lista.Add(Location);
            lista.Add(Size);
            lista.Add(BackColor);
            return lista;
        }

        /// <summary>
        /// The variable name used to refer this component in HMI source code
        /// </summary>
        [Category("PelvaLin"), Description("The variable name used to refer this component in HMI source code"), Bindable(true)]
        public string NameId
        {
            get { return nameID; }
            set { nameID = value; }
        }

        /// <summary>
        /// A shorter list throws ArgumentOutOfRangeException, and a wrong type throws
        /// InvalidCastException after the earlier entries are already applied. Assigning through
        /// the properties makes the colour and text setters invalidate.
        /// </summary>
        public void SetControlProperties(ArrayList lista)
        {
            DigitColor = (Color)lista[0];
            DigitText = (string)lista[1];
            Location = (Point)lista[2];
            Size = (Size)lista[3];
            BackColor = (Color)lista[4];
        }
        #endregion

        #region Código gerado pelo FormDesigner
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DigitalDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DigitalDisplayControl";
            this.Size = new System.Drawing.Size(150, 70);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DigitalGauge_Paint);
            this.ResumeLayout(false);

        }
        #endregion

#pragma warning disable 1591

        #region Dispose gerado pelo FormDesigner
        /// <summary>
        /// The designer container is disposed only on explicit disposal, and the base
        /// implementation is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

#pragma warning restore 1591

    }
}
