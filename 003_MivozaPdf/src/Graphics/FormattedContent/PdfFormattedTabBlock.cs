namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Text block of a table of contents entry (the page number) with the character that fills
    /// the space before it.
    /// </summary>
    internal class PdfFormattedTabBlock : PdfFormattedTextBlock
    {
        private char filler;

        internal PdfFormattedTabBlock(string text, PdfFont font)
            : base(text, font)
        {
        }

        /// <summary>
        /// Filler character; '\0' for none.
        /// </summary>
        internal char Filler
        {
            get { return filler; }
            set { filler = value; }
        }
    }
}
