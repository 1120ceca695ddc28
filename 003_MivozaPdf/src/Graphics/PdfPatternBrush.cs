/*
 * Limits a brush to pattern colors and carries the paint color that an uncolored tiling pattern
 * needs. The fill WriteChanges in the graphics state reads UncoloredPatternPaintColor and throws
 * when an uncolored pattern has none.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;

    public class PdfPatternBrush : PdfBrush
    {
        private PdfColor uncoloredPatternPaintColor;

        public PdfPatternBrush(PdfPatternColor color) : base(color)
        {
        }

        public override PdfColor Color
        {
            get
            {
                return base.color;
            }
            // Null and any color that is not a PdfPatternColor are rejected before anything is
            // stored.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }
                if ((value as PdfPatternColor) == null)
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
                }
                base.color = value;
            }
        }

        public PdfColor UncoloredPatternPaintColor
        {
            get
            {
                return this.uncoloredPatternPaintColor;
            }
            // A pattern color is refused as the paint color. Null is accepted because null is not
            // a PdfPatternColor.
            set
            {
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }
                this.uncoloredPatternPaintColor = value;
            }
        }
    }
}
