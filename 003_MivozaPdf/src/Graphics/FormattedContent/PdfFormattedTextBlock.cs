using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents a text block in a formatted content.
    /// </summary>
    public class PdfFormattedTextBlock : PdfFormattedBlock
    {
        double layoutWidth;
        protected string text;
        PdfFont font;
        PdfBrush textColor;
        PdfBrush backgroundColor;
        double backgroundBaselineOffset;
        PdfAction action;

        List<PdfFormattedTextBlock> superscript;
        List<PdfFormattedTextBlock> subscript;

        /// <summary>
        /// Initializes a new instance of the PdfFormattedTextBlock class.
        /// </summary>
        public PdfFormattedTextBlock() : this("")
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedTextBlock class.
        /// </summary>
        /// <param name="text">Text.</param>
        public PdfFormattedTextBlock(string text) 
        {
            this.text = text != null ? text : "";

            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            textColor = new PdfBrush(PdfRgbColor.Black);

            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormattedTextBlock class.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="font">Font.</param>
        public PdfFormattedTextBlock(string text, PdfFont font)
        {
            this.text = text != null ? text : "";

            this.font = font;
            textColor = new PdfBrush(PdfRgbColor.Black);

            superscript = new List<PdfFormattedTextBlock>();
            subscript = new List<PdfFormattedTextBlock>();
        }

        internal PdfFormattedTextBlock(PdfFormattedTextBlock source)
        {
            text = source.Text;

            font = source.Font;
            textColor = source.TextColor;
            backgroundColor = source.BackgroundColor;
            backgroundBaselineOffset = source.backgroundBaselineOffset;
            action = source.Action;

            superscript = new List<PdfFormattedTextBlock>();
            superscript.AddRange(source.Superscript);

            subscript = new List<PdfFormattedTextBlock>();
            subscript.AddRange(source.Subscript);
        }

        internal override double Height
        {
            get 
            {
                if (font == null)
                {
                    return 0;
                }

                // Block height comes from the font. A block without a font measures zero high and
                // zero wide.
                return font.LineSpacing;
            }
        }

        internal override double Ascent
        {
            get 
            {
                if (font == null)
                {
                    return 0;
                }

                return font.CapHeight;
            }
        }

        internal override double NaturalWidth
        {
            get 
            {
                double width = 0;

                if (font != null && text != null)
                {
                    width = font.GetTextWidth(text);
                }

                // Superscripts and subscripts sit over the same space, so only the wider of the
                // two adds to the width.
                width += Math.Max(SuperscriptWidth, SubscriptWidth);

                return width; 
            }
        }

        internal double SuperscriptWidth
        {
            get
            {
                double width = 0;
                for (int i = 0; i < superscript.Count; i++)
                {
                    width += superscript[i].NaturalWidth;
                }

                return width;
            }
        }

        internal double SuperscriptOffset
        {
            get
            {
                double rise = 0;
                for (int i = 0; i < superscript.Count; i++)
                {
                    rise = Math.Max(superscript[i].Ascent, rise);
                }

                // Offset for superscript text: 0.65 of the tallest superscript is taken from this
                // block's Ascent value. Example: 10 and 8 give 4.8.
                return Ascent - 0.65 * rise;
            }
        }

        internal double SubscriptWidth
        {
            get
            {
                double width = 0;
                for (int i = 0; i < subscript.Count; i++)
                {
                    width += subscript[i].NaturalWidth;
                }

                return width;
            }
        }

        internal double SubscriptOffset
        {
            get
            {
                double descent = 0;
                for (int i = 0; i < subscript.Count; i++)
                {
                    descent = Math.Max(subscript[i].Ascent, descent);
                }

                // Offset for subscripts: 0.3 of the tallest subscript's Ascent value,
                // negated.
                return -0.3 * descent;
            }
        }

        /// <summary>
        /// Width assigned during layout, after justification; it differs from the natural width in
        /// NaturalWidth.
        /// </summary>
        internal override double LayoutWidth 
        { 
            get { return layoutWidth; }
            set { layoutWidth = value; } 
        }

        /// <summary>
        /// True when the text contains at least one space. Such blocks are the ones that stretch
        /// under justification.
        /// </summary>
        internal override bool HasSpaces
        {
            get 
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        return true;
                    }
                }

                return false;

            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text 
        {
            get { return text; }
            set { text = value != null ? value : ""; }
        }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        public PdfFont Font
        {
            get { return font; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }

                font = value; 
            }
        }

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public PdfBrush TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// Gets or sets the highlight color.
        /// </summary>
        public PdfBrush BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the distance that highlight area extends below the baseline.
        /// </summary>
        public double BackgroundBaselineOffset
        {
            get { return backgroundBaselineOffset; }
            set { backgroundBaselineOffset = value; }
        }

        /// <summary>
        /// Gets or sets the action associated with this text block.
        /// </summary>
        public PdfAction Action
        {
            get { return action; }
            set { action = value; }
        }

        /// <summary>
        /// Gets the list of superscripts associated with this text block.
        /// </summary>
        public List<PdfFormattedTextBlock> Superscript
        {
            get { return superscript; }
        }

        /// <summary>
        /// Gets the list of subscripts associated with this text block.
        /// </summary>
        public List<PdfFormattedTextBlock> Subscript
        {
            get { return subscript; }
        }

        /// <summary>
        /// Gets the text of this PdfFormattedTextBlock
        /// </summary>
        /// <returns>Text of this PdfFormattedTextBlock</returns>
        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// The copy shares font, colours and action with the source by reference. Its superscript
        /// and subscript lists are cleared so that only the last piece carries them.
        /// </summary>
        internal virtual PdfFormattedTextBlock CreatePart(int index, int count)
        {
            PdfFormattedTextBlock pdfFormattedTextBlock = new PdfFormattedTextBlock(this);
            pdfFormattedTextBlock.Text = this.Text.Substring(index, count);
            pdfFormattedTextBlock.Superscript.Clear();
            pdfFormattedTextBlock.Subscript.Clear();
            return pdfFormattedTextBlock;
        }

        /// <summary>
        /// Splits the text into word pieces. Each piece keeps its trailing spaces, and a piece that
        /// ends a line keeps its "\n". Tabs become four spaces and "\r" is removed first.
        /// </summary>
        internal List<PdfFormattedTextBlock> SplitIntoWords()
        {
            List<PdfFormattedTextBlock> lines = new List<PdfFormattedTextBlock>();
            PdfFormattedTextBlock part = null;
            int start = 0;
            int end = -1;
            string allText = text.Replace("\r", "");
            allText = allText.Replace("\t", "    ");
            PdfFormattedTextBlock tempFormattedTextBlock = CreatePart(0, this.Text.Length);
            tempFormattedTextBlock.Text = allText;
            char[] delimiters = new char[2] { ' ', '\n' };
            // The loop ends when the last piece sets end equal to start. Empty text therefore
            // still gives one empty piece, and text ending in a delimiter gives a final empty
            // piece.
            while (start != end)
            {
                end = allText.IndexOfAny(delimiters, start);

                if (end == -1) // End of text.
                {
                    part = tempFormattedTextBlock.CreatePart(start, allText.Length - start);
                    end = start;
                }
                else
                {
                    while (end < allText.Length && allText[end] == ' ') // Concatenate following whitespaces.
                    {
                        end++;
                    }

                    // Line break is one aditional whitespace that is included in text line.
                    if (end >= allText.Length || allText[end] != '\n')
                    {
                        // Steps back so that the piece ends on its last space, unless a "\n"
                        // follows, in which case the "\n" is kept in the piece.
                        end--;
                    }

                    part = tempFormattedTextBlock.CreatePart(start, end - start + 1);

                    start = end + 1;
                }

                lines.Add(part);
            }

            if (lines.Count > 0)
            {
                // Superscripts and subscripts stay attached to the final word only.
                lines[lines.Count - 1].Superscript.AddRange(superscript);
                lines[lines.Count - 1].Subscript.AddRange(subscript);
            }

            return lines;
        }

        /// <summary>
        /// Returns true if all properties of two compared text formatted blocks match.
        /// </summary>
        /// <param name="block">Compared block.</param>
        /// <returns></returns>
        internal override bool CanMergeWith(PdfFormattedBlock block)
        {
            bool isEqual = false;
            PdfFormattedTextBlock pdfTextBlock = block as PdfFormattedTextBlock;

            if (pdfTextBlock != null)
            {
                isEqual = font == pdfTextBlock.Font &&
                       textColor == pdfTextBlock.TextColor &&
                       backgroundColor == pdfTextBlock.BackgroundColor &&
                       action == pdfTextBlock.Action;

                isEqual = isEqual && superscript.Count == 0 && subscript.Count == 0 &&
                                  pdfTextBlock.superscript.Count == 0 && pdfTextBlock.superscript.Count == 0;
            }

            // Blocks of this subclass are never merged with the block before them.
            if (block is PdfFormattedLeaderBlock)
            {
                isEqual = false;
            }

            return isEqual;
        }

        /// <summary>
        /// Merges text of both text formatted blocks.
        /// </summary>
        /// <param name="block">Merged block.</param>
        internal override void MergeWith(PdfFormattedBlock block)
        {
            PdfFormattedTextBlock pdfTextBlock = block as PdfFormattedTextBlock;
            if (pdfTextBlock != null)
            {
                // Only text and sub-scripts are carried over; the style is assumed equal because
                // CanMergeWith has already been checked.
                this.text += pdfTextBlock.Text;
                this.superscript.AddRange(pdfTextBlock.superscript);
                this.subscript.AddRange(pdfTextBlock.subscript);
            }
        }
    }
}
