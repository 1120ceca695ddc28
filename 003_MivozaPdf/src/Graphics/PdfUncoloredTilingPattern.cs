using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an uncolored tiling pattern that is intended to be colored with a specified color when it is painted.
    /// </summary>
    public class PdfUncoloredTilingPattern : PdfTilingPattern
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfUncoloredTilingPattern"/> class with specified width and height.
        /// </summary>
        /// <param name="width">The tiling cell width.</param>
        /// <param name="height">The tiling cell height.</param>
        public PdfUncoloredTilingPattern(double width, double height)
            : base(width, height)
        {
            // PaintType 2 means the cell defines only shape, and the color is supplied each time
            // the pattern is painted.
            PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(2);
        }
    }
}
