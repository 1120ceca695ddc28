using System.Globalization;

namespace Mivoza.Pdf.Pcl
{
    internal static class NumberParser
    {
        /// <summary>
        /// Parses a PDF number token (such as "12", "-3.5", ".5", "+4.") from count bytes at offset.
        /// </summary>
        internal static double Parse(byte[] buffer, int offset, int count)
        {
            char[] chars = new char[count];
            for (int i = 0; i < count; i++)
            {
                chars[i] = (char)buffer[offset + i];
            }

            string text = new string(chars).Trim();
            if (text.EndsWith("."))
                text = text + "0";

            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
