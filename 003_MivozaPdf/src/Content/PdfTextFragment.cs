using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents text grouped by the sharing of the same font attributes.
    /// </summary>
    public sealed class PdfTextFragment
    {
		/// <summary>
        /// The actual text string represented by the text fragment.
        /// </summary>
        private string _text;

		/// <summary>
        /// The PostScript name of the font used to draw this text fragment.
        /// </summary>
        private string _fontName;

		/// <summary>
        /// Font size using for drawing text.
        /// </summary>
        private double _fontSize;

		/// <summary>
        /// Font size after applying CTM.
        /// </summary>
        private double _transformedFontSize;

		/// <summary>
        /// Text fragment corners.
        /// </summary>
        private PdfPoint[] _fragmentCorners;

        private PdfTextGlyphCollection _glyphs;

        private PdfPen _pen;

        private PdfBrush _brush;

		/// <summary>
        /// The PDF dictionary of the font used to draw this text fragment.
        /// </summary>
        private PdfCosDictionary _fonts;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfTextFragment" /> class.
        /// </summary>
        internal PdfTextFragment()
        {
            _fragmentCorners = new PdfPoint[4] {new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint()};
        }

		/// <summary>
        /// Gets the text of this instance.
        /// </summary>
        public string Text
        {
            get { return _text; }
            internal set { _text = value; }
        }

		/// <summary>
        /// Gets the PostScript name of the font used to draw this text fragment.
        /// </summary>
        public string PostScriptFontName
        {
            get { return _fontName; }
            internal set { _fontName = value; }
        }

		/// <summary>
        /// Gets font name for display purposes.
        /// </summary>
        public string FriendlyFontName
        {
            get
            {
                var fontName = _fontName;
                var b = false;
                var i = false;
                var s = false;

                if (fontName.IndexOf("-BoldOblique") != -1)
                    fontName = fontName.Replace("-BoldOblique", "-BoldItalic");

                if (fontName.IndexOf("-Oblique") != -1)
                    fontName = fontName.Replace("-Oblique", "-Italic");

                if (fontName.EndsWith("-BoldItalic"))
                {
                    b = true;
                    i = true;
                    fontName = fontName.Remove(fontName.Length - 11, 11);
                }
                if (fontName.EndsWith("-Bold"))
                {
                    b = true;
                    fontName = fontName.Remove(fontName.Length - 5, 5);
                }
                if (fontName.EndsWith("-SemiBold"))
                {
                    s = true;
                    fontName = fontName.Remove(fontName.Length - 9, 9);
                }
                if (fontName.EndsWith("-Italic"))
                {
                    i = true;
                    fontName = fontName.Remove(fontName.Length - 7, 7);
                }
                if (fontName.EndsWith("MT"))
                {
                    fontName = fontName.Remove(fontName.Length - 2, 2);
                }
                if (fontName.EndsWith("PS"))
                {
                    fontName = fontName.Remove(fontName.Length - 2, 2);
                }
                var index = fontName.IndexOf("MT-");
                if (index != -1)
                {
                    fontName = fontName.Remove(index, 3);
                }
                if (b)
                    fontName += "/Bold";

                if (s)
                    fontName += "/SemiBold";

                if (i)
                    fontName += "/Italic";

                return fontName;
            }
        }

		/// <summary>
        /// Gets a font size using for the text drawing.
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            internal set
            {
                _fontSize = value;
                _transformedFontSize = _fontSize;
            }
        }

		/// <summary>
        /// Gets a font height after applying transformation matrix (CTM).
        /// </summary>
        public double TransformedFontSize
        {
            get { return _transformedFontSize; }
            internal set { _transformedFontSize = value; }
        }

        public PdfPoint[] FragmentCorners
        {
            get { return _fragmentCorners; }
            internal set { _fragmentCorners = value; }
        }

        public PdfTextGlyphCollection Glyphs
        {
            get { return _glyphs; }
            internal set
            {
                _glyphs = value;
                var sb = new StringBuilder();
                for (var i = 0; i < _glyphs.Count; i++)
                {
                    sb.Append(_glyphs[i].Text);
                }
                _text = sb.ToString();
            }
        }

		/// <summary>
        /// Gets the pen associated with the text fragment.
        /// </summary>
        public PdfPen Pen
        {
            get { return _pen; }
            internal set { _pen = value; }
        }
		/// <summary>
        /// Gets the brush associated with the text fragment.
        /// </summary>
        public PdfBrush Brush
        {
            get { return _brush; }
            internal set { _brush = value; }
        }
		internal PdfCosDictionary FontDictionary
        {
            get { return _fonts; }
            set { _fonts = value; }
        }
		/// <summary>
        /// Returns a string representation of this object.
        /// <returns>String to return.</returns>
        /// </summary>
        public override string ToString()
        {
            return _text;
        }

		/// <summary>
        /// Return a buffer containing font
        /// </summary>
        public byte[] GetEmbeddedFontData()
        {
            byte[] buf = null;

            var d = _fonts;
            var dFonts = d[PdfNames.DescendantFonts] as PdfCosArray;
            if (dFonts != null && dFonts.Length > 0)
            {
                d = dFonts[0] as PdfCosDictionary;
            }

            if (d != null)
            {
                var fd = d[PdfNames.FontDescriptor] as PdfCosDictionary;
                if (fd != null)
                {
                    var ff = fd[PdfNames.FontFile] as PdfCosStream;
                    if (ff == null)
                    {
                        ff = fd[PdfNames.FontFile2] as PdfCosStream;
                        if (ff == null)
                        {
                            ff = fd[PdfNames.FontFile3] as PdfCosStream;
                        }
                    }
                    if (ff != null)
                    {
                        var s = ff.DecodedStream;
                        buf = new byte[s.Length];
                        s.Read(buf, 0, buf.Length);
                        s.Position = 0;
                    }
                }
            }

            return buf;
        }

        internal PdfTextFragment SubFragment(int start, int length)
        {
            if (start < 0)
                start = 0;

            if (start + length > _glyphs.Count)
                length = _glyphs.Count - start;

            if (start == 0 && length == _glyphs.Count)
                return this;

            var f = new PdfTextFragment();
            f._fontName = _fontName;
            f.FontSize = _fontSize;
            f._transformedFontSize = _transformedFontSize;
            f._fonts = _fonts;
            f._pen = _pen;
            f._brush = _brush;
            var l = new List<PdfTextGlyph>();
            for (var i = start; i < start + length; i++)
            {
                l.Add(_glyphs[i]);
            }
            f.Glyphs = new PdfTextGlyphCollection(l);
            f.UpdateFragmentCorners();
            return f;
        }

        internal void UpdateFragmentCorners()
        {
            if (_glyphs.Count > 0)
            {
                _fragmentCorners[0] = _glyphs[0].GlyphCorners[0];
                _fragmentCorners[1] = _glyphs[_glyphs.Count - 1].GlyphCorners[1];
                _fragmentCorners[2] = _glyphs[_glyphs.Count - 1].GlyphCorners[2];
                _fragmentCorners[3] = _glyphs[0].GlyphCorners[3];
            }
            else
            {
                _fragmentCorners[0] = new PdfPoint(0, 0);
                _fragmentCorners[1] = new PdfPoint(0, 0);
                _fragmentCorners[2] = new PdfPoint(0, 0);
                _fragmentCorners[3] = new PdfPoint(0, 0);
            }
        }
    }
}
