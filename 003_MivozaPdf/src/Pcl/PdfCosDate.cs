using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF date strings (D:YYYYMMDDHHmmSS...), read and written through PdfStringUtils.
    /// </summary>
    internal static class PdfCosDate
    {
        internal static DateTime ParseDateString(string text)
        {
            return PdfStringUtils.ParsePdfDate(text);
        }

        internal static string ToDateString(DateTime date)
        {
            return PdfStringUtils.FormatPdfDate(date);
        }
    }
}
