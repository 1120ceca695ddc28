using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a colored tiling pattern that specifies its own colors as it is constructed.
    /// </summary>
    public class PdfColoredTilingPattern : PdfTilingPattern
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfColoredTilingPattern"/> class with specified width and height.
        /// </summary>
        /// <param name="width">The tiling cell width.</param>
        /// <param name="height">The tiling cell height.</param>
        public PdfColoredTilingPattern(double width, double height)
            : base(width, height)
        {
            // PaintType 1 means the cell's own content supplies its colors.
            PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(1);
        }
    }
}
