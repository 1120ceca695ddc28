/*
 * A text block kind that carries a leader character and keeps its own type when split, so every
 * piece made during wrapping stays a leader block.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents a text block in a formatted content.
    /// </summary>
    internal class PdfFormattedLeaderBlock : PdfFormattedTextBlock
    {
        /// <summary>
        /// Copied by the copy constructor, so every part CreatePart makes carries the same
        /// character.
        /// </summary>
        char character;

        internal PdfFormattedLeaderBlock() : base("")
        {
        }

        internal PdfFormattedLeaderBlock(string text)
            : base(text)
        {
        }

        internal PdfFormattedLeaderBlock(string text, PdfFont font)
            : base(text, font)
        {
        }

        internal PdfFormattedLeaderBlock(PdfFormattedLeaderBlock source)
            : base(source)
        {
            this.character = source.character;
        }

        internal char LeaderCharacter
        {
            get { return character; }
            set { character = value; }
        }

        internal override PdfFormattedTextBlock CreatePart(int index, int count)
        {
            // Unlike the base version, the parts keep the super- and subscript lists the copy
            // constructor takes from this block. Because the part is a leader block, a text
            // block's CanMergeWith refuses to merge it into itself.
            PdfFormattedLeaderBlock pdfFormattedTextBlock = new PdfFormattedLeaderBlock(this);
            pdfFormattedTextBlock.Text = Text.Substring(index, count);
            return pdfFormattedTextBlock;
        }
    }
}
