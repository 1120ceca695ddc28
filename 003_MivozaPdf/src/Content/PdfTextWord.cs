/*
 * Holds a logical word: its text, fixed at construction, and the fragments it spans, whose outer
 * corners give the word's four-corner outline.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents a group text fragments which can be treated as a logical word.
    /// </summary>
    public class PdfTextWord
    {
		private string _text;
        private PdfTextFragmentCollection _textFragments;
        private PdfPoint[] _wordCorners;

        internal PdfTextWord(string text)
        {
            _text = text;
            _wordCorners = new PdfPoint[4];
        }

		/// <summary>
        /// The actual text string represented by the text word.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

        public PdfTextFragmentCollection TextFragments
        {
            get { return _textFragments; }
            internal set
            {
                // Needs at least one fragment, since index 0 is read. Corners 0 and 3 come from
                // the first fragment and corners 1 and 2 from the last, so a single fragment gives
                // all four of its own corners. Text is not rebuilt here.
                _textFragments = value;

                _wordCorners[0] = new PdfPoint(_textFragments[0].FragmentCorners[0]);
                _wordCorners[3] = new PdfPoint(_textFragments[0].FragmentCorners[3]);
                _wordCorners[1] = new PdfPoint(_textFragments[_textFragments.Count - 1].FragmentCorners[1]);
                _wordCorners[2] = new PdfPoint(_textFragments[_textFragments.Count - 1].FragmentCorners[2]);
            }
        }

        public PdfPoint[] WordCorners
        {
            get { return _wordCorners; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
