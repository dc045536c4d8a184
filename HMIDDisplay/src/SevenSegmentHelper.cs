using System.Drawing;

namespace HMIDDisplay
{
    /// <summary>
    /// Desenha texto em dígitos de sete segmentos. Cada dígito tem a altura da fonte; os segmentos
    /// acesos são desenhados com o pincel aceso e os apagados com o escuro. Dígitos e '-' acendem os
    /// seus segmentos, '.' e ':' são pontos estreitos, qualquer outro caractere fica apagado.
    /// </summary>
    public class SevenSegmentHelper
    {
        /// <summary>
        /// Segmentos acesos de 0 a 9, um bit por segmento: a (topo), b (direita alta), c (direita
        /// baixa), d (base), e (esquerda baixa), f (esquerda alta), g (meio).
        /// </summary>
        private static readonly byte[] digitSegments = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };
        private const byte minusSegments = 0x40;

        private readonly Graphics graphics;

        public SevenSegmentHelper(Graphics graphics)
        {
            this.graphics = graphics;
        }

        /// <summary>
        /// Tamanho do texto desenhado com a fonte
        /// </summary>
        public SizeF GetStringSize(string text, Font font)
        {
            float height = font.GetHeight(graphics);
            float width = 0;
            foreach (char c in text)
                width += CharWidth(c, height);
            return new SizeF(width, height);
        }

        /// <summary>
        /// Desenha o texto a partir de (x, y)
        /// </summary>
        public void DrawDigits(string text, Font font, Brush litBrush, Brush unlitBrush, float x, float y)
        {
            float height = font.GetHeight(graphics);
            float t = height * 0.1f;
            foreach (char c in text)
            {
                if (c == '.')
                {
                    graphics.FillEllipse(litBrush, x + t / 2, y + height - t, t, t);
                }
                else if (c == ':')
                {
                    graphics.FillEllipse(litBrush, x + t / 2, y + height / 3 - t / 2, t, t);
                    graphics.FillEllipse(litBrush, x + t / 2, y + 2 * height / 3 - t / 2, t, t);
                }
                else
                {
                    int lit = c >= '0' && c <= '9' ? digitSegments[c - '0'] : (c == '-' ? minusSegments : 0);
                    for (int s = 0; s < 7; s++)
                        graphics.FillRectangle((lit & (1 << s)) != 0 ? litBrush : unlitBrush, Segment(s, x, y, height));
                }
                x += CharWidth(c, height);
            }
        }

        private static float CharWidth(char c, float height)
        {
            return c == '.' || c == ':' ? height * 0.2f : height * 0.6f;
        }

        /// <summary>
        /// Retângulo do segmento s de um dígito de altura height em (x, y)
        /// </summary>
        private static RectangleF Segment(int s, float x, float y, float height)
        {
            float w = height * 0.5f;
            float t = height * 0.1f;
            float half = height / 2;
            float side = half - 1.5f * t;
            switch (s)
            {
                case 0: return new RectangleF(x + t, y, w - 2 * t, t);
                case 1: return new RectangleF(x + w - t, y + t, t, side);
                case 2: return new RectangleF(x + w - t, y + half + t / 2, t, side);
                case 3: return new RectangleF(x + t, y + height - t, w - 2 * t, t);
                case 4: return new RectangleF(x, y + half + t / 2, t, side);
                case 5: return new RectangleF(x, y + t, t, side);
                default: return new RectangleF(x + t, y + half - t / 2, w - 2 * t, t);
            }
        }
    }
}
