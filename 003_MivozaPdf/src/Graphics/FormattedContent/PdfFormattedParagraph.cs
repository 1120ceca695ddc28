using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents the paragraph of a Pdf formatted content.
    /// </summary>
    public class PdfFormattedParagraph
    {
        PdfFormattedBlockCollection blocks;
        PdfStringHorizontalAlign horizontalAlign;
        PdfFormattedParagraphLineSpacing lineSpacingMode;
        double lineSpacing;
        double spacingBefore;
        double spacingAfter;
        double firstLineIndent;
        double leftIndentation;
        double rightIndentation;
        PdfFormattedBlock bullet;
        PdfBrush backgroundColor;
        double backgroundBaselineOffset;

        /// <summary>
        /// Initializes a new instance of the PdfFormattedParagraph class.
        /// </summary>
        public PdfFormattedParagraph()
        {
            blocks = new PdfFormattedBlockCollection();
            horizontalAlign = PdfStringHorizontalAlign.Left;
            lineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedParagraph class.
        /// </summary>
        /// <param name="text">Text of paragraph.</param>
        public PdfFormattedParagraph(string text) : this()
        {
            blocks.Add(new PdfFormattedTextBlock(text));
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedParagraph class.
        /// </summary>
        /// <param name="blocks">Formatted blocks of paragraph.</param>
        public PdfFormattedParagraph(params PdfFormattedBlock[] blocks) : this()
        {
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i] != null)
                {
                    this.blocks.Add(blocks[i]);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedParagraph class.
        /// </summary>
        /// <param name="source">Source paragraph.</param>
        public PdfFormattedParagraph(PdfFormattedParagraph source) : this()
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            horizontalAlign = source.horizontalAlign;
            lineSpacingMode = source.lineSpacingMode;
            lineSpacing = source.lineSpacing;
            spacingBefore = source.spacingBefore;
            spacingAfter = source.spacingAfter;
            firstLineIndent = source.firstLineIndent;
            leftIndentation = source.leftIndentation;
            rightIndentation = source.rightIndentation;
            // The bullet and the blocks are shared with the source by reference, not copied.
            bullet = source.bullet;
            backgroundColor = source.backgroundColor;
            backgroundBaselineOffset = source.backgroundBaselineOffset;

            for (int i = 0; i < source.Blocks.Count; i++)
            {
                if (source.Blocks[i] != null)
                {
                    blocks.Add(source.Blocks[i]);
                }
            }
        }

        /// <summary>
        /// Gets the collection of blocks.
        /// </summary>
        public PdfFormattedBlockCollection Blocks
        {
            get { return blocks; }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the mode of line spacing.
        /// </summary>
        public PdfFormattedParagraphLineSpacing LineSpacingMode
        {
            get { return lineSpacingMode; }
            set { lineSpacingMode = value; }
        }

        /// <summary>
        /// Gets or sets the line spacing.
        /// </summary>
        public double LineSpacing
        {
            get { return lineSpacing; }
            set { lineSpacing = value; }
        }

        /// <summary>
        /// Gets or sets the spacing space before the paragraph.
        /// </summary>
        public double SpacingBefore
        {
            get { return spacingBefore; }
            set { spacingBefore = value; }
        }

        /// <summary>
        /// Gets or sets the spacing after the paragraph.
        /// </summary>
        public double SpacingAfter
        {
            get { return spacingAfter; }
            set { spacingAfter = value; }
        }

        /// <summary>
        /// Gets or sets the paragraph first line indentation.
        /// </summary>
        public double FirstLineIndent
        {
            get { return firstLineIndent; }
            set { firstLineIndent = value; }
        }

        /// <summary>
        /// Gets or sets the paragraph left indentation.
        /// </summary>
        public double LeftIndentation
        {
            get { return leftIndentation; }
            set { leftIndentation = value; }
        }

        /// <summary>
        /// Gets or sets the paragraph right indentation.
        /// </summary>
        public double RightIndentation
        {
            get { return rightIndentation; }
            set { rightIndentation = value; }
        }

        /// <summary>
        /// Gets or sets the paragraph bullet.
        /// </summary>
        public PdfFormattedBlock Bullet
        {
            get { return bullet; }
            set { bullet = value; }
        }

        /// <summary>
        /// Gets or sets the paragraph background color.
        /// </summary>
        public PdfBrush BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the disctance that backgroung area extends belw the baseline.
        /// </summary>
        public double BackgroundBaselineOffset
        {
            get { return backgroundBaselineOffset; }
            set { backgroundBaselineOffset = value; }
        }

        /// <summary>
        /// Gets the text of this PdfFormattedParagraph paragraph.
        /// </summary>
        /// <returns>Text of this PdfFormattedParagraph paragraph</returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < blocks.Count; i++)
            {
                stringBuilder.Append(blocks[i].ToString());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds candidate lines made of unbreakable pieces. A word split across two neighbouring
        /// blocks with no whitespace between them is kept together as a single candidate.
        /// </summary>
        internal List<PdfFormattedWord> CandidateLines
        {
            get
            {
                PdfFormattedTextBlock tempFormattedTextBlock = null;

                List<PdfFormattedWord> lines = new List<PdfFormattedWord>();

                if (blocks.Count > 0)
                {
                    for (int i = 0; i < blocks.Count; i++)
                    {
                        // Only text blocks are split into candidate pieces; any other block kind
                        // is skipped here.
                        tempFormattedTextBlock = blocks[i] as PdfFormattedTextBlock;
                        if (tempFormattedTextBlock == null)
                        {
                            continue;
                        }
                        List<PdfFormattedTextBlock> blockLines = tempFormattedTextBlock.SplitIntoWords();
                        if (blockLines.Count > 0)
                        {
                            int j = 0;
                            if (lines.Count > 0)
                            {
                                string lastText = lines[lines.Count - 1].Blocks[lines[lines.Count - 1].Blocks.Count - 1].Text;
                                bool lastEndsWithWhitespace = lastText.EndsWith(" ") || lastText.EndsWith("\n");
                                string firstText = blockLines[0].Text;
                                bool firstStartsWithWhitespace = firstText.StartsWith(" ") || firstText.StartsWith("\n") || firstText.StartsWith("\r");
                                // Joins the first piece of this block to the previous candidate,
                                // so that the wrap never breaks between differently styled parts
                                // of one word.
                                if (!lastEndsWithWhitespace && !firstStartsWithWhitespace)
                                {
                                    lines[lines.Count - 1].Blocks.Add(blockLines[0]);
                                    j++;
                                }
                            }

                            while (j < blockLines.Count)
                            {
                                PdfFormattedWord newLine = new PdfFormattedWord();
                                lines.Add(newLine);
                                newLine.Blocks.Add(blockLines[j]);
                                j++;
                            }
                        }
                    }
                }

                return lines;
            }
        }
    }
}
