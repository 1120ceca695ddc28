/*
 * Serves as the base for PDF fonts. It holds a font's COS dictionary, size and style flags, and
 * measures text from per-character widths that derived types supply through GetCharWidth. It also
 * turns text into PDF string bytes, either escaped literals or pieces split by spacing numbers for
 * justification. CreateFont reads a font dictionary's /Subtype and /BaseFont to pick the concrete
 * font type. Several members throw NotSupportedException here, so a usable font is a derived type
 * that overrides them, and GetTextWidth, EncodeString and GetFittedTextLength build on those
 * overrides. Label and the names derived from it read /BaseFont from the dictionary, so
 * CosDictionary must be set before they are used.
 */
using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Font.
    /// </summary>
    public abstract class PdfFont
    {
        /// <summary>
        /// Set by the constructor to a slash, six random capital letters and a plus sign, the shape
        /// of a subset tag such as /KQZMTA+.
        /// </summary>
        protected string label;
        protected PdfEncoding encoding;
        /// <summary>
        /// Left for derived types to fill; Metrics returns it as is, so it stays null until a
        /// derived type assigns it.
        /// </summary>
        protected PdfFontMetrics fontMetrics;
        private PdfCosDictionary cosDictionary;
        /// <summary>
        /// Font size in points. Glyph widths in thousandths are scaled by it, and justified
        /// encoding divides by it, so a size of zero there yields infinite or NaN spacing values.
        /// </summary>
        private double size;
        private bool bold;
        private bool italic;
        private bool underline;
        private bool strikethrough;
        private double strikethroughOffset;

        /// <summary>
        /// Starts at PdfTextRenderingMode.Default; the property stores any value without checks.
        /// </summary>
        private PdfTextRenderingMode textRenderingModeInternal = PdfTextRenderingMode.Default;
        /// <summary>
        /// Defines the text rendering.
        /// </summary>
        public PdfTextRenderingMode TextRenderingMode
        {
            get { return textRenderingModeInternal; }
            set { textRenderingModeInternal = value; }
        }

        /// <summary>
        /// Internal constructor.
        /// Constructs PdfFont object.
        /// </summary>
        internal PdfFont()
        {
            // init label
            Guid guid = Guid.NewGuid();
            // Mixes the sixteen GUID bytes into one integer, each weighted by a power of two that
            // halves per byte from 2^15 down to 1. Adding the tick count means fonts created
            // within the same tick still seed their Random differently.
            byte[] data = guid.ToByteArray();
            int argbValue = 0;
            int index;
            for (index = 0; index < data.Length; index++)
                argbValue += data[index] * (1 << (15 - index));
            Random random = new Random(Environment.TickCount + argbValue);
            // Each Next(26) + 65 is a character code from 65 to 90, an uppercase letter A to Z.
            int n0 = random.Next(26) + 65;
            int n1 = random.Next(26) + 65;
            int n2 = random.Next(26) + 65;
            int n3 = random.Next(26) + 65;
            int n4 = random.Next(26) + 65;
            int n5 = random.Next(26) + 65;
            label = String.Format(CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", (char)n0, (char)n1, (char)n2, (char)n3, (char)n4, (char)n5);
        }

        /// <summary>
        /// Gets font encoding.
        /// </summary>
        internal PdfEncoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        /// <summary>
        /// Gets font metrics.
        /// </summary>
        public PdfFontMetrics Metrics
        {
            get { return fontMetrics; }
        }

        /// <summary>
        /// Gets or sets cos dictionary node.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        /// <summary>
        /// Font name without the subset prefix, like /TimesNewRoman.
        /// </summary>
        internal string NameWithoutSubsetPrefix
        {
            // Drops everything up to and including the first '+' and restores the leading slash,
            // so /ABCDEF+TimesNewRoman gives /TimesNewRoman. A name with no '+' comes back
            // unchanged, and a missing /BaseFont gives an empty string.
            get
            {
                string fontName = Label;
                int slash = fontName.IndexOf("+");
                if (slash >= 0)
                    fontName = "/" + fontName.Substring(slash + 1);
                return fontName;
            }
        }

        /// <summary>
        /// These members forward to others here. ResourceName and FontDictionary are
        /// NameWithoutSubsetPrefix and CosDictionary, and FromCosDictionary is CreateFont.
        /// GetCharacterWidth and MeasureString both measure the whole string with GetTextWidth.
        /// </summary>
        internal string ResourceName { get { return NameWithoutSubsetPrefix; } }
        internal PdfCosDictionary FontDictionary { get { return CosDictionary; } }
        internal static PdfFont FromCosDictionary(PdfCosDictionary fontDictionary) { return CreateFont(fontDictionary); }
        internal double GetCharacterWidth(string text) { return GetTextWidth(text); }
        internal double MeasureString(string text) { return GetTextWidth(text); }

        /// <summary>
        /// Font label like /ABCDEF+TimesNewRoman.
        /// </summary>
        internal string Label
        {
            // Reads /BaseFont on every call with an empty-string default; a null cosDictionary
            // throws NullReferenceException.
            get { return cosDictionary.GetEntryAsString("/BaseFont", ""); }
        }

        /// <summary>
        /// Gets the cap height scaled to the font size.
        /// </summary>
        internal virtual double CapHeight
        {
            // Throws unless overridden. LineSpacing, IsSimpleFont, EncodeStringWithDelimiters and
            // GetCharWidth likewise need overrides before the members that rely on them can work.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets the line spacing.
        /// </summary>
        internal virtual double LineSpacing
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Encodes the string.
        /// </summary>
        /// <param name="text">Text to encode.</param>
        /// <returns>Returns encoded string.</returns>
        public virtual byte[] EncodeString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // Relies on the override wrapping its output in one opening and one closing delimiter
            // byte and removes just those, so <0041> becomes 0041. A result shorter than two bytes
            // makes the new array length negative, which throws.
            byte[] data = EncodeStringWithDelimiters(text);
            byte[] result = new byte[data.Length - 2];
            Array.Copy(data, 1, result, 0, result.Length);
            return result;
        }

        internal virtual bool IsSimpleFont
        {
            get { throw new NotSupportedException(); }
        }

        internal virtual byte[] EncodeStringWithDelimiters(string text)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Encodes the text, inserting word spacing adjustments so that it fills the given width.
        /// </summary>
        internal virtual byte[] EncodeJustifiedString(string text, double width)
        {
            // Spaces are counted before escaping; escaping adds no spaces, so the count still
            // holds for the escaped text.
            int space = 0;
            int index;
            for (index = 0; index < text.Length; index++)
            {
                if (text[index] == ' ')
                    space++;
            }

            // escape text with backslash character because PDF specification have special meaning for these chars.
            text = EscapeString(text);

            double addDim = 0;

            if (space > 0)
            {
                // The slack in points is shared equally among the spaces and converted to
                // thousandths of text space by dividing by Size. For example, width 100, text
                // width 80, 4 spaces and Size 10 give 1000 * 20 / 4 / 10 = 500.
                addDim = (1000 * (width - GetTextWidth(text)) / space) / Size;
                string setDim = String.Format(CultureInfo.InvariantCulture, ")-{0:0.######}( ", addDim);
                // Each space becomes ")-500( ": the literal closes, the negative number shifts the
                // next glyph right by 500/1000 of the size, and a new literal opens with the
                // original space. With the wrapping below, "a b" ends up as (a)-500( b).
                text = text.Replace(" ", setDim);
            }

            text = '(' + text + ")";

            // Characters become bytes through WinAnsiEncoding, whatever the font's own encoding
            // field holds.
            return WinAnsiEncoding.Instance.Encode(text);
        }

        ///<summary>
        /// replaces special symbols with backslashed character.
        ///</summary>
        internal virtual string EscapeString(string text)
        {
            // Backslashes are doubled first, so the backslashes added by the later replacements
            // are not doubled again; a(b)\ becomes a\(b\)\\.
            StringBuilder SB = new StringBuilder(text);
            SB.Replace("\\", "\\\\");
            SB.Replace("\n", "\\n");
            SB.Replace("\r", "\\r");
            SB.Replace("\t", "\\t");
            SB.Replace("\b", "\\b");
            SB.Replace("\f", "\\f");
            SB.Replace("(", "\\(");
            SB.Replace(")", "\\)");
            return SB.ToString();
        }

        /// <summary>
        /// The body is empty, so calling this on a font without an override does nothing.
        /// </summary>
        internal virtual void AddTextToSubset(string text)
        {

        }

        /// <summary>
        /// Returns how many leading characters of text fit in width points. It walks the text in
        /// chunks: a word up to the next space, CR or LF, or a single delimiter (two characters for
        /// CR LF). A word that would overflow ends the scan unless it is the first word, while
        /// delimiter chunks are always counted. For example, at 5 points per character and width
        /// 12, "ab cd" gives "ab" (10), then " " (15), then "cd" overflows, so the result is 3.
        /// </summary>
        internal protected virtual int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            int strLineEnd;
            int strCharCount = 0;
            int chunkLength = 0;
            int trimmedCharsCount = 0;
            double sumWidth = 0;

            char[] wordDelimiters = new char[] { ' ' };
            char[] lineDelimiters = new char[] { ' ', '\r', '\n' };

            bool strLineFound = false;
            bool firstWord = true;

            string nextipd_text;

            if (slo.HorizontalAlign == PdfStringHorizontalAlign.Justified)
            {
                // Justified lines skip leading spaces, and their count is added back to the result
                // so the caller also moves past them.
                nextipd_text = text.TrimStart(wordDelimiters);
                trimmedCharsCount = text.Length - nextipd_text.Length;
            }
            else
                nextipd_text = text;

            // now pass whole lines that can pass into one line
            do
            {
                strLineEnd = nextipd_text.IndexOfAny(lineDelimiters);
                if (strLineEnd >= 0) // line delimiter found.
                {
                    if (strLineEnd == 0) // first char is line delimiter
                    {
                        chunkLength = 1;
                        // A CR followed by LF forms one two-character chunk, so the pair is
                        // consumed together.
                        if (nextipd_text[0] == '\r' && nextipd_text.Length > 1 && nextipd_text[1] == '\n')
                            chunkLength = 2; // \n will follows
                        strLineFound = false;
                    }
                    else
                    {
                        chunkLength = strLineEnd;
                        strLineFound = true;
                    }
                    text = nextipd_text.Substring(0, chunkLength);
                    nextipd_text = nextipd_text.Substring(chunkLength);
                }
                else
                {
                    // No delimiter is left, so the rest of the text is the final word.
                    text = nextipd_text;
                    chunkLength = text.Length;
                    nextipd_text = "";
                    strLineFound = true;
                }

                double strWidth = GetTextWidth(text);

                // multiple words in string don't fit the line -> cancel 
                if (strLineFound && (sumWidth + strWidth) > width && !firstWord)
                {
                    break;
                }

                sumWidth += strWidth;

                strCharCount += chunkLength;

                if (strLineFound)
                {
                    // single word in string is too big to fit the line ->
                    // - clip word to fit if Force Long Words Wrap
                    // - cancel otherwise

                    if (firstWord)
                    {
                        firstWord = false;
                        // string is single word and too big to fit the rect
                        if (strWidth > width)
                        {
                            // With ForceLongWordsWrap, the count is replaced by how many
                            // characters of this word fit one by one; width 12 at 5 points each
                            // keeps 2, and the count can be 0. With the flag off, the count is
                            // negated to signal that the word cannot fit.
                            if (slo.ForceLongWordsWrap)
                            {
                                double sumWordWidth = 0;
                                double charWidth;
                                strCharCount = 0;
                                int stringLen = text.Length;
                                strCharCount = 0;
                                while (strCharCount < stringLen)
                                {
                                    charWidth = GetTextWidth(text.Substring(strCharCount, 1));
                                    if (sumWordWidth + charWidth > width)
                                    {
                                        // char don't fit into word
                                        break;
                                    }
                                    else
                                    {
                                        sumWordWidth += charWidth;
                                    }
                                    strCharCount++;
                                }
                                break;
                            }
                            else
                            {
                                strCharCount = -strCharCount; // we return negative number to indicate single word too large 
                                break;
                            }
                        }
                    }
                }
                // no more characters in string or line was ended
                if (text != "" && (text[0] == '\r' || text[0] == '\n'))
                    break;
            } while (nextipd_text != "");

            // A CR or LF chunk is counted and then ends the scan, so only one line is measured.
            // Empty text runs the loop once with an empty chunk of width 0 and returns 0 plus any
            // trimmed spaces.
            return strCharCount + trimmedCharsCount;
        }

        public double Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public virtual bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        public bool Strikethrough
        {
            get { return strikethrough; }
            set { strikethrough = value; }
        }

        public double StrikethroughOffset
        {
            get { return strikethroughOffset; }
            set { strikethroughOffset = value; }
        }

        /// <summary>
        /// Gets the width of the text in points.
        /// </summary>
        internal virtual double GetTextWidth(string text)
        {
            // Sums the per-character widths in thousandths, scales them by Size/1000, and adds
            // Size/10 * 0.39 when the font is both bold and italic. Three characters of width 500
            // at Size 12 give 1500 * 12 / 1000 = 18, plus 0.468 with both flags set. Null text
            // measures only that addition.
            double width = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                    width += GetCharWidth(text[i]);
            }

            double addition = 0;

            if (Bold && Italic)
                addition = Size / 10 * .39;

            return width * Size / 1000 + addition;
        }

        /// <summary>
        /// Gets char width for single char.
        /// </summary>
        internal virtual double GetCharWidth(char character)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Retrieves font from context
        /// </summary>
        internal static PdfFont CreateFont(PdfCosDictionary fontDictionary)
        {
            // Returns null for any /Subtype other than /Type1, /TrueType and /Type0. It also
            // returns null for a /Type0 font that is not matched in the predefined CJK list and
            // has no /DescendantFonts.
            PdfFont font = null;
            string subtype = fontDictionary.GetEntryAsString("/Subtype", "");
            string baseFont = fontDictionary.GetEntryAsString("/BaseFont", "");
            switch (subtype)
            {
                case "/Type1":
                    {
                        // A Type1 font without a descriptor is treated as a standard font. If it
                        // names no encoding, /WinAnsiEncoding is written into the caller's own
                        // dictionary.
                        PdfCosDictionary fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                        if (fontDescriptor == null)
                        {
                            font = new PdfStandardFont(fontDictionary);
                            if (fontDictionary[PdfNames.Encoding] == null)
                                fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        }
                        else
                        {
                            // A Type1 font with a descriptor is still a standard font only when
                            // its base name is in the standard list and it has no /Widths entry;
                            // otherwise it becomes a PdfType1Font.
                            int standardFontIndex = Array.IndexOf(StandardFontNames.baseFonts, baseFont);
                            if (standardFontIndex != -1 && fontDictionary[PdfNames.Widths] == null)
                                font = new PdfStandardFont(fontDictionary);
                            else
                                font = new PdfType1Font(fontDictionary);
                        }
                        break;
                    }//PdfStandardFont
                case "/TrueType":
                    font = new PdfTrueTypeFont(fontDictionary, false); break;
                case "/Type0":
                    {
                        if (Array.IndexOf(PredefinedCjkFonts.baseFonts, baseFont) > 0)
                            font = new PdfStandardCjkFont(fontDictionary);
                        else
                        {
                            PdfCosArray descendantFonts = fontDictionary.GetEntryAsArray("/DescendantFonts", null);
                            if (descendantFonts != null)
                            {
                                // Only the first descendant decides the type: /CIDFontType2, the
                                // TrueType-based CID font, maps to PdfTrueTypeFont, and anything
                                // else maps to PdfCidType0Font.
                                PdfCosDictionary descendatFontDictionary = descendantFonts[0] as PdfCosDictionary;
                                subtype = descendatFontDictionary.GetEntryAsString("/Subtype", "");
                                if (subtype == "/CIDFontType2")
                                    font = new PdfTrueTypeFont(fontDictionary, false);
                                else
                                    font = new PdfCidType0Font(fontDictionary);
                            }
                        }
                        break;
                    }//type 0
            }
            return font;
        }
    }
}
