using System;
using System.Collections.ObjectModel;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One wrapped line: its blocks, its owning paragraph, whether it is the paragraph's first or
    /// last line, its left position and the width available to it.
    /// </summary>
    internal class PackageScope
    {
        PdfFormattedBlockCollection blocks;
        bool endsWithLineBreak;
        bool isFirstLine;
        bool isLastLine;
        PdfFormattedParagraph paragraph;
        double left;
        double availableWidth;

        internal PackageScope()
        {
            blocks = new PdfFormattedBlockCollection();
        }

        internal PdfFormattedBlockCollection UncheckDisk
        {
            get { return blocks; }
        }

        /// <summary>
        /// The line's height is the height of its tallest block.
        /// </summary>
        internal double PrintCondition
        {
            get
            {
                double height = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    height = Math.Max(height, blocks[i].CleanSymbol);
                }

                return height;
            }
        }

        internal double BuildResource
        {
            get
            {
                double width = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    width = Math.Max(width, blocks[i].DisableBitmap);
                }

                return width;
            }
        }

        /// <summary>
        /// The natural width of the line is the sum of the natural widths of its blocks.
        /// </summary>
        internal double CleanSymbol
        {
            get
            {
                double width = 0;

                for (int i = 0; i < blocks.Count; i++)
                {
                    width += blocks[i].TogglePlugin;
                }

                return width;
            }
        }

        internal bool DisableBitmap
        {
            get { return endsWithLineBreak; }
            set { endsWithLineBreak = value; }
        }

        internal bool TogglePlugin
        {
            get { return isFirstLine; }
            set { isFirstLine = value; }
        }

        internal bool HideWindow
        {
            get { return isLastLine; }
            set { isLastLine = value; }
        }

        internal PdfFormattedParagraph ReduceStub
        {
            get { return paragraph; }
            set { paragraph = value; }
        }

        internal double UnregisterDevice
        {
            get { return left; }
            set { left = value; }
        }

        internal double ClearBuilder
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
        internal static double EnableClient(PackageScope line, double width)
        {
            // Lines after the first in a bulleted paragraph are moved right by the bullet's width,
            // so that they line up with the text that follows the bullet.
            double imageOffset = line.ReduceStub.Bullet != null && !line.TogglePlugin ? line.ReduceStub.Bullet.TogglePlugin : 0;

            double blockMaxLineWidth = width - line.ReduceStub.LeftIndentation - line.ReduceStub.RightIndentation - imageOffset;
            double left = line.ReduceStub.LeftIndentation + imageOffset;

            if (line.TogglePlugin && line.ReduceStub.FirstLineIndent >= 0)
            {
                left += line.ReduceStub.FirstLineIndent;
            }
            // A hanging (negative) indent pushes the lines after the first to the right by its
            // absolute amount.
            if (!line.TogglePlugin && line.ReduceStub.FirstLineIndent < 0)
            {
                left -= line.ReduceStub.FirstLineIndent;
            }

            if (line.ReduceStub.HorizontalAlign == PdfStringHorizontalAlign.Center)
            {
                // Centring uses the natural width, so a line wider than the available width gets a
                // negative offset.
                left += (blockMaxLineWidth - line.CleanSymbol) / 2;
            }
            else if (line.ReduceStub.HorizontalAlign == PdfStringHorizontalAlign.Right)
            {
                left += (blockMaxLineWidth - line.CleanSymbol);
            }

            return left;
        }

        /// <summary>
        /// Merges runs of neighbouring blocks that UnregisterDevice calls equal. currentIndex stays
        /// in place after a merge, so that three matching blocks become one.
        /// </summary>
        internal void HideQueue()
        {
            int currentIndex = 0;
            int nextIndex = currentIndex + 1;

            while (nextIndex < blocks.Count)
            {
                if (blocks[currentIndex].UnregisterDevice(blocks[nextIndex]))
                {
                    blocks[currentIndex].ClearBuilder(blocks[nextIndex]);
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

    /// <summary>
    /// The ordered wrapped lines of a content.
    /// </summary>
    internal class ActivityFactory : Collection<PackageScope>
    {
        internal ActivityFactory()
            : base()
        {
        }

        internal double PublishFunction
        {
            get
            {
                double height = 0;
                for (int i = 0; i < base.Count; i++)
                {
                    height += base[i].PrintCondition;
                }

                return height;
            }
        }

    }
}
