using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF date strings (D:YYYYMMDDHHmmSS...), read and written through TextFileTree.
    /// </summary>
    internal static class PdfCosDate
    {
        internal static DateTime ParseDateString(string text)
        {
            return TextFileTree.LoadPane(text);
        }

        internal static string ToDateString(DateTime date)
        {
            return TextFileTree.ReplaceEditor(date);
        }
    }
}
