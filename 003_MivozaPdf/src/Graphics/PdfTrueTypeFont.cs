/*
 * Wraps a TrueType font either read from an existing PDF font dictionary or built from a font file
 * stream, and turns text into the bytes a content stream needs. Stream-built fonts load the font
 * program, let it create the font dictionary, and only then read widths and descriptor metrics
 * from that dictionary. Simple fonts (Subtype /TrueType) encode text through a one-byte encoding,
 * while composite fonts write two-byte glyph IDs, mostly as hex strings. Callers report used
 * characters or glyphs through AddTextToSubset or AddGlyphsToSubset; for composite fonts,
 * AddGlyphsToSubset also appends missing widths to the descendant font's W array.
 * PdfAnsiTrueTypeFont only fixes the unicode flag to false.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Globalization;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.Core.Cos;
    using System.IO;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Describes TrueType font.
    /// </summary>
    public class PdfTrueTypeFont : PdfFont
    {
        /// <summary>
        /// Parsed font file; null for a dictionary-built font whose FontFile2 is absent or not
        /// loaded, which sends encoding and width lookups to their dictionary-based fallbacks.
        /// </summary>
        private TrueTypeFontProgram fontProgram;
        /// <summary>
        /// Flat triples {firstCode, lastCode, width} filled by LoadWidths.
        /// </summary>
        private ushort[] widthRanges;
        /// <summary>
        /// When true, AddTextToSubset also records the text itself, not just its glyph IDs.
        /// </summary>
        protected bool enableTextCopy;
        /// <summary>
        /// Starts true only for fonts built from a stream; once cleared through CanSubset it
        /// cannot be set again.
        /// </summary>
        private bool canSubset;
        /// <summary>
        /// Font name without any subset prefix; stays null for a dictionary-built font that has no
        /// FontDescriptor.
        /// </summary>
        private string name;

        /// <summary>
        /// Wraps an existing font dictionary. The program is parsed from FontFile2 only when
        /// loadFontProgram is true; otherwise the name comes from /BaseFont, so /ABCDEF+Arial gives
        /// Arial. The encoding comes from /Encoding when it is a name, or from BaseEncoding of an
        /// /Encoding dictionary; when neither exists, an empty name goes to PdfEncoding.FromName.
        /// canSubset stays false here.
        /// </summary>
        internal PdfTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontProgram)
        {
            CosDictionary = fontDictionary;

            PdfCosDictionary fontDescriptor = CosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptor != null)
            {
                PdfCosStream fontStream = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;

                if (fontStream != null && loadFontProgram != false)
                {
                    fontProgram = new TrueTypeFontFile(fontStream.DecodedStream);

                    name = fontProgram.FontName;
                }
                else
                {
                    // GetEntryAsString returns the name with its leading slash, hence
                    // Substring(1); the default "/" leaves an empty name.
                    name = fontDictionary.GetEntryAsString("/BaseFont", "/").Substring(1);
                    int subsetNameEnd = name.IndexOf("+");
                    if (subsetNameEnd != -1)
                    {
                        name = name.Substring(subsetNameEnd + 1);
                    }
                }
            }

            PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

            if (encodingName == null)
            {
                PdfCosDictionary encodingDict = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;

                if (encodingDict != null)
                {
                    encodingName = encodingDict[PdfNames.BaseEncoding] as PdfCosName;
                }
            }

            string encodingNameValue = encodingName != null ? encodingName.Value : "";

            encoding = PdfEncoding.FromName(encodingNameValue); 
            enableTextCopy = true;
            LoadMetrics();
        }

        /// <summary>
        /// Builds a font from a font file with unicode passed as false.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, double size, bool embed)
            : this(stream, size, embed, false)
        { 

        }

        /// <summary>
        /// Font files are parsed here, so fonts built this way start with canSubset true through
        /// InitializeFromFontProgram.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, double size, bool embed, bool unicode)
        {
            Size = size;
            fontProgram = new TrueTypeFontFile(stream);
            InitializeFromFontProgram(embed, unicode);                        
        }

        /// <summary>
        /// Copies the source's fields by assignment, so the font program, dictionary and width
        /// array are shared and subsetting one font affects the other. canSubset is not copied, so
        /// the copy starts with it false and can never enable subsetting.
        /// </summary>
        internal PdfTrueTypeFont(PdfTrueTypeFont font)
        {
            this.Size = font.Size;
            this.fontProgram = font.FontProgram;
            this.CosDictionary = font.CosDictionary;
            this.fontMetrics = font.fontMetrics;
            this.encoding = font.Encoding;
            this.widthRanges = font.widthRanges;
            this.name = font.name;
            this.enableTextCopy = font.enableTextCopy;
        }

        /// <summary>
        /// Sets the font index on the parsed file before InitializeFromFontProgram calls Load, so
        /// the index is in place when the file is read.
        /// </summary>
        internal PdfTrueTypeFont(Stream stream, int index, double size, bool embed, bool unicode)
        {
            Size = size;
            fontProgram = new TrueTypeFontFile(stream);

            (fontProgram as TrueTypeFontFile).FontIndex = index;

            InitializeFromFontProgram(embed, unicode);
        }

        internal TrueTypeFontProgram FontProgram
        {
            get
            {
                return fontProgram;
            }

            set
            {
                fontProgram = value;
            }
        }

        /// <summary>
        /// The setter acts only while the value is still true, so subsetting can be switched off
        /// once but never back on. Switching it off also tells the program to stop subsetting and
        /// removes the subset tag from /BaseFont and /Name; for example, /ABCDEF+Arial becomes
        /// /Arial. A name without + is written back unchanged.
        /// </summary>
        internal bool CanSubset
        {
            get
            {
                return canSubset;
            }

            set
            {
                if (canSubset)
                {
                    canSubset = value;
                    fontProgram.Subset = canSubset;

                    if (!canSubset)
                    {
                        String fontName = CosDictionary.GetEntryAsString("/BaseFont", "");

                        int subSetIndex = fontName.IndexOf("+");
                        if (subSetIndex >= 0)
                            fontName = "/" + fontName.Substring(subSetIndex + 1);

                        CosDictionary[PdfNames.BaseFont] = new PdfCosName(fontName);
                        CosDictionary[PdfNames.Name] = new PdfCosName(fontName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Size scaled by a height in thousandths. The height is the descriptor's /Ascent,
        /// or /CapHeight when Ascent is missing or negative, or 750. For example, Size 12 and
        /// Ascent 720 give 8.64. Composite fonts read the descriptor of the first descendant font,
        /// which must exist.
        /// </summary>
        internal override double CapHeight
        {
            get
            {
                double x_height = 750;
                PdfCosDictionary fontDescriptor = null;

                if (IsSimpleFont)
                {
                    fontDescriptor = CosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                }
                else
                {
                    PdfCosArray descendantFontsA = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                    PdfCosDictionary descendantFont = descendantFontsA[0] as  PdfCosDictionary;

                    fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                }

                x_height = fontDescriptor.GetEntryAsNumber("/Ascent", -1);

                if (x_height < 0)
                {
                    x_height = fontDescriptor.GetEntryAsNumber("/CapHeight", -1);

                    if (x_height < 0)
                    {
                        x_height = 750;
                    }
                }
                
                return Size * x_height / 1000;
            }
        }

        /// <summary>
        /// Uses Size unless ascent plus the magnitude of descent exceeds 1000 units. For example,
        /// ascent 900 and descent -300 make 1200, so Size 10 yields 12.
        /// </summary>
        internal override double LineSpacing
        {
            get
            {
                double lineSpacing = Size;

                double height = fontMetrics.Ascent + Math.Abs(fontMetrics.Descent);

                if (height > 1000) // Some PCLs specify invalid ascent and descent values.
                {
                    lineSpacing = (height / 1000) * Size;
                }
                   
                return lineSpacing;
            }
        }

        /// <summary>
        /// Only a /Subtype of exactly /TrueType counts as simple; every other subtype takes the
        /// two-byte composite paths in the encode and subset methods.
        /// </summary>
        internal override bool IsSimpleFont
        {
            get
            {
                return CosDictionary.GetEntryAsString("/Subtype", "") == "/TrueType";
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Shared by the stream constructors: the program must be loaded before its name is read or
        /// it is asked for a dictionary, and WinAnsiEncoding serves simple-font encoding.
        /// </summary>
        private void InitializeFromFontProgram(bool embed, bool unicode)
        {
            canSubset = true;
            enableTextCopy = true;

            encoding = WinAnsiEncoding.Instance;
            
            fontProgram.Load();

            name = fontProgram.FontName;

            // LoadMetrics reads the dictionary, so it must be assigned first.
            CosDictionary = fontProgram.CreateFontDictionary(embed, unicode);

            LoadMetrics();
        }

        /// <summary>
        /// Fills widthRanges first, then builds fontMetrics from the FontDescriptor of the top
        /// dictionary or, failing that, of the first descendant font. Missing numeric entries
        /// become 0 and a missing FontBBox becomes all zeros; without any descriptor, fontMetrics
        /// is left as it was.
        /// </summary>
        private void LoadMetrics()
        {
            LoadWidths();
         
            PdfCosDictionary fontDescriptor = CosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptor == null)
            {
                PdfCosArray descendantFontsA = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFontsA != null)
                {
                    PdfCosDictionary descendantFont = descendantFontsA[0] as PdfCosDictionary;
                    if (descendantFont != null)
                    {
                        fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }

            if (fontDescriptor != null)
            {
                String fontName = PdfLexerUtils.UnescapeName(fontDescriptor.GetEntryAsString("/FontName", "/").Substring(1));

                PdfCosArray fontBBox = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;

                if (fontBBox == null)
                {
                    fontBBox = new PdfCosArray(new double[] { 0, 0, 0, 0 });
                }

                double ascent = fontDescriptor.GetEntryAsNumber("/Ascent", 0);
                double descent = fontDescriptor.GetEntryAsNumber("/Descent", 0);
                double leading = fontDescriptor.GetEntryAsNumber("/Leading", 0);
                double capHeight = fontDescriptor.GetEntryAsNumber("/CapHeight", 0);
                double xHeight = fontDescriptor.GetEntryAsNumber("/XHeight", 0);
                double stemV = fontDescriptor.GetEntryAsNumber("/StemV", 0);
                double stemH = fontDescriptor.GetEntryAsNumber("/StemH", 0);
                double avgWidth = fontDescriptor.GetEntryAsNumber("/AvgWidth", 0);
                double maxWidth = fontDescriptor.GetEntryAsNumber("/MaxWidth", 0);

                fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.LoadIcon());
            }
        }

        /// <summary>
        /// Rebuilds widthRanges from /Widths when present, else from the first descendant's W
        /// array, else as a single range 0 to 65535 at the DW width. With none of these the table
        /// is empty. Codes and widths are truncated to ushort.
        /// </summary>
        private void LoadWidths()
        {
            List<ushort> widths = new List<ushort>();

            PdfCosArray w = null;
            PdfCosNumber dw = null;

            PdfCosArray widthsA = CosDictionary[PdfNames.Widths] as PdfCosArray;
            if (widthsA == null)
            {
                PdfCosArray descendantFontsA = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFontsA != null)
                {
                    PdfCosDictionary descendantFont = descendantFontsA[0] as PdfCosDictionary;
                    if (descendantFont != null)
                    {
                        w = descendantFont[PdfNames.W] as PdfCosArray;
                        dw = descendantFont[PdfNames.DW] as PdfCosNumber;
                    }
                }
            }

            if (widthsA != null)
            {
                // Widths lists one width per code starting at FirstChar, so each entry becomes a
                // one-code triple; FirstChar 32 with Widths [278 556] gives {32,32,278} and
                // {33,33,556}.
                int charCode = CosDictionary.GetEntryAsInt("/FirstChar", 0);

                for (int i = 0; i < widthsA.Length; i++)
                {
                    double width = widthsA.GetElementAsNumber(i);

                    widths.Add((ushort)charCode);
                    widths.Add((ushort)charCode);
                    widths.Add((ushort)width);

                    charCode += 1;
                }
            }
            else if (w != null)
            {
                ushort startChar;
                ushort endChar, glyphWidth, lws;

                int gidCount = w.Length;
                int i = 0;
                PdfCosObject obj = null;
                PdfCosArray widthsArray = null;
                
                while (i < gidCount)
                {
                    // W mixes two forms: c [w1 w2 ...] gives consecutive codes from c, and c1 c2 w
                    // gives one width for the whole range. For example, [1 [500 600] 10 20 250]
                    // yields {1,1,500}, {2,2,600} and {10,20,250}.
                    startChar = (ushort)w.GetElementAsNumber(i);
                    
                    obj = w[i + 1];
                    widthsArray = obj as PdfCosArray;

                    if (widthsArray != null)
                    {
                        int arrayCount = widthsArray.Length;

                        for (lws = 0; lws < arrayCount; lws++)
                        {
                            glyphWidth = (ushort)widthsArray.GetElementAsNumber(lws);

                            widths.Add((ushort)(startChar + lws));
                            widths.Add((ushort)(startChar + lws));
                            widths.Add(glyphWidth);
                        }

                        i += 2;
                    }
                    else
                    {
                        endChar = (ushort)w.GetElementAsNumber(i + 1);
                        glyphWidth = (ushort)w.GetElementAsNumber(i + 2);

                        widths.Add(startChar);
                        widths.Add(endChar);
                        widths.Add(glyphWidth);

                        i += 3;
                    }
                }
            }
            else if (dw != null)
            {
                widths.Add((ushort)0);
                widths.Add((ushort)ushort.MaxValue);
                widths.Add((ushort)dw.Value);
            }
            
            widthRanges = widths.ToArray();
        }

        /// <summary>
        /// Returns a composite copy of this font that writes two-byte glyph IDs, or this font
        /// itself when no program can be found. A missing program is loaded from FontFile2 or else
        /// from an installed font matching NameWithoutSubsetPrefix, and it is kept on this font as
        /// well. The copy is built with loadFontProgram false so its constructor does not parse the
        /// stream again. It then receives the program, a dictionary from CreateFontDictionary, the
        /// same Size and fresh metrics.
        /// </summary>
        internal PdfTrueTypeFont CreateUnicodeFont()
        {
            PdfTrueTypeFont font = this;

            if (fontProgram == null)
            {
                PdfCosDictionary fontDescriptor = CosDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

                if (fontDescriptor != null)
                {
                    PdfCosStream fontStream = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;

                    if (fontStream != null)
                    {
                        fontProgram = new TrueTypeFontFile(fontStream.DecodedStream);
                        fontProgram.Load();                        
                    }
                    else
                    {
                        Stream embedFile = TrueTypeFontProgram.FindInstalledFont(NameWithoutSubsetPrefix, 0);
                        
                        if (embedFile != null)
                        {
                            fontProgram = new TrueTypeFontFile(embedFile);
                            fontProgram.Load();
                            embedFile = null;
                        }
                    }
                }
            }

            if (fontProgram != null)
            {
                font = new PdfTrueTypeFont(CosDictionary, false);
                
                font.FontProgram = fontProgram;
                font.CosDictionary = fontProgram.CreateFontDictionary(true,true);
                font.Size = Size;
            
                font.LoadMetrics();
            }

            return font;
        }
        
        /// <summary>
        /// Simple fonts escape the text and run it through the one-byte encoding. Composite fonts
        /// with a program emit two bytes per character, high byte first, so glyph 291 (0x0123)
        /// gives 01 23. Characters without a glyph keep the array's zero bytes, so the output is
        /// always twice the text length. Without a program the encoding is used directly.
        /// </summary>
        public override byte[] EncodeString(String text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            byte[] data = null;

            if (IsSimpleFont)
            {
                text = EscapeString(text);
                
                data = encoding.Encode(text);
            }
            else
            {
                if (fontProgram != null)
                {
                    data = new byte[text.Length * 2];
                    
                    for (int i = 0; i < text.Length; ++i)
                    {
                        int glyphID = fontProgram.GetGlyphId(text[i]);

                        if (glyphID >= 0)
                        {
                            data[2 * i] = (byte)((glyphID >> 8) & 255);
                            data[2 * i + 1] = (byte)(glyphID & 255);
                        }
                    }
                }
                else
                {
                    data = encoding.Encode(text);
                }
            }
                       
            return data;
        }
        
        /// <summary>
        /// Returns the operand with its delimiters: a literal (...) for simple fonts, otherwise a
        /// hex &lt;...&gt; whose ASCII text is converted to bytes with WinAnsiEncoding. Here,
        /// characters without a glyph are dropped rather than written as 0000.
        /// </summary>
        internal override byte[] EncodeStringWithDelimiters(string text)
        {
            byte[] data = null;

            if (IsSimpleFont)
            {
                text = "(" + EscapeString(text) + ")";
                data = encoding.Encode(text);
            }
            else
            {
                StringBuilder hex = new StringBuilder("<");

                if (fontProgram != null)
                {
                    for (int i = 0; i < text.Length; ++i)
                    {
                        int glyphID = fontProgram.GetGlyphId(text[i]);
                        if (glyphID >= 0)
                        {
                            hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyphID >> 8) & 255, (glyphID & 255));
                        }
                    }
                }
                else
                {
                    // Without a program, each encoded byte is written as two hex digits.
                    data = encoding.Encode(text);

                    for (int i = 0; i < data.Length; i++)
                    {
                        hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", data[i]);
                    }
                }

                hex.Append(">");

                data = WinAnsiEncoding.Instance.Encode(hex.ToString());
            }

            return data;
        }

        /// <summary>
        /// Writes glyph IDs directly as four hex digits each, skipping negative IDs; for example,
        /// {291, 5} gives &lt;01230005&gt;.
        /// </summary>
        internal byte[] EncodeGlyphs(int[] glyphs)
        {
            byte[] data = null;
             
            StringBuilder hex = new StringBuilder("<");

                for (int i = 0; i < glyphs.Length; ++i)
                {
                    int glyphID = glyphs[i];
                    if (glyphID >= 0)
                    {
                        hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyphID >> 8) & 255, (glyphID & 255));
                    }
                }

                hex.Append(">");

                data = WinAnsiEncoding.Instance.Encode(hex.ToString());

            return data;
        }
        
        /// <summary>
        /// Composite fonts spread the spare width over the spaces: the adjustment is 1000 * (width
        /// - GetTextWidth) / spaces / Size. For example, width 100, text width 90, 2 spaces and
        /// Size 10 give 500, written as &gt;-500&lt; before each space; this closes the hex string,
        /// emits the number and opens a new hex string. With no spaces nothing is inserted.
        /// Unmapped characters become glyph 0.
        /// </summary>
        internal override byte[] EncodeJustifiedString(string text, double width)
        {
            byte[] data = null;

            if (IsSimpleFont)
            {
                data = base.EncodeJustifiedString(text, width);
            }
            else
            {
                int spacesCount = 0;

                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                        spacesCount++;
                }

                String adjustment = "";

                if(spacesCount > 0)
                {
                    double glyphAdjustment = 1000 * (width - GetTextWidth(text)) / spacesCount / Size;

                    adjustment = string.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", glyphAdjustment);
                }
                
                StringBuilder hex = new StringBuilder("<");

                for (int i = 0; i < text.Length; ++i)
                {
                    if (text[i] == ' ')
                        hex.Append(adjustment);

                    // Without a program, each character is encoded on its own and its bytes
                    // written as hex, with no glyph lookup.
                    if (fontProgram == null)
                    {
                        foreach (byte code in encoding.Encode(text[i].ToString()))
                            hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", code);
                        continue;
                    }

                    int glyphID = fontProgram.GetGlyphId(text[i]);
                    if (glyphID == -1)
                    {
                        glyphID = 0;
                    }

                    hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyphID >> 8) & 255, (glyphID & 255));
                }

                hex.Append(">");

                data = WinAnsiEncoding.Instance.Encode(hex.ToString());
            }

            return data;
        }

        /// <summary>
        /// Records the glyphs in the program's subset and, for composite fonts, makes sure each
        /// non-negative glyph has a W entry, so the dictionary must have DescendantFonts with a W
        /// array in its first entry. Glyphs already covered are left alone; others are appended as
        /// cid [width]. Later checks in the same call then find that entry, so a repeated glyph is
        /// added only once.
        /// </summary>
        internal void AddGlyphsToSubset(int[] glyphs)
        {
            fontProgram.RecordUsedGlyphs(glyphs);

            if (!IsSimpleFont)
            {
                // update W array
                PdfCosArray descendantFontsA = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                PdfCosDictionary descendantFont = descendantFontsA[0] as PdfCosDictionary;
                PdfCosArray w = descendantFont[PdfNames.W] as PdfCosArray;

                for (int i = 0; i < glyphs.Length; i++)
			    {
                    bool pInCidsLink = false;

                    int cid = glyphs[i];

                    if (cid >= 0)
                    {
                        // The index advances by the in-body step plus the loop increment: 3 for a
                        // c1 c2 w entry, 2 for a c [w...] entry. For example, W [1 [500 600]]
                        // covers 1 and 2, so glyph 5 appends 5 [width].
                        for (int j = 0; j < w.Length; j++)
                        {
                            double firstCid = w.GetElementAsNumber(j);
                            PdfCosNumber secondCIDOrArray = w.GetElement(j + 1) as PdfCosNumber;
                            if (secondCIDOrArray != null)
                            {
                                double secondCid = secondCIDOrArray.Value;
                                if (firstCid <= cid && cid <= secondCid)
                                {
                                    pInCidsLink = true;
                                    break;
                                }   
                             
                                j += 2;
                            }
                            else
                            {
                                PdfCosArray widthsArray = w[j + 1] as PdfCosArray;
                                if (widthsArray != null)
                                {
                                    if (firstCid <= cid && cid < firstCid + widthsArray.Length)
                                    {
                                        pInCidsLink = true;
                                        break;
                                    }

                                    j += 1;
                                } 
                            }
                        }

                        if (!pInCidsLink)
                        {
                            double glyphWidth = fontProgram.GetGlyphWidth(cid);

                            PdfCosArray newWidthArray = new PdfCosArray(new double[] { glyphWidth});
                            w.Add(new PdfCosNumber(cid));
                            w.Add(newWidthArray);
                        }
                    }
			    }
            }
        }

        /// <summary>
        /// Maps each character to its glyph ID, drops those with no glyph and passes the rest to
        /// AddGlyphsToSubset; with enableTextCopy the text is also handed to the program. Does
        /// nothing without a program.
        /// </summary>
        internal override void AddTextToSubset(string text)
        {
            if (fontProgram != null)
            {
                List<int> cidsLink = new List<int>();

                for (int i = 0; i < text.Length; ++i)
                {
                    int glyphID = fontProgram.GetGlyphId(text[i]);
                    if (glyphID >= 0)
                    {
                        cidsLink.Add(glyphID);
                    }
                }

                AddGlyphsToSubset(cidsLink.ToArray());

                if (enableTextCopy)
                {
                    fontProgram.RecordUsedGlyphs(text);
                }
            }
        }
        
        /// <summary>
        /// Rounds half up by adding 0.5 before the cast truncates: 556.4 gives 556 and 556.5 gives
        /// 557. Returns 0 without a program.
        /// </summary>
        internal ushort GetGlyphWidth(int glyph)
        {
            ushort width = 0;

            if (fontProgram != null)
            {
                // The advance width is scaled from the font's units per em to thousandths of the font size.
                width = (ushort)(fontProgram.GetGlyphWidth(glyph) + 0.5d);
            }

            return width;
        }

        internal int GetGlyphsWidth(int[] glyphs)
        {
            int width = 0;

            for (int i = 0; i < glyphs.Length; i++)
            {
		        // The sum is in thousandths of the font size.
		        width += GetGlyphWidth((int)(glyphs[i]));
            }

            return width;
        }

        /// <summary>
        /// Returns the program's GetAdvanceWidth for the glyph without the rounding GetGlyphWidth
        /// applies, or 0 without a program.
        /// </summary>
        public int GetGlyphEmWidth(int glyph)
        {
            int res = 0;

            if (fontProgram != null)
            {
                res = fontProgram.GetAdvanceWidth((int)(glyph));
            }

            return res;
        }

        /// <summary>
        /// Public entry point that turns the characters into a string for AddTextToSubset.
        /// </summary>
        public void UpdateCharsSubset(char[] chars)
        {
            String s = new String(chars);
            
            AddTextToSubset(s);
        }

        public void UpdateGlyphsSubset(int[] glyphs)
        {
            AddGlyphsToSubset(glyphs);
        }
        
        /// <summary>
        /// With a program, the width comes from its glyph lookup. Without one, a width of 0 or a
        /// code outside every range falls back to 1000; for example, with {32,32,278} a space gives
        /// 278 and 'A' gives 1000.
        /// </summary>
        internal override double GetCharWidth(char character)
        {
            double width = 0;

            if (fontProgram != null)
            {
                int gid = fontProgram.GetGlyphId(character);

                width = fontProgram.GetGlyphWidth(gid);
            }
            else
            {
                // Without a font program, the triples from LoadWidths are searched and the first
                // match is used.
                if (widthRanges != null)
                {
                    for (int i = 0; i < widthRanges.Length; i += 3)
                    {
                        if (character >= widthRanges[i] && character <= widthRanges[i + 1])
                        {
                            width = widthRanges[i + 2];
                            break;
                        }
                    }
                }

                if (width == 0)
                {
                    width = 1000;
                }
            }
            return width;
        }
    }

    /// <summary>
    /// Describes one-byte encoded TrueType font base class.
    /// </summary>
    public class PdfAnsiTrueTypeFont : PdfTrueTypeFont
    {
        /// <summary>
        /// Wraps an existing dictionary; loadFontProgram decides whether FontFile2 is parsed, as in
        /// the base constructor.
        /// </summary>
        internal PdfAnsiTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontProgram)
            : base(fontDictionary, loadFontProgram)
        { 

        }
        
        /// <summary>
        /// The stream constructors always pass unicode false to the base.
        /// </summary>
        public PdfAnsiTrueTypeFont(Stream stream, double size, bool embed) 
            : base(stream, size, embed, false)
        {          
        }     
                
        public PdfAnsiTrueTypeFont(Stream stream, int index, double size, bool embed)
            : base(stream, index, size, embed, false)
        {           
        }
       
        public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font)
            : base(font)
        {
        }

        /// <summary>
        /// Copies the font through the copy constructor and then replaces only Size, so both
        /// instances share the program and dictionary.
        /// </summary>
        public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font, double size)
            : this(font)
        {
            this.Size = size;
        }
    }
}
