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
            ConditionService.ListAction(canvas, colorSpace, values, start, count);
        }

        /// <summary>
        /// Writes the fill colour space selection (cs).
        /// </summary>
        internal static void WriteSetNonStrokeColorSpace(Stream canvas, string colorSpaceName)
        {
            ConditionService.FindDockingPane(canvas, colorSpaceName);
        }

        /// <summary>
        /// Writes the fill colour values with the scn operator.
        /// </summary>
        internal static void WriteSelectNonStrokeColorForm(Stream canvas, PdfColorSpace colorSpace, double[] values, int start, int count)
        {
            ConditionService.SortStream(canvas, colorSpace, null, values, start, count);
        }
    }
}
