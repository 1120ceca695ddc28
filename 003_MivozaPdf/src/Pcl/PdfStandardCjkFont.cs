/*
 * Provides predefined CJK composite fonts. A CjkStandardFontFace selects rows in the
 * PredefinedCjkFonts tables, from which a Type0 font dictionary is built with one CIDFontType2
 * descendant and its font descriptor. That descriptor is then read back into PdfFontMetrics. Every
 * path in this class that sets CosDictionary calls InitializeMetrics afterwards, because metrics
 * come only from the dictionary. Glyph widths are fixed rather than table-driven (500 below
 * character 256, 1000 otherwise), and they drive both line fitting and justified spacing. Text is
 * written as hex strings with two bytes per UTF-16 code unit.
 */
using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents a predefined Type0 (CID) font.
    /// </summary>
    internal class PdfStandardCjkFont : PdfFont
    {
        /// <summary>
        /// Internal constructor.
        /// Creates the font from a standard font face and a size.
        /// </summary>
        internal PdfStandardCjkFont(PdfStandardFontFace standardFontFace, double fontSize)
        {
            // Standard font face values for these fonts are offset by 100 from the CjkStandardFontFace
            // values.
            int faceValue = (int)standardFontFace;
            // For example, a standard face value of 102 becomes CjkStandardFontFace value 2.
            fontFace = (CjkStandardFontFace)(faceValue - 100);
            Size = fontSize;
            // Size is set before the dictionary is built, and the dictionary before
            // InitializeMetrics, which reads it.
            CosDictionary = CreateFontDictionary();
            InitializeMetrics();
        }

        internal PdfStandardCjkFont(CjkStandardFontFace face, double fontSize)
        {
            fontFace = face;
            Size = fontSize;
            CosDictionary = CreateFontDictionary();
            InitializeMetrics();
        }

        /// <summary>
        /// fontFace keeps its default here, so CapHeight reads from family 0 whatever the
        /// dictionary says.
        /// </summary>
        internal PdfStandardCjkFont(PdfCosDictionary fontDictionary)
        {
            // The dictionary must hold /DescendantFonts with a dictionary at index 0 that has a
            // /FontDescriptor; otherwise InitializeMetrics throws NullReferenceException.
            CosDictionary = fontDictionary;
            InitializeMetrics();
        }

        /// <summary>
        /// Starts at the enum's zero value; only the two face-taking constructors and the setter
        /// change it.
        /// </summary>
        private CjkStandardFontFace fontFace;
        internal CjkStandardFontFace FontFace
        {
            get { return fontFace; }
            set
            {
                // The dictionary and the metrics are rebuilt only when the face actually changes.
                if (value != fontFace)
                {
                    fontFace = value;
                    CosDictionary = CreateFontDictionary();
                    InitializeMetrics();
                }
            }
        }

        /// <summary>
        /// Gets char width for single char
        /// </summary>
        internal override double GetCharWidth(char character)
        {
            return GetGlyphWidth(character);
        }

        internal double GetGlyphWidth(char character)
        {
            // Characters below 256 count as half width (500 thousandths of the size) and all
            // others as full width (1000), which matches the /DW of 1000 written by
            // CreateFontDictionary.
            if (character < 256)
                return 500;

            return 1000;
        }

        /// <summary>
        /// Creates font.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary()
        {
            // Faces come in groups of four per family: face 6 gives familyIndex 1, so faces 4 to 7
            // share flags, box, metrics, widths, encoding and CID system info. Only the base font
            // name is chosen per face.
            int faceIndex = (int)fontFace;
            int familyIndex = faceIndex / 4;

            PdfCosDictionary styleDictionary = new PdfCosDictionary();
            // The /Panose string is the fourth item of the family's CID system info row.
            styleDictionary[PdfNames.Panose] = new PdfCosString(PredefinedCjkFonts.cidSystemInfo[familyIndex][3]);

            PdfCosDictionaryContainer fontDescriptorDictionary = new PdfCosDictionaryContainer();
            fontDescriptorDictionary[PdfNames.Type] = PdfNames.FontDescriptor;
            fontDescriptorDictionary[PdfNames.FontName] = new PdfCosName(PredefinedCjkFonts.baseFonts[faceIndex]);
            fontDescriptorDictionary[PdfNames.Flags] = new PdfCosNumber(PredefinedCjkFonts.flags[familyIndex]);
            // Raw tokens such as this box, /Supplement and /W hold the table text as is, which is
            // why InitializeMetrics can find /FontBBox as a raw token and parse it.
            fontDescriptorDictionary[PdfNames.FontBBox] = new PdfCosRawToken(PredefinedCjkFonts.fontBBoxes[familyIndex]);
            fontDescriptorDictionary[PdfNames.ItalicAngle] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][0]);
            fontDescriptorDictionary[PdfNames.Ascent] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][1]);
            fontDescriptorDictionary[PdfNames.Descent] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][2]);
            fontDescriptorDictionary[PdfNames.Leading] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][3]);
            // Slot 4 of the metrics row is the cap height; the CapHeight property reads this slot
            // from the table rather than from the dictionary.
            fontDescriptorDictionary[PdfNames.CapHeight] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][4]);
            fontDescriptorDictionary[PdfNames.XHeight] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][5]);
            fontDescriptorDictionary[PdfNames.StemV] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][6]);
            fontDescriptorDictionary[PdfNames.StemH] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][7]);
            fontDescriptorDictionary[PdfNames.AvgWidth] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][8]);
            fontDescriptorDictionary[PdfNames.MaxWidth] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][9]);
            fontDescriptorDictionary[PdfNames.MissingWidth] = new PdfCosNumber(PredefinedCjkFonts.metrics[familyIndex][10]);
            fontDescriptorDictionary[PdfNames.Style] = styleDictionary;

            PdfCosDictionary cidSystemInfoDictionary = new PdfCosDictionary();
            cidSystemInfoDictionary[PdfNames.Registry] = new PdfCosString(PredefinedCjkFonts.cidSystemInfo[familyIndex][0]);
            cidSystemInfoDictionary[PdfNames.Ordering] = new PdfCosString(PredefinedCjkFonts.cidSystemInfo[familyIndex][1]);
            cidSystemInfoDictionary[PdfNames.Supplement] = new PdfCosRawToken(PredefinedCjkFonts.cidSystemInfo[familyIndex][2]);

            PdfCosDictionaryContainer descendantFontDictionary = new PdfCosDictionaryContainer();
            descendantFontDictionary[PdfNames.Type] = PdfNames.Font;
            descendantFontDictionary[PdfNames.Subtype] = PdfNames.CIDFontType2;
            descendantFontDictionary[PdfNames.BaseFont] = new PdfCosName(PredefinedCjkFonts.baseFonts[faceIndex]);
            descendantFontDictionary[PdfNames.CIDSystemInfo] = cidSystemInfoDictionary;
            descendantFontDictionary[PdfNames.FontDescriptor] = fontDescriptorDictionary;
            descendantFontDictionary[PdfNames.W] = new PdfCosRawToken(PredefinedCjkFonts.widths[familyIndex]);
            // /DW 1000 is the width used for any CID not listed in /W.
            descendantFontDictionary[PdfNames.DW] = new PdfCosNumber(1000);

            PdfCosDictionaryContainer fontDictionary = new PdfCosDictionaryContainer();
            fontDictionary[PdfNames.Type] = PdfNames.Font;
            fontDictionary[PdfNames.Subtype] = PdfNames.Type0;
            fontDictionary[PdfNames.Encoding] = new PdfCosName(PredefinedCjkFonts.encodings[familyIndex]);
            fontDictionary[PdfNames.BaseFont] = new PdfCosName(PredefinedCjkFonts.baseFonts[faceIndex]);

            // The Type0 font gets exactly one descendant, which InitializeMetrics reads back at
            // index 0.
            PdfCosArray descendantFonts = new PdfCosArray();
            descendantFonts.Add(descendantFontDictionary);

            fontDictionary[PdfNames.DescendantFonts] = descendantFonts;
            return fontDictionary;
        }

        private void InitializeMetrics()
        {
            PdfCosArray descendantFonts = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            PdfCosDictionary descendantFontDictionary = descendantFonts[0] as PdfCosDictionary;
            PdfCosDictionary fontDescriptorDictionary = descendantFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            // Takes the /FontName without its leading slash and undoes name escapes; a missing
            // entry defaults to "/" and leaves an empty string to unescape.
            string fontName = PdfLexerUtils.UnescapeName(fontDescriptorDictionary.GetEntryAsString("/FontName", "/").Substring(1));
            PdfCosArray fontBBoxArray = fontDescriptorDictionary[PdfNames.FontBBox] as PdfCosArray;
            // A parsed file may store /FontBBox as an array, while CreateFontDictionary stores it
            // as a raw token. The token text is split on spaces and brackets and used only when it
            // yields exactly four parts.
            if (fontBBoxArray == null)
            {
                PdfCosRawToken FontBBoxObj = fontDescriptorDictionary[PdfNames.FontBBox] as PdfCosRawToken;
                if (FontBBoxObj != null)
                {
                    string[] bounds = FontBBoxObj.Value.Split(new char[] { ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    if (bounds.Length == 4)
                    {
                        fontBBoxArray = new PdfCosArray();
                        double c = 0;
                        for (int i = 0; i < bounds.Length; i++)
                        {
                            // TryParse sets c to 0 on failure, so an unreadable part becomes 0
                            // instead of keeping the previous value.
                            double.TryParse(bounds[i], NumberStyles.Float, CultureInfo.InvariantCulture, out c);
                            fontBBoxArray.Add(new PdfCosNumber(c));
                        }
                    }
                }
            }
            if (fontBBoxArray == null)
            {
                // With no usable box, the metrics get 0 0 1000 1000.
                var defaultBounds = new double[] { 0, 0, 1000, 1000 };
                fontBBoxArray = new PdfCosArray(defaultBounds);
            }
            // Missing entries default to 0; ItalicAngle and MissingWidth are not passed to the
            // metrics.
            double ascent = fontDescriptorDictionary.GetEntryAsNumber("/Ascent", 0);
            double descent = fontDescriptorDictionary.GetEntryAsNumber("/Descent", 0);
            double leading = fontDescriptorDictionary.GetEntryAsNumber("/Leading", 0);
            double capHeight = fontDescriptorDictionary.GetEntryAsNumber("/CapHeight", 0);
            double xHeight = fontDescriptorDictionary.GetEntryAsNumber("/XHeight", 0);
            double stemV = fontDescriptorDictionary.GetEntryAsNumber("/StemV", 0);
            double stemH = fontDescriptorDictionary.GetEntryAsNumber("/StemH", 0);
            double width = fontDescriptorDictionary.GetEntryAsNumber("/AvgWidth", 0);
            double maxWidth = fontDescriptorDictionary.GetEntryAsNumber("/MaxWidth", 0);
            fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, width, maxWidth, fontBBoxArray.LoadIcon());
        }

        internal override double CapHeight
        {
            get
            {
                // For example, Size 12 with a table value of 700 gives 12 * 700 / 1000 = 8.4
                // points.
                int familyIndex = (int)fontFace / 4;
                return Size * PredefinedCjkFonts.metrics[familyIndex][4] / 1000;
            }
        }

        internal override double LineSpacing
        {
            // Line spacing equals the font size, with no extra leading.
            get { return Size; }
        }

        internal override bool IsSimpleFont
        {
            // A composite font with two-byte codes, so it is not simple.
            get { return false; }
        }

        /// <summary>
        /// Scans one character at a time, adding each width scaled by Size. It stops at the first
        /// CR or LF, or at the first character that would overflow. index remembers the last space
        /// seen, including a space that itself overflows. Empty text returns 0.
        /// </summary>
        protected internal override int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            int length = text.Length;
            int i = 0;
            int strCharCount = 0;
            int index = 0;
            int wordEnd = -1;
            double sum = 0;
            double af;
            int trimmed = 0;

            char[] lineDelimiters = new char[] { ' ', '\r', '\n' };

            while (true)
            {
                if (i >= length)
                    break;

                // strCharCount is the last character looked at.
                strCharCount = i;

                if (text[i] == ' ')
                    index = i;

                if (text[i] == '\r' || text[i] == '\n')
                {
                    wordEnd = i;
                    break;
                }

                af = GetCharWidth(text[i]) * Size / 1000;

                if ((sum + af) > width)
                    break;
                else
                    sum += af;

                i++;
            }

            // line ends with line ending char, include the char into current line
            if (wordEnd == i)
                trimmed = wordEnd + 1;
            // all text fits, or no space to break at: the characters that fit (0 when none does)
            else if (index == 0 || i == length)
                trimmed = i;

            else if (strCharCount == 0) // if first word is too long
            {
                if (index == 0) // one word too long
                {
                    int j = text.IndexOfAny(lineDelimiters, index);
                    if (j == -1)
                        trimmed = text.Length;
                    else
                        trimmed = j + 1;
                }
                else
                    trimmed = index + 1;
            }
            else
            {
                // At 5 points per character, "ab cd ef" with width 27 fits "ab cd" (25); the space
                // at 5 is recorded and then overflows, so 6 is returned. With width 22 the scan
                // stops at "d" and returns 3, which is "ab ".
                trimmed = index + 1; // break after the last space, which stays on this line
            }

            // A line break reached during the scan is counted into the line, so "ab", LF, "cd"
            // gives 3. For CR LF only the CR is counted, and the LF begins the text of the next
            // call.
            return trimmed;
        }

        internal override byte[] EncodeStringWithDelimiters(string text)
        {
            // Each UTF-16 code unit becomes four hex digits, high byte first, so "A" gives <0041>
            // and a surrogate pair gives two groups. The string is plain ASCII, so WinAnsiEncoding
            // only turns it into bytes.
            StringBuilder SB = new StringBuilder("<");

            int index;
            int index2;

            for (index = 0; index < text.Length; index++)
            {
                index2 = text[index];
                SB.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((index2 >> 8) & 0xff), (index2 & 0xff));
            }

            SB.Append(">");

            byte[] result = WinAnsiEncoding.Instance.Encode(SB.ToString());
            return result;
        }

        /// <summary>
        /// Encodes the text, inserting word spacing adjustments so that it fills the given width.
        /// </summary>
        internal override byte[] EncodeJustifiedString(string text, double width)
        {
            byte[] result = null;
            int space = 0;

            int index;
            for (index = 0; index < text.Length; index++)
            {
                if (text[index] == ' ')
                    space++;
            }

            string setDim = "";
            double addDim;

            if (space > 0)
            {
                // Uses the same formula as the base class. With no spaces, setDim stays empty and
                // the output is one hex string.
                addDim = (1000 * (width - GetTextWidth(text)) / space) / Size;
                // ">-500<" closes the hex string, inserts the spacing number and opens a new
                // string. It goes before each space, which is still encoded, so "a b" becomes
                // <0061>-500<00200062>.
                setDim = String.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", addDim);
            }

            StringBuilder SB = new StringBuilder("<");

            int index2;

            for (index = 0; index < text.Length; index++)
            {
                if (text[index] == ' ')
                {
                    SB.Append(setDim);
                }

                index2 = text[index];
                SB.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((index2 >> 8) & 0xff), (index2 & 0xff));
            }

            SB.Append(">");

            result = WinAnsiEncoding.Instance.Encode(SB.ToString());
            return result;
        }
    }
}
