/*
 * Reads a composite font's widths and metrics from its first descendant font and answers width,
 * height and encoding queries from them. The constructor parses DW, the W array and the
 * FontDescriptor once. GetCharWidth then tries individual widths first, then ranges, then the
 * default. Text is encoded as a parenthesised string with Ucs2Encoding.
 */
namespace Mivoza.Pdf.Pcl
{
    using System;
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Encodings;

    internal class PdfCidType0Font : PdfFont
    {
        /// <summary>
        /// Widths from W entries of the form c [w1 w2 ...], keyed by code; a code listed twice
        /// keeps the later width.
        /// </summary>
        private Dictionary<int, int> codeWidths;
        /// <summary>
        /// Triples {first, last, width} from W entries of the form c1 c2 w, in the order they
        /// appear.
        /// </summary>
        private List<int[]> widthRanges;
        /// <summary>
        /// DW of the descendant font, or 1000 when absent.
        /// </summary>
        private int defaultWidth;
        
        internal PdfCidType0Font(PdfCosDictionary fontDictionary)
        {
            CosDictionary = fontDictionary;
            codeWidths = new Dictionary<int, int>();
            widthRanges = new List<int[]>();
            defaultWidth = 1000;
            LoadWidthsAndMetrics();

        }
        
        /// <summary>
        /// Prefers /CapHeight, then /Ascent, then 750, and scales by Size / 1000; for example, Size
        /// 10 and CapHeight 700 give 7. A missing DescendantFonts or descriptor also leads to 750.
        /// </summary>
        internal override double CapHeight
        {
            get 
            {
                double x_height = 750;
                PdfCosDictionary fontDescriptor = null;
                {
                    PdfCosArray descendantFontsA = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                    PdfCosDictionary descendantFont = descendantFontsA != null ? descendantFontsA[0] as PdfCosDictionary : null;
                    
                    fontDescriptor = descendantFont != null ? descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary : null;
                }

                x_height = fontDescriptor != null ? fontDescriptor.GetEntryAsNumber("/CapHeight", -1) : -1;

                if (x_height < 0)
                {
                    x_height = fontDescriptor != null ? fontDescriptor.GetEntryAsNumber("/Ascent", -1) : -1;

                    if (x_height < 0)
                    {
                        x_height = 750;
                    }
                }
                
                return Size * x_height / 1000;
            }
        }

        internal override double LineSpacing
        {
            get { return Size;}
        }

        internal override bool IsSimpleFont
        {
            get { return false  ;}
        }

        /// <summary>
        /// Walks W with an index that moves 2 for c [w...] entries and 3 for c1 c2 w entries. For
        /// example, [1 [500 600] 10 20 250] stores 1→500 and 2→600 in codeWidths and {10,20,250} in
        /// widthRanges. Metrics come from the same descendant's descriptor, using 0 for missing
        /// numbers and an all-zero FontBBox when absent; without a descriptor, fontMetrics is not
        /// set.
        /// </summary>
        private void LoadWidthsAndMetrics()
        {
         
            PdfCosDictionary fontDescriptor = null;
            PdfCosArray descendantFonts = CosDictionary[PdfNames.DescendantFonts] as PdfCosArray;

            if (descendantFonts != null)
            {
                PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
                
                if (descendantFont != null)
                {
                    defaultWidth = descendantFont.GetEntryAsInt(PdfNames.DW, 1000);

                    PdfCosArray w = descendantFont[PdfNames.W] as PdfCosArray;


                    if (w != null)
                    {
                        int startChar = 0;
                        int endChar = 0;
                        int glyphWidth = 0;
                        int gidCount = w.Length;
                        int i = 0;
                        PdfCosObject obj = null;
                        PdfCosArray widths = null;


                        while (i < gidCount)
                        {
                            startChar = (int)w.GetElementAsNumber(i);

                            obj = w[i + 1];
                            widths = obj as PdfCosArray;

                            if (widths != null)
                            {
                                int arrayCount = widths.Length;
                                int j = 0;

                                for (; j < arrayCount; ++j)
                                {
                                    glyphWidth = (int)widths.GetElementAsNumber(j);
                                    codeWidths[startChar + j] = glyphWidth;
                                }

                                i += 2;
                            }
                            else
                            {
                                endChar = (int)w.GetElementAsNumber(i + 1);
                                glyphWidth = (int)w.GetElementAsNumber(i + 2);

                                widthRanges.Add(new int[] { startChar, endChar, glyphWidth });

                                i += 3;
                            }
                        }
                    }

                    fontDescriptor = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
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
        /// The parentheses are added before Ucs2Encoding runs, so they are encoded along with the
        /// text.
        /// </summary>
        internal override byte[] EncodeStringWithDelimiters(string text)
        {
            byte[] data = null;

            text = "(" + EscapeString(text) + ")";
            data = Ucs2Encoding.Instance.Encode(text);

            return data;
        }

        /// <summary>
        /// Individual widths win over ranges, and ranges are searched from last to first, so a
        /// later range covering the same code wins. For example, with {10,20,250} and {15,30,300},
        /// code 16 gives 300.
        /// </summary>
        internal override double GetCharWidth(char character)
        {
            int width = defaultWidth;

            if (!codeWidths.TryGetValue((int)character, out width))
            {
                // TryGetValue sets width to 0 on a miss, so the default is restored before the
                // range search.
                width = defaultWidth;

                int code = (int)character;

                for (int k = widthRanges.Count - 1; k >= 0; --k)
                {
                    int[] range = widthRanges[k];

                    if (code >= range[0] && code <= range[1])
                    {
                        width = range[2];
                        break;
                    }
                }
            }

            return width;
        }
    }
}
