/*
 * Models one wrapped line of formatted content, plus a collection of such lines. The content's
 * BuildWrappedLines fills each line's blocks and flags and sets AvailableWidth before adding
 * words, then calls MergeBlocks and ComputeLeft on the finished line. Height and Ascent take the
 * largest value among the line's blocks and NaturalWidth their sum, each 0 for a line with no
 * blocks. The content's height and fitting code reads Height, Paragraph and the first and last
 * flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfFormattedLine
    {
        PdfFormattedBlockCollection blocks;
        /// <summary>
        /// Set after each word is placed, so it holds whether the line's last word ended in a line
        /// break.
        /// </summary>
        bool endsWithLineBreak;
        /// <summary>
        /// First and last line of its paragraph; a one-line paragraph with words has both. They
        /// decide where paragraph spacing and the first-line indent apply.
        /// </summary>
        bool isFirstLine;
        bool isLastLine;
        PdfFormattedParagraph paragraph;
        double left;
        /// <summary>
        /// Width left for this line after indents and bullet, before any word is added; the layout
        /// pass shares it among the blocks.
        /// </summary>
        double availableWidth;

        internal PdfFormattedLine()
        {
            blocks = new PdfFormattedBlockCollection();
        }

        internal PdfFormattedBlockCollection Blocks
        {
            get { return blocks; }
        }

        internal double Height
        {
            get
            {
                double height = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    height = Math.Max(height, blocks[i].Height);
                }

                return height;
            }
        }

        internal double Ascent
        {
            get
            {
                double ascent = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    ascent = Math.Max(ascent, blocks[i].Ascent);
                }

                return ascent;
            }
        }

        /// <summary>
        /// Sum of natural widths, not LayoutWidth, so ComputeLeft aligns the unstretched width.
        /// </summary>
        internal double NaturalWidth
        {
            get
            {
                double width = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    width += blocks[i].NaturalWidth;
                }

                return width;
            }
        }

        internal bool EndsWithLineBreak
        {
            get { return endsWithLineBreak; }
            set { endsWithLineBreak = value; }
        }

        internal bool IsFirstLine
        {
            get { return isFirstLine; }
            set { isFirstLine = value; }
        }

        internal bool IsLastLine
        {
            get { return isLastLine; }
            set { isLastLine = value; }
        }

        internal PdfFormattedParagraph Paragraph
        {
            get { return paragraph; }
            set { paragraph = value; }
        }

        internal double Left
        {
            get { return left; }
            set { left = value; }
        }

        internal double AvailableWidth
        {
            get { return availableWidth; }
            set { availableWidth = value; }
        }

        /// <summary>
        ///  Calculates actual line left position based on paragraph position and horizontal alignment.
        /// </summary>
        /// <param name="line">Text line.</param>
        /// <param name="width">Max line width.</param>
        /// <returns></returns>
        internal static double ComputeLeft(PdfFormattedLine line, double width)
        {
            // Continuation lines of a bulleted paragraph shift right by the bullet's width so they
            // align with the text after the bullet; the first line holds the bullet block itself.
            double imageOffset = line.Paragraph.Bullet != null && !line.IsFirstLine ? line.Paragraph.Bullet.NaturalWidth : 0;

            double blockMaxLineWidth = width - line.Paragraph.LeftIndentation - line.Paragraph.RightIndentation - imageOffset;
            double left = line.Paragraph.LeftIndentation + imageOffset;

            // A positive first-line indent moves only the first line; a negative one moves every
            // later line right by its size. Example: LeftIndentation 10 and FirstLineIndent -15
            // put the first line at 10 and later lines at 25.
            if (line.IsFirstLine && line.Paragraph.FirstLineIndent >= 0)
            {
                left += line.Paragraph.FirstLineIndent;
            }
            if (!line.IsFirstLine && line.Paragraph.FirstLineIndent < 0)
            {
                left -= line.Paragraph.FirstLineIndent;
            }

            // Center adds half the free width, e.g. 200 wide with a 120 line adds 40; Right adds
            // all 80; other alignments add nothing.
            if (line.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Center)
            {
                left += (blockMaxLineWidth - line.NaturalWidth) / 2;
            }
            else if (line.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Right)
            {
                left += (blockMaxLineWidth - line.NaturalWidth);
            }

            return left;
        }

        /// <summary>
        /// Merges runs of neighbouring blocks that CanMergeWith calls equal. currentIndex stays
        /// in place after a merge, so that three matching blocks become one.
        /// </summary>
        internal void MergeBlocks()
        {
            int currentIndex = 0;
            int nextIndex = currentIndex + 1;

            // A line with fewer than two blocks skips the loop.
            while (nextIndex < blocks.Count)
            {
                if (blocks[currentIndex].CanMergeWith(blocks[nextIndex]))
                {
                    blocks[currentIndex].MergeWith(blocks[nextIndex]);
                    // nextIndex is not advanced, so the block that moves into that slot is
                    // compared next.
                    blocks.RemoveAt(nextIndex);
                }
                else
                {
                    currentIndex++;
                    nextIndex = currentIndex + 1;
                }
            }
        }
    }

    internal class PdfFormattedLineCollection : Collection<PdfFormattedLine>
    {
        internal PdfFormattedLineCollection()
            : base()
        {
        }

        /// <summary>
        /// Plain sum of line heights, without paragraph spacing or line spacing modes, so it can
        /// differ from PdfFormattedContent.Height.
        /// </summary>
        internal double Height
        {
            get
            {
                double height = 0;
                for (int i = 0; i < base.Count; i++)
                {
                    height += base[i].Height;
                }

                return height;
            }
        }

    }
}
