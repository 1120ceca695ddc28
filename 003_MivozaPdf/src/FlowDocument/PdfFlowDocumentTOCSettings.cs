using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a set of PdfFlowDocument's Table of Contents settings.
    /// </summary>
    public class PdfFlowDocumentTOCSettings
    {

        #region Members

        private bool m_generateDocumentOutline;
        private uint m_maxHeadingLevelForDocumentOutline;
        private bool m_generateContentsPage;
        private uint m_maxHeadingLevelForContentsPage;
        private int m_contentsPagePosition;
        /// <summary>
        /// Default is null, so code reading this map has to cope with it being absent.
        /// </summary>
        private Dictionary<PdfPage, string> m_contentsPageNumbers;
        private PdfFont m_contentsTextFont;
        private PdfBrush m_contentsTextColor;
        private double m_contentsHeadingIndent;
        private char m_contentsEntryFiller;
        private PdfFlowContent m_contentsTitle;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new PdfFlowDocumentTOCSettings instance.
        /// </summary>
        public PdfFlowDocumentTOCSettings()
        {
            // The outline is on by default while the contents page is off, so a plain instance
            // adds bookmarks but no extra page.
            m_generateDocumentOutline = true;
            // Both heading-level limits start at 0 and are unsigned, so a negative level cannot be
            // stored.
            m_maxHeadingLevelForDocumentOutline = 0;
            m_generateContentsPage = false;
            m_maxHeadingLevelForContentsPage = 0;
            // A fresh font and brush are created for each settings instance, so one instance's
            // contents style is not tied to another's.
            m_contentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            m_contentsTextColor = new PdfBrush(PdfRgbColor.Black);
            m_contentsHeadingIndent = 0;
            // The null character means no filler characters are drawn between an entry title and
            // its page number.
            m_contentsEntryFiller = '\0';
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets a boolean that indicates whether the flow document's Table of Contents will be added to the document outline. <br/>
        /// true by default.
        /// </summary>
        public bool GenerateDocumentOutline
        {
            get { return m_generateDocumentOutline; }
            set { m_generateDocumentOutline = value; }
        }

        /// <summary>
        /// Gets or sets maximum heading level to use to generate outline entries. <br/>
        /// 0 by default.
        /// </summary>
        public uint MaxHeadingLevelForDocumentOutline
        {
            get { return m_maxHeadingLevelForDocumentOutline; }
            set { m_maxHeadingLevelForDocumentOutline = value; }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates whether a Table of Contents page will be generated. <br/>
        /// false by default.
        /// </summary>
        public bool GenerateContentsPage 
        {
            get { return m_generateContentsPage; }
            set { m_generateContentsPage = value; }
        }

        /// <summary>
        /// Gets or sets a maximum heading level to use to generate Table of Contents entries. <br/>
        /// 0 by default.
        /// </summary>
        public uint MaxHeadingLevelForContentsPage 
        {
            get { return m_maxHeadingLevelForContentsPage; }
            set { m_maxHeadingLevelForContentsPage = value; }
        }

        /// <summary>
        /// Gets or sets a position of contents generated page. <br/>
        /// If value exceeds document's pages it will be appended to the end of document. <br/>
        /// 0 by default.
        /// </summary>
        public int ContentsPagePosition 
        {
            get { return m_contentsPagePosition; }
            set { m_contentsPagePosition = value; }
        }

        /// <summary>
        /// Gets or sets a collection of TOC entries page numbers. <br/>
        /// If a TOC entry page number registered in this collection, it overrides the flow document page number. <br/>
        /// Default is null. <br/>
        /// </summary>
        public Dictionary<PdfPage, string> ContentsPageNumbers 
        {
            get { return m_contentsPageNumbers; }
            set { m_contentsPageNumbers = value; }
        }

        /// <summary>
        /// Gets or sets the text font for contents entries. <br/>
        /// Default font is Helvetica with size 10.
        /// </summary>
        public PdfFont ContentsTextFont 
        {
            get { return m_contentsTextFont; }
            set { m_contentsTextFont = value; }
        }

        /// <summary>
        /// Gets or sets the text color for contents entries. <br/>
        /// Default is black.
        /// </summary>
        public PdfBrush ContentsTextColor 
        {
            get { return m_contentsTextColor; }
            set { m_contentsTextColor = value; }
        }

        /// <summary>
        /// Gets or sets a space between left margin of the content and heading in Toc. <br/>
        /// 0 by default.
        /// </summary>
        public double ContentsHeadingIndent 
        {
            get { return m_contentsHeadingIndent; }
            set
            {
                // Only the indent is range-checked here. The other numeric settings accept any
                // value of their type.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("HeadingIndent");
                }

                m_contentsHeadingIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets a character to fill text area of TOC entries between entry title and entry page number. <br/>
        /// If it value is '\0', no fill chars are drawn. '\0' by default. <br/>
        /// </summary>
        public char ContentsEntryFiller 
        {
            get { return m_contentsEntryFiller; }
            set { m_contentsEntryFiller = value; }
        }

        /// <summary>
        /// Gets or sets a title for contents generated page.
        /// </summary>
        public PdfFlowContent ContentsTitle 
        {
            get { return m_contentsTitle; }
            set { m_contentsTitle = value; }
        }

        #endregion

    }
}
