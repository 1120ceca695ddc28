using System.IO;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal static class PdfCommandsHelper
    {
        /// <summary>
        /// Writes the fill colour values and the fill operator of the colour space.
        /// </summary>
        internal static void WriteSetNonStrokeColor(Stream canvas, PdfColorSpace colorSpace, double[] values, int start, int count)
        {
            PdfOperatorWriter.WriteFillColor(canvas, colorSpace, values, start, count);
        }

        /// <summary>
        /// Writes the fill colour space selection (cs).
        /// </summary>
        internal static void WriteSetNonStrokeColorSpace(Stream canvas, string colorSpaceName)
        {
            PdfOperatorWriter.WriteFillColorSpace(canvas, colorSpaceName);
        }

        /// <summary>
        /// Writes the fill colour values with the scn operator.
        /// </summary>
        internal static void WriteSelectNonStrokeColorForm(Stream canvas, PdfColorSpace colorSpace, double[] values, int start, int count)
        {
            PdfOperatorWriter.WriteFillColorN(canvas, colorSpace, null, values, start, count);
        }
    }
}
