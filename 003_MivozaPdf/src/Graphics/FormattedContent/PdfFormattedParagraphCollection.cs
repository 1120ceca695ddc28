using Mivoza.Pdf;
using System;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Collection of formatted paragraphs.
    /// </summary>
    public class PdfFormattedParagraphCollection : Collection<PdfFormattedParagraph>
    {
        #region PdfFormattedParagraphCollection()

        /// <summary>
        /// Creates instance of PDF formatted paragraph collection.
        /// </summary>
        internal PdfFormattedParagraphCollection()
        {
        }

        #endregion

        #region PdfFormattedParagraph Add(string content)

        /// <summary>
        /// Adds specified formatted paragraph to list. Returns a newly created paragraph.
        /// </summary>
        /// <param name="content">Formatted paragraph content.</param>
        public PdfFormattedParagraph Add(string content)
        {
            // A null content is rejected here, before any paragraph is created, so the list never
            // holds a paragraph built from null.
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            // The paragraph is created here and handed back, so callers can keep formatting the
            // same instance that sits in the list.
            var paragraph = new PdfFormattedParagraph(content);
            base.Add(paragraph);

            return paragraph;
        }

        #endregion

        #region PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)

        /// <summary>
        /// Adds a formatted paragraph made of the specified blocks to list. Returns a newly created paragraph.
        /// </summary>
        /// <param name="blocks">The blocks that are paragraph content.</param>
        public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)
        {
            // Only a null array is rejected. An empty blocks array, or one holding null entries,
            // is passed on to the paragraph unchecked.
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            // Each call adds exactly one new paragraph, even when a paragraph with the same
            // content is already in the list.
            var paragraph = new PdfFormattedParagraph(blocks);
            base.Add(paragraph);

            return paragraph;
        }

        #endregion
    }
}
