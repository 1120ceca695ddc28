using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal static class PdfPointConverter
    {
        /// <summary>
        /// Converts a point in PDF (standard) coordinates to the visual coordinates of the page.
        /// </summary>
        internal static PdfPoint PdfPointToPagePoint(PdfPoint point, PdfPage page)
        {
            return page.ConvertStandardPointToVisualPoint(point);
        }

        /// <summary>
        /// Converts a point in the visual coordinates of the page to PDF (standard) coordinates.
        /// </summary>
        internal static PdfPoint PagePointToPdfPoint(PdfPoint point, PdfPage page)
        {
            return page.ConvertVisualPointToStandardPoint(point);
        }
    }
}
