using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represent single glyph code.
    /// </summary>
    public sealed class PdfTextGlyph
    {
        /// <summary>
        /// Glyph index.
        /// </summary>
        private int _index;

        /// <summary>
        /// Number of bytes in the glyph code.
        /// </summary>
        private int _incIndex;

        /// <summary>
        /// Unicode value of the glyph.
        /// </summary>
        private string _unicode;

        private PdfPoint[] _glyphCorners;

        internal PdfTextGlyph()
        {
            _glyphCorners = new PdfPoint[4] {new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint()};
            _incIndex = 1;
        }

        internal int Code
        {
            get { return _index; }
            set { _index = value; }
        }

        internal int CodeLength
        {
            get { return _incIndex; }
            set { _incIndex = value; }
        }

		/// <summary>
        /// Gets a string representation of this glyph.
        /// </summary>
        public string Text
        {
            get { return _unicode; }
            internal set { _unicode = value; }
        }

		/// <summary>
        /// Gets a glyph corners. 
        /// </summary>
        public PdfPoint[] GlyphCorners
        {
            get { return _glyphCorners; }
            internal set { _glyphCorners = value; }
        }

        public double Width
        {
            get
            {
                return Math.Sqrt((_glyphCorners[0].X - _glyphCorners[1].X)*(_glyphCorners[0].X - _glyphCorners[1].X) +
                                 (_glyphCorners[0].Y - _glyphCorners[1].Y)*(_glyphCorners[0].Y - _glyphCorners[1].Y));
            }
        }

        public double Height
        {
            get
            {
                return Math.Sqrt((_glyphCorners[0].X - _glyphCorners[3].X)*(_glyphCorners[0].X - _glyphCorners[3].X) +
                                 (_glyphCorners[0].Y - _glyphCorners[3].Y)*(_glyphCorners[0].Y - _glyphCorners[3].Y));
            }
        }

        public override string ToString()
        {
            return _unicode;
        }
    }
}
