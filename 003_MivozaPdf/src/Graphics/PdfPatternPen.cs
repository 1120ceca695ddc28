using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a system object used to draw lines and curves that are painted with a PdfPatternColor.
    /// </summary>
    public class PdfPatternPen : PdfPen
    {
        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class that has the specified pattern color and width.
        /// </summary>
        /// <param name="color">The PdfPatternColor of this pattern pen.</param>
        /// <param name="width">The width of this pattern pen.</param>
        public PdfPatternPen(PdfPatternColor color, double width)
            : base(color, width)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class from the specified existing PdfPatternPen and copies the properties of the specified PdfPatternPen.
        /// </summary>
        /// <param name="pen">The pattern pen to clone.</param>
        public PdfPatternPen(PdfPatternPen pen)
            : base(pen)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the PdfPatternColor of this PdfPatternPen.
        /// </summary>
        /// <returns>The PdfPatternColor of this pattern pen.</returns>
        public override PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // The base constructor assigns through the virtual Color property, so these checks
                // also run at construction. A null or non-pattern color throws there.
                if (value == null)
                    throw new System.ArgumentNullException("Color", "Pattern color cannot be null.");

                if (!(value is PdfPatternColor))
                    throw new System.ArgumentException("Only a pattern color can be used with a pattern pen.");

                color = value;
            }
        }

        /// <summary>
        /// Gets or sets paint color to use when painting an uncolored tiling pattern. By default external color space is used.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get
            {
                return m_uncoloredPatternPaintColor;
            }
            set
            {
                // Null is allowed and means the external color space is used.
                if (value is PdfPatternColor)
                    throw new System.ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");

                m_uncoloredPatternPaintColor = value;
            }
        }

        #endregion Properties

        #region Fields

        private PdfColor m_uncoloredPatternPaintColor;

        #endregion Fields
    }
}
