namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDFDocEncoding: Latin-1 with the accents at 0x18-0x1F and the punctuation, ligatures and
    /// letters at 0x80-0xA0 that the PDF specification puts there.
    /// </summary>
    internal class PdfDocEncoding : WinAnsiEncoding
    {
        private static PdfDocEncoding instance = new PdfDocEncoding();

        private static readonly string accents = "\u02D8\u02C7\u02C6\u02D9\u02DD\u02DB\u02DA\u02DC";

        private static readonly string upper =
            "\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018" +
            "\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E\uFFFD\u20AC";

        internal PdfDocEncoding()
        {
            char[] table = new char[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = (char)i;
            }
            accents.CopyTo(0, table, 0x18, accents.Length);
            upper.CopyTo(0, table, 0x80, upper.Length);
            characters = new string(table);
        }

        internal static new PdfDocEncoding Instance
        {
            get { return instance; }
        }
    }
}
