/*
 * Holds a list of paragraphs, wraps them into lines for a given width, and then measures or splits
 * those lines. BuildWrappedLines does the wrapping for both Wrap and SplitByBox. It caches its
 * result in wrappedLines with the width in wrapWidth, and returns the cached lines unchanged when
 * asked for the same width again. Height, ParagraphHeights and CountFittingLines all walk
 * wrappedLines with the same spacing rules, so a wrap must come first; the two height properties
 * throw while wrapWidth is still negative. SplitByBox moves the lines that fit a box into a new
 * content object and leaves the rest here, optionally replacing a paragraph cut in the middle with
 * one made of its remaining lines.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents PDF formatted content.
    /// </summary>
    public class PdfFormattedContent
    {
        /// <summary>
        /// Source paragraphs in order. A split result holds none, because SplitByBox creates it
        /// empty and hands it lines directly.
        /// </summary>
        PdfFormattedParagraphCollection paragraphs;
        /// <summary>
        /// Built by BuildWrappedLines; null until the first wrap, split or SetWrappedLines call.
        /// </summary>
        PdfFormattedLineCollection wrappedLines;
        /// <summary>
        /// Width the current wrappedLines were built for; -1 means not wrapped. It is compared with
        /// == against a requested width, so only an exactly equal width reuses the cached lines.
        /// </summary>
        double wrapWidth;
        /// <summary>
        /// True only on contents returned by SplitByBox. ParagraphHeights then sizes its result by
        /// line groups instead of by paragraphs, which such a content lacks.
        /// </summary>
        bool isSplitResult;

        /// <summary>
        /// Initializes a new instance of the PdfFormattedContent class.
        /// </summary>
        public PdfFormattedContent() 
        {
            paragraphs = new PdfFormattedParagraphCollection();
            // Starts unwrapped, so Height and ParagraphHeights throw until a wrap sets a width.
            wrapWidth = -1;
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedContent class.
        /// </summary>
        /// <param name="text">Text of the first paragraph.</param>
        public PdfFormattedContent(string text) : this()
        {
            if (text == null) { throw new ArgumentNullException("text"); }

            paragraphs.Add(new PdfFormattedParagraph(text));
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedContent class.
        /// </summary>
        /// <param name="source">A PdfFormattedContent value that represents the source.</param>
        public PdfFormattedContent(PdfFormattedContent source) 
        {
            paragraphs = new PdfFormattedParagraphCollection();
            // Each paragraph is recreated by the paragraph copy constructor, whose block list
            // holds the same block objects as the source, so changing a block's text shows in both
            // contents.
            for (int i = 0; i < source.paragraphs.Count; i++)
            {
                paragraphs.Add(new PdfFormattedParagraph(source.paragraphs[i]));
            }

            // Wrap state is not copied; the copy must be wrapped on its own before its heights can
            // be read.
            wrapWidth = -1;
        }

        /// <summary>
        /// Gets the collection of paragraphs.
        /// </summary>
        public PdfFormattedParagraphCollection Paragraphs
        {
            get { return paragraphs; }
        }

        #region Height ------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the height of the formatted content.
        /// </summary>
        public double Height
        {
            get
            {
                if (wrapWidth < 0)
                {
                    throw new InvalidOperationException("The Height property can be read after the Wrap method has been called with a specific width.");
                }

                double height = 0;

                // For each line, add spacing before a paragraph's first line, then the line's own
                // height or a spaced value, then spacing after its last line. The first line
                // overall and each paragraph's first line use their plain Height; the spacing mode
                // only affects later lines.
                for (int i = 0; i < wrappedLines.Count; i++)
                {
                    if (wrappedLines[i].IsFirstLine)
                    {
                        height += wrappedLines[i].Paragraph.SpacingBefore;
                    }

                    // i == 0 also covers a split result that begins mid-paragraph: its first line
                    // is not flagged as a first line but still takes plain height.
                    if (i == 0 || wrappedLines[i].IsFirstLine)
                    {
                        height += wrappedLines[i].Height;
                    }
                    else
                    {
                        // A mode not listed in this switch adds no height for the line.
                        switch (wrappedLines[i].Paragraph.LineSpacingMode)
                        {
                            case PdfFormattedParagraphLineSpacing.Single:
                                height += wrappedLines[i].Height;
                                break;

                            // Exact replaces the line's own height with LineSpacing.
                            case PdfFormattedParagraphLineSpacing.Exact:
                                height += wrappedLines[i].Paragraph.LineSpacing;
                                break;

                            // Leading adds LineSpacing on top of the line height, e.g. 12 + 3 =
                            // 15.
                            case PdfFormattedParagraphLineSpacing.Leading:
                                height += wrappedLines[i].Height + wrappedLines[i].Paragraph.LineSpacing;
                                break;
                            // Multiple scales the line height, e.g. 12 × 1.5 = 18.
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                height += wrappedLines[i].Height * wrappedLines[i].Paragraph.LineSpacing;
                                break;
                        }
                    }

                    if (wrappedLines[i].IsLastLine)
                    {
                        height += wrappedLines[i].Paragraph.SpacingAfter;
                    }
                }

                return height;
            }
        }

        /// <summary>
        /// Gets the heights of paragraphs.
        /// </summary>
        public double[] ParagraphHeights
        {
            get
            {
                if (wrapWidth < 0)
                {
                    throw new InvalidOperationException("The ParagraphHeights property can be read after the Wrap method has been called with a specific width.");
                }

                // The first pass counts line groups. A group starts at each paragraph's first
                // line, or at index 0 when the lines begin mid-paragraph.
                int paragraphCount = 0;
                for (int i = 0; i < wrappedLines.Count; i++)
                {
                    if (wrappedLines[i].IsFirstLine || i == 0)
                    {
                        paragraphCount++;
                    }
                }

                // An ordinary content gets one slot per paragraph; a split result gets one per
                // group counted above, since its paragraphs collection is empty.
                double[] heights = new double[isSplitResult ? paragraphCount : paragraphs.Count];

                int index = -1;
                for (int i = 0; i < wrappedLines.Count; i++)
                {
                    if (wrappedLines[i].IsFirstLine || i == 0)
                    {
                        index++;
                        // Spacing before is added at the start of every group, including a
                        // mid-paragraph group at index 0.
                        heights[index] += wrappedLines[i].Paragraph.SpacingBefore;
                    }

                    if (wrappedLines[i].IsFirstLine || i == 0)
                    {
                        heights[index] += wrappedLines[i].Height;
                    }
                    else
                    {
                        switch (wrappedLines[i].Paragraph.LineSpacingMode)
                        {
                            case PdfFormattedParagraphLineSpacing.Single:
                                heights[index] += wrappedLines[i].Height;
                                break;

                            case PdfFormattedParagraphLineSpacing.Exact:
                                heights[index] += wrappedLines[i].Paragraph.LineSpacing;
                                break;

                            case PdfFormattedParagraphLineSpacing.Leading:
                                heights[index] += wrappedLines[i].Height + wrappedLines[i].Paragraph.LineSpacing;
                                break;
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                heights[index] += wrappedLines[i].Height * wrappedLines[i].Paragraph.LineSpacing;
                                break;
                        }
                    }

                    if (wrappedLines[i].IsLastLine)
                    {
                        heights[index] += wrappedLines[i].Paragraph.SpacingAfter;
                    }
                }

                return heights;
            }
        }

        #endregion

        /// <summary>
        /// Live collection, not a copy; ClearWordWrapState and SplitByBox change what callers
        /// holding it see.
        /// </summary>
        internal PdfFormattedLineCollection WrappedLines
        {
            get { return wrappedLines; }
        }

        internal double WrapWidth
        {
            get { return wrapWidth; }
        }

        internal bool IsSplitResult
        {
            get { return isSplitResult; }
        }

        /// <summary>
        /// Splits the content in a box defined by width and height.
        /// </summary>
        /// <param name="width">Width of the box.</param>
        /// <param name="height">Height of the box.</param>
        /// <returns>PdfFormattedContent that represents the content that does not fit in the box.</returns>
        public PdfFormattedContent SplitByBox(double width, double height)
        {
            // Passes false, so the paragraphs collection is left as it is.
            return SplitByBox(width, height, false);
        }

        /// <summary>
        /// Splits the content in a box defined by width and height.
        /// </summary>
        /// <param name="width">Width of the box.</param>
        /// <param name="height">Height of the box.</param>
        /// <param name="updateParagraphs">A value indicating whether to change spacing properties for paragraphs that are in the begining of overflow.</param>
        /// <returns>PdfFormattedContent that represents the content that does not fit in the box.</returns>
        public PdfFormattedContent SplitByBox(double width, double height, bool updateParagraphs)
        {
            // Reuses the cached lines when width matches wrapWidth. After an earlier split at the
            // same width this is the leftover collection, so repeated calls keep taking lines from
            // where the last one stopped.
            wrappedLines = BuildWrappedLines(width);

            // Nothing is left to place, so this returns null rather than an empty content.
            if (wrappedLines.Count == 0)
            {
                return null;
            }

            double heightDiferenceTmp;
            // Number of leading lines that fit within height; it may be 0, which gives an empty
            // result below.
            int lineMaxCount = CountFittingLines(height, out heightDiferenceTmp);

            PdfFormattedLineCollection tmp = new PdfFormattedLineCollection();

            // Lines are taken from the front one at a time, so line order is kept in both
            // collections.
            for (int i = 0; i < lineMaxCount; i++)
            {
                tmp.Add(wrappedLines[0]);
                wrappedLines.RemoveAt(0);
            }

            // This must come after the removal, because UpdateParagraphs reads the first remaining
            // line to find where the paragraphs were cut.
            if (updateParagraphs)
            {
                UpdateParagraphs();
            }

            // The returned content holds the lines that fit, and this instance keeps the rest.
            // SetWrappedLines marks the new content as wrapped at width, so its heights can be
            // read at once.
            PdfFormattedContent formattedContent = new PdfFormattedContent();
            formattedContent.SetWrappedLines(tmp, width);
            formattedContent.isSplitResult = true;
            return formattedContent;
        }

        /// <summary>
        /// Wraps the content for the specified width.
        /// </summary>
        /// <param name="width">Width for word wrap.</param>
        public void Wrap(double width)
        {
            // A width of 0 is not matched here; it goes to BuildWrappedLines, which maps it to the
            // last width or to 999999.
            if (wrapWidth == width)
            {
                // This content has already been word-wrapped for the specified width.
                return;
            }

            wrappedLines = BuildWrappedLines(width);
        }

        /// <summary>
        /// Clears all the word wrapping information in case that Wrap method was called.
        /// </summary>
        public void ClearWordWrapState()
        {
            // Back to unwrapped: the height properties throw again, and the next BuildWrappedLines
            // call rebuilds from paragraphs.
            wrapWidth = -1;
            if (wrappedLines != null)
            {
                // Cleared in place, so a collection obtained earlier through WrappedLines, or
                // handed to SetWrappedLines, also becomes empty.
                wrappedLines.Clear();
            }
        }

        internal void SetWrappedLines(PdfFormattedLineCollection lines, double width)
        {
            // Adopts the collection itself, not a copy. Setting wrapWidth also makes a later Wrap
            // with the same width keep these lines rather than rebuild from paragraphs.
            wrappedLines = lines;
            wrapWidth = width;
        }

        void UpdateParagraphs()
        {
            // When no lines remain, every paragraph went into the split part, so all are dropped.
            while (wrappedLines.Count == 0)
            {
                paragraphs.Clear();
                return;
            }

            // Drops, compared by reference, the paragraphs whose lines all went to the split part,
            // so the first paragraph left owns the first remaining line.
            while (paragraphs.Count > 0 && paragraphs[0] != wrappedLines[0].Paragraph)
            {
                paragraphs.RemoveAt(0);
            }

            // The cut fell between paragraphs, so the remaining first paragraph stays as it is.
            if (wrappedLines[0].IsFirstLine)
            {
                return;
            }

            // Otherwise the cut paragraph is replaced by a new one built only from its remaining
            // lines, so text already placed is not repeated.
            PdfFormattedParagraph activeParagraph = new PdfFormattedParagraph();
            PdfFormattedParagraph formattedParagraph = wrappedLines[0].Paragraph;

            for (int i = 0; i < wrappedLines.Count; i++)
            {
                if (wrappedLines[i].Paragraph != formattedParagraph)
                {
                    break;
                }

                // Each remaining line now points to the new paragraph, so heights and spacing are
                // read from it.
                wrappedLines[i].Paragraph = activeParagraph;
                for (int j = 0; j < wrappedLines[i].Blocks.Count; j++)
                {
                    activeParagraph.Blocks.Add(wrappedLines[i].Blocks[j]);

                    PdfFormattedTextBlock textBlock = wrappedLines[i].Blocks[j] as PdfFormattedTextBlock;

                    // The line's last text block gets a trailing space, because BuildWrappedLines
                    // trimmed it. Without it, the last word of one line and the first word of the
                    // next could join into one word when CandidateLines splits the new paragraph.
                    if (textBlock != null && j == wrappedLines[i].Blocks.Count - 1)
                    {
                        if (!textBlock.Text.EndsWith(" "))
                        {
                            textBlock.Text += " ";
                        }
                    }
                }
            }

            // As a continuation, the new paragraph has no first-line indent, no bullet and no
            // spacing before; the other layout settings come from the cut paragraph.
            activeParagraph.FirstLineIndent = 0;
            activeParagraph.Bullet = null;
            activeParagraph.SpacingBefore = 0;
            activeParagraph.LineSpacing = formattedParagraph.LineSpacing;
            activeParagraph.LineSpacingMode = formattedParagraph.LineSpacingMode;
            activeParagraph.SpacingAfter = formattedParagraph.SpacingAfter;
            activeParagraph.LeftIndentation = formattedParagraph.LeftIndentation;
            activeParagraph.RightIndentation = formattedParagraph.RightIndentation;
            activeParagraph.HorizontalAlign = formattedParagraph.HorizontalAlign;
            // The bullet's width is added to the left indent, so the text stays where the cut
            // paragraph's continuation lines sat.
            if (formattedParagraph.Bullet != null)
            {
                activeParagraph.LeftIndentation += formattedParagraph.Bullet.LayoutWidth;
            }

            // Replaces the cut paragraph, which the loop above left at index 0.
            paragraphs.RemoveAt(0);
            paragraphs.Insert(0, activeParagraph);
        }

        internal PdfFormattedLineCollection BuildWrappedLines(double width)
        {
            // A width of 0 means the last wrap width if there was one, otherwise 999999.
            if (width == 0)
            {
                if (wrapWidth > 0)
                {
                    width = wrapWidth;
                }
                else
                {
                    width = 999999;
                }
            }

            // Cache hit: returns the existing collection as it is, including any removals
            // SplitByBox has made since.
            if (wrapWidth == width)
            {
                return wrappedLines;
            }

            // Set before building, so the cache records this width while wrappedLines is replaced
            // below.
            wrapWidth = width;

            int i;
            double maxPlacementTop = width;
            double maxPlacementBottom = maxPlacementTop;
            wrappedLines = new PdfFormattedLineCollection();

            bool isFirstPartOfParagraph = true;
            List<PdfFormattedWord> lines = null;
            PdfFormattedWord line = null;
            PdfStringLayoutOptions options = new PdfStringLayoutOptions();

            for (int p = 0; p < paragraphs.Count; p++)
            {
                wrappedLines.Add(new PdfFormattedLine());
                wrappedLines[wrappedLines.Count - 1].Paragraph = paragraphs[p];
                wrappedLines[wrappedLines.Count - 1].IsFirstLine = true;
                // Paragraph width is the box width less both indentations and, with a bullet, the
                // bullet's width. Example: 300 - 20 - 10 - 15 = 255.
                maxPlacementTop = width - paragraphs[p].LeftIndentation - paragraphs[p].RightIndentation;

                if (paragraphs[p].Bullet != null)
                {
                    maxPlacementTop -= paragraphs[p].Bullet.NaturalWidth;
                    // The bullet is the first block of the paragraph's first line; the second pass
                    // skips it when sharing out widths.
                    wrappedLines[wrappedLines.Count - 1].Blocks.Add(paragraphs[p].Bullet);
                }

                maxPlacementBottom = maxPlacementTop;

                // A positive first-line indent narrows only the first line; a negative one narrows
                // the later lines below.
                if (paragraphs[p].FirstLineIndent >= 0)
                {
                    maxPlacementBottom -= paragraphs[p].FirstLineIndent;
                }

                wrappedLines[wrappedLines.Count - 1].AvailableWidth = maxPlacementBottom;

                isFirstPartOfParagraph = true;

                options.HorizontalAlign = paragraphs[p].HorizontalAlign;

                // Each entry is one word with its trailing spaces or line break, possibly spread
                // over several blocks, not a whole line.
                lines = paragraphs[p].CandidateLines;

                // An empty paragraph still gets one line with a single-space block, so it keeps a
                // line height.
                if (lines.Count == 0)
                {
                    wrappedLines[wrappedLines.Count - 1].Blocks.Add(new PdfFormattedTextBlock(" "));
                }
                else
                {
                    bool endsWithLineBreak = false;
                    for (i = 0; i < lines.Count; i++)
                    {
                        line = lines[i];

                        // Starts a new line when the word is wider than the space left (never for
                        // the paragraph's first word), or when the previous word ended in a line
                        // break; && binds tighter than ||. Example: with space 100 and words 40,
                        // 40 and 30, 20 is left after two words, so the third starts a new line
                        // with the space reset to 100.
                        if (line.NaturalWidth > maxPlacementBottom && i > 0 || endsWithLineBreak)
                        {
                            wrappedLines.Add(new PdfFormattedLine());
                            wrappedLines[wrappedLines.Count - 1].Paragraph = paragraphs[p];
                            maxPlacementBottom = maxPlacementTop;
                            // Later lines of a hanging-indent paragraph (negative FirstLineIndent)
                            // lose that indent's size from their width.
                            if (paragraphs[p].FirstLineIndent < 0)
                            {
                                maxPlacementBottom += paragraphs[p].FirstLineIndent;
                            }
                            wrappedLines[wrappedLines.Count - 1].AvailableWidth = maxPlacementBottom;
                        }

                        PdfFormattedTextBlock firstBlock = line.Blocks[0];
                        PdfFormattedTextBlock lastBlock = line.Blocks[line.Blocks.Count - 1];
                        // Read before any trimming, so it reflects the word's own ending and
                        // decides whether the next word breaks.
                        endsWithLineBreak = lastBlock.Text.EndsWith("\n");
                        // Only the paragraph's last word loses trailing whitespace and line
                        // breaks; only its first word loses leading ones.
                        if (i == lines.Count - 1)
                        {
                            lastBlock.Text = lastBlock.Text.TrimEnd('\r', '\n', ' ', '\t');
                        }

                        if (isFirstPartOfParagraph)
                        {
                            firstBlock.Text = firstBlock.Text.TrimStart('\r', '\n', ' ', '\t');
                        }

                        // Measured after the trims above, so removed whitespace does not use up
                        // line space.
                        maxPlacementBottom -= line.NaturalWidth;
                        isFirstPartOfParagraph = false;

                        PdfFormattedLine lastLine = wrappedLines[wrappedLines.Count - 1];
                        lastLine.Paragraph = paragraphs[p];

                        for (int l = 0; l < line.Blocks.Count; l++)
                        {
                            lastLine.Blocks.Add(line.Blocks[l]);
                        }

                        lastLine.EndsWithLineBreak = endsWithLineBreak;
                    }

                    // Only a paragraph with words gets a line marked last, which is where
                    // SpacingAfter is counted.
                    wrappedLines[wrappedLines.Count - 1].IsLastLine = true;
                }
            }

            PdfFormattedBlockCollection blocks = null;

            // The second pass works line by line: merge matching blocks, place the line, then
            // share its available width among the blocks.
            for (i = 0; i < wrappedLines.Count; i++)
            {
                wrappedLines[i].MergeBlocks();
                wrappedLines[i].Left = PdfFormattedLine.ComputeLeft(wrappedLines[i], width);

                maxPlacementBottom = wrappedLines[i].AvailableWidth;
                blocks = wrappedLines[i].Blocks;
                // The cast requires the line's last block to be a text block; the line's trailing
                // whitespace is dropped here.
                PdfFormattedTextBlock trimmedBlock = (PdfFormattedTextBlock)blocks[blocks.Count - 1];
                trimmedBlock.Text = trimmedBlock.Text.TrimEnd();

                // Blocks without spaces keep their natural width and reduce the space left; blocks
                // with spaces share what remains in proportion to their natural widths. Example:
                // AvailableWidth 200, a 50-wide block without spaces, and 60- and 30-wide blocks
                // with spaces: 150 is left, split into 100 and 50.
                bool[] textBlocks = new bool[blocks.Count];
                double totalWidth = 0;

                int firstTextBlockIndex = 0;
                // On a bulleted first line, the bullet at index 0 keeps its natural width and
                // takes no share, since its width was already taken out of AvailableWidth.
                if (wrappedLines[i].IsFirstLine && wrappedLines[i].Paragraph.Bullet != null)
                {
                    firstTextBlockIndex = 1;
                    wrappedLines[i].Blocks[0].LayoutWidth = wrappedLines[i].Blocks[0].NaturalWidth;
                }

                for (int j = firstTextBlockIndex; j < blocks.Count; j++)
                {
                    textBlocks[j] = blocks[j].HasSpaces;
                    if (!textBlocks[j])
                    {
                        maxPlacementBottom -= blocks[j].NaturalWidth;
                    }
                    else
                    {
                        totalWidth += blocks[j].NaturalWidth;
                    }
                }

                for (int j = firstTextBlockIndex; j < blocks.Count; j++)
                {
                    if (textBlocks[j])
                    {
                        // Reached only for blocks with spaces, so totalWidth includes this block's
                        // own natural width.
                        blocks[j].LayoutWidth = maxPlacementBottom * (blocks[j].NaturalWidth / totalWidth);
                    }
                    else
                    {
                        blocks[j].LayoutWidth = blocks[j].NaturalWidth;
                    }
                }
            }

            return wrappedLines;
        }

        /// <summary>
        /// Overload for callers that need only the count.
        /// </summary>
        internal int CountFittingLines(double height)
        {
            double heightDiferenceTmp = 0;
            int totalLines = CountFittingLines(height, out heightDiferenceTmp);
            return totalLines;
        }
        
        /// <summary>
        /// Walks lines from the start with the same height rules as Height, stopping at the first
        /// line that would overflow. Spacing after a paragraph is added only after the check, so it
        /// need not fit, and usedHeight leaves it out. Example: height 30 with single-spaced
        /// 12-high lines: 12 and 24 fit, 36 does not, giving 2 lines and usedHeight 24.
        /// </summary>
        internal int CountFittingLines(double height, out double usedHeight)
        {
            int lines = 0;
            usedHeight = 0;
            double tmpHeight = 0;
            double lineHeight = 0;

            for (int i = 0; i < wrappedLines.Count; i++)
            {
                lineHeight = 0;

                if (wrappedLines[i].IsFirstLine)
                {
                    lineHeight += wrappedLines[i].Paragraph.SpacingBefore;
                }

                if (i == 0 || wrappedLines[i].IsFirstLine)
                {
                    lineHeight += wrappedLines[i].Height;
                }
                else
                {
                    switch (wrappedLines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            lineHeight += wrappedLines[i].Height;
                            break;

                        case PdfFormattedParagraphLineSpacing.Exact:
                            lineHeight += wrappedLines[i].Paragraph.LineSpacing;
                            break;

                        case PdfFormattedParagraphLineSpacing.Leading:
                            lineHeight += wrappedLines[i].Height + wrappedLines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            lineHeight += wrappedLines[i].Height * wrappedLines[i].Paragraph.LineSpacing;
                            break;
                    }
                }

                // A line that exactly fills the remaining height still fits.
                if (!(tmpHeight + lineHeight <= height))
                {
                    break;
                }

                usedHeight = tmpHeight + lineHeight;

                lines++;

                if (wrappedLines[i].IsLastLine)
                {
                    lineHeight += wrappedLines[i].Paragraph.SpacingAfter;
                }

                tmpHeight += lineHeight;
            }

            return lines;
        }

        /// <summary>
        /// Gets the text of this PdfFormattedContent
        /// </summary>
        /// <returns>Text of this PdfFormattedContent</returns>
        public override string ToString()
        {
            // Paragraph texts are joined by CRLF with none after the last; an empty content gives
            // an empty string.
            string text = "";
            for (int i = 0; i < paragraphs.Count; i++)
            {
                if (i > 0)
                {
                    text += "\r\n";
                }
                text += paragraphs[i].ToString();
            }
            return text;
        }
    }
}
