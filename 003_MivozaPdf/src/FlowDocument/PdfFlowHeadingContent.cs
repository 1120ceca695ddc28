using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a heading content for flow document.
    /// </summary>  
    /// <remarks>
    ///     It is derived from PdfFlowTextContent and has exact same behaviour, but also contains additional members for heading operations.
    /// </remarks>
    public class PdfFlowHeadingContent : PdfFlowTextContent
    {

        #region Members

        private int m_level;
        private bool m_autoNumber;
        private int[] headings;
        private string m_formattedHeadingsString;
        private PdfFlowHeadingContent m_prevHeading;
        private PdfPage m_destPage;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new PdfFlowHeadingContent instance.
        /// </summary>
        /// <param name="content">Content to show.</param>
        /// <remarks>
        /// PdfFlowHeadingContent is derived from PdfFlowTextContent and has exact same behaviour, but also contains additional members for heading operations.
        /// </remarks>
        public PdfFlowHeadingContent(PdfFormattedContent content) : base(content) 
        {
            m_level = 1;
            m_autoNumber = false;
            headings = new int[0];
        }
        /// <summary>
        /// The copy gets its own formatted content but shares the Headings array with the source.
        /// </summary>
        internal PdfFlowHeadingContent(PdfFlowHeadingContent source) : base(new PdfFormattedContent(source.Content))
        {
            m_level = source.m_level;
            m_autoNumber = source.m_autoNumber;
            // The array is shared by reference, so changes to its elements show in both headings.
            this.headings = source.headings;
            this.DestinationName = source.DestinationName;
            // internal members
            m_formattedHeadingsString = source.m_formattedHeadingsString;
            m_prevHeading = source.m_prevHeading;
            m_destPage = source.m_destPage;
        }    
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets heading level between 1 and 8. 
        /// </summary>
        public int Level 
        {
            get { return m_level; }
            set 
            {
                // The level is limited to 1 through 8.
                if (value < 1 || value > 8) {
                    throw new ArgumentOutOfRangeException("Level");
                }

                m_level = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates whether the heading should be auto numbered.
        /// </summary>
        public bool AutoNumber 
        {
            get { return m_autoNumber; }
            set { m_autoNumber = value; }
        }

        internal int[] NumberingLevels 
        {
            get { return headings; }
            set { headings = value; }
        }
        internal string NumberingSeparator 
        {
            // Builds a dotted number from the first Level entries. For example, Level 2 with
            // headings {3,1,…} gives "3.1.". Headings must hold at least Level entries.
            get 
            { 
                string headingString = "";
                // Without auto numbering, the result is empty.
                if (m_autoNumber) {
                    for (int i = 0; i < m_level; i++)
                    {
                        headingString = headingString + headings[i] + ".";
                    }
                }
                return headingString; 
            }
        }
        internal string HeadingDestinationName 
        {
            get { return m_formattedHeadingsString; }
            set { m_formattedHeadingsString = value; }
        }
        internal PdfFlowHeadingContent ParentHeading 
        {
            get { return m_prevHeading; }
            set { m_prevHeading = value; }
        }
        internal PdfPage CurrentPage 
        {
            get { return m_destPage; }
            set { m_destPage = value; }
        }        

        #endregion
    }
}
