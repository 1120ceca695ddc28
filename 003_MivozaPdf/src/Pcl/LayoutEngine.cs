using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal static class LayoutEngine
    {
        /// <summary>
        /// Breaks the text into lines that fit the layout width (see TextLayoutHelper.SplitLines).
        /// </summary>
        internal static List<string> LayoutString(string text, PdfFont font, PdfStringLayoutOptions layoutOptions)
        {
            return TextLayoutHelper.SplitLines(text, font, layoutOptions);
        }
    }
}
