using System;

namespace Mivoza.Pdf.Pcl
{
    internal static class PdfDateConverter
    {
        /// <summary>
        /// Reads a PDF date string (D:YYYYMMDDHHmmSS...) as local time.
        /// </summary>
        internal static DateTime ParseDate(string text)
        {
            return PdfStringUtils.ParsePdfDate(text);
        }
    }
}
