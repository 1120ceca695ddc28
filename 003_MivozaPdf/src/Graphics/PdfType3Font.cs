using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Type 3 font.
    /// </summary>
    public class PdfType3Font : PdfFont
    {
        private PdfType3GlyphCollection _glyphs;

        /// <summary>
        /// Initializes a new instance of the PdfType3Font class with default (empty) values.
        /// Font name = "Unknown", FirstChar = 0, LastChar = 255, Widths = all zeros,  FontBBox = zeros rectangle, FontMatrix = identity matrix.   
        /// </summary>
        public PdfType3Font()
            : this("Unknown")
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfType3Font class with specified font name.
        /// </summary>
        /// <param name="name">Font name.</param>
        public PdfType3Font(string name)
        {
            // A null or blank name is replaced so the Name entry is never empty.
            if (name == null || name.Trim().Length == 0)
                name = "Unknown";
            CosDictionary = new PdfCosDictionaryContainer();
            CosDictionary[PdfNames.Name] = new PdfCosName("/" + name);
            CosDictionary[PdfNames.Type] = PdfNames.Font;
            CosDictionary[PdfNames.Subtype] = PdfNames.Type3;
            CosDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            CosDictionary[PdfNames.LastChar] = new PdfCosNumber(255);
            // Widths starts as 256 zeros to match FirstChar 0 and LastChar 255.
            CosDictionary[PdfNames.Widths] = new PdfCosArray(new double[256]);
            FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            // The encoding maps every code to a glyph name, and CharProcs starts empty; the glyph
            // collection adds entries to CharProcs under those same names.
            CosDictionary[PdfNames.Encoding] = CreateEncoding();
            CosDictionary[PdfNames.CharProcs] = new PdfCosDictionaryContainer();
            // Created last because the collection reads CharProcs from this font's dictionary.
            _glyphs = new PdfType3GlyphCollection(this);
        }

        /// <summary>
        /// Gets the glyphs of the font.
        /// </summary>
        public PdfType3GlyphCollection Glyphs
        {
            get { return _glyphs; }
        }

        /// <summary>
        /// Gets or sets the first character code in font.
        /// </summary>
        public byte FirstChar
        {
            // A missing FirstChar reads as 0 and a missing LastChar as 255, the constructor
            // defaults.
            get { return (byte)CosDictionary.GetEntryAsInt(PdfNames.FirstChar, 0); }
            set { CosDictionary[PdfNames.FirstChar] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the last charater code in font.
        /// </summary>
        public byte LastChar
        {
            get { return (byte)CosDictionary.GetEntryAsInt(PdfNames.LastChar, 255); }
            set { CosDictionary[PdfNames.LastChar] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the array of character widths.
        /// </summary>
        public double[] Widths
        {
            // Returns null when the Widths entry is absent or is not an array.
            get
            {
                double[] widths = null;
                PdfCosArray arr = CosDictionary[PdfNames.Widths] as PdfCosArray;
                if (arr != null)
                {
                    widths = arr.LoadIcon();
                }

                return widths;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Widths");
                CosDictionary[PdfNames.Widths] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the font bounding box. A rectangle expressed in the character space,
        /// must be specified, go be able to display text. FontBBox X and Y positions should be zeros.  
        /// If all four values in the rectangle are zero, no assumptions are made about the glyph sizes. 
        /// </summary>
        public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle fontBBox = null;
                PdfCosArray arr = CosDictionary[PdfNames.FontBBox] as PdfCosArray;
                // Returns null unless the stored array holds at least four numbers.
                if (arr != null && arr.Length >= 4)
                {
                    fontBBox = new PdfStandardRectangle(arr);
                }
                return fontBBox;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FontBBox");
                CosDictionary[PdfNames.FontBBox] = value.UpdateProject;
            }
        }

        /// <summary>
        /// Gets or sets the font matrix that maps character space into te text space i.e.
        /// this font matrix transforms glyphs from the character space to the text space.
        /// </summary>
        public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix matrix = null;
                PdfCosArray arr = CosDictionary[PdfNames.FontMatrix] as PdfCosArray;
                // Returns null unless the stored array holds at least six numbers.
                if (arr != null && arr.Length >= 6)
                {
                    matrix = new PdfMatrix(arr.LoadIcon());
                }
                return matrix;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FontMatrix");
                CosDictionary[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            }
        }

        /// <summary>
        /// Differences array starting at code 0, naming each code 0..255 by its two-digit lowercase
        /// hex value, e.g. code 65 becomes /41.
        /// </summary>
        private PdfCosDictionaryContainer CreateEncoding()
        {
            PdfCosDictionaryContainer encodingDict = new PdfCosDictionaryContainer();
            encodingDict[PdfNames.Type] = PdfNames.Encoding;
            PdfCosArray differences = new PdfCosArray();
            differences.Add(new PdfCosNumber(0));
            for (int i = 0; i < 256; i++)
            {
                // Must produce the same names as PdfType3GlyphCollection, or glyphs would not be
                // found through the encoding.
                string name = i.ToString("x02");
                differences.Add(new PdfCosName("/" + name));
            }
            encodingDict[PdfNames.Differences] = differences;
            return encodingDict;
        }

        internal override bool IsSimpleFont
        {
            get { return true; }
        }

        internal override double CapHeight
        {
            get { return Size; }
        }

        internal override double LineSpacing
        {
            get { return Size; }
        }

        internal override byte[] EncodeStringWithDelimiters(string text)
        {
            text = "(" + EscapeString(text) + ")";
            return WinAnsiEncoding.Instance.Encode(text);
        }

        /// <summary>
        /// Codes outside FirstChar..LastChar, or beyond the Widths array, have width 0. The width
        /// in glyph space is scaled by the X part of the font matrix and by 1000; e.g. width 500
        /// with matrix 0.001 gives 500.
        /// </summary>
        internal override double GetCharWidth(char chr)
        {
            double w = 0;
            // Only the low byte of the character is used as the code.
            int index = (byte)chr - FirstChar;
            if (index >= 0 && (byte)chr <= LastChar)
            {
                double[] arr = Widths;
                if (index < arr.Length)
                {
                    w = arr[index];
                }
            }
            PdfPoint transformed = FontMatrix.GetAxisScales();
            return w * transformed.X * 1000;
        }
    }
}
