using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents a result of <see cref="Mivoza.Pdf.Content.PdfTextPage.Search(string, PdfTextExtractionOptions)"/>
    /// method.
    /// </summary>
    public class PdfTextSearchResult
    {
        private string _text;

        private PdfTextFragmentCollection _textFragments;

        internal PdfTextSearchResult(string text)
        {
            _text = text;
        }

		/// <summary>
        /// The text which was found. This should be the same as required on input.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

		public PdfTextFragmentCollection TextFragments
        {
            get { return _textFragments; }
            internal set { _textFragments = value; }
        }

        /// <summary>
        /// The visual boundaries of the results (bounding rectangle for all text fragments which match the query).
        /// </summary>
        public PdfVisualRectangle VisualBounds
        {
            get
            {
                var tl = _textFragments[0].FragmentCorners[0];
                var bl = _textFragments[0].FragmentCorners[3];

                var tr = _textFragments[_textFragments.Count - 1].FragmentCorners[1];
                var br = _textFragments[_textFragments.Count - 1].FragmentCorners[2];

                var x = System.Math.Min(System.Math.Min(tl.X, tr.X), System.Math.Min(br.X, bl.X));
                var y = System.Math.Min(System.Math.Min(tl.Y, tr.Y), System.Math.Min(br.Y, bl.Y));

                var x1 = System.Math.Max(System.Math.Max(tl.X, tr.X), System.Math.Max(br.X, bl.X));
                var y1 = System.Math.Max(System.Math.Max(tl.Y, tr.Y), System.Math.Max(br.Y, bl.Y));

                return new PdfVisualRectangle(x, y, x1 - x, y1 - y);
            }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
