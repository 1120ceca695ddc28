using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Flow content draw event arguments.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfFlowContentDrawEventArgs : EventArgs
    {
        private PdfPage m_page;
        private PdfFlowContent m_content;
        private PdfVisualRectangle m_contentBounds;
        private PdfVisualRectangle m_contentInnerBounds;
        private PdfVisualRectangle m_contentOuterBounds;

        /// <summary>
        /// The bounds start unset and are filled in by the library before the event is raised.
        /// </summary>
        internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content)
        {
            m_page = page;
            m_content = content;
        }

        /// <summary>
        /// Page where content is drawn.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return m_page;
            }
        }

        /// <summary>
        /// Actual flow content.
        /// </summary>
        public PdfFlowContent Content
        {
            get
            {
                return m_content;
            }
        }

        /// <summary>
        /// Actual content bounds without margins.
        /// </summary>
        public PdfVisualRectangle ContentBounds
        {
            // Matches the content box without margins.
            get { return m_contentBounds; }
            internal set { m_contentBounds = value; }
        }

        /// <summary>
        /// Actual content bounds with inner margins.
        /// </summary>
        public PdfVisualRectangle ContentInnerBounds
        {
            // Includes the inner margins around the content.
            get { return m_contentInnerBounds; }
            internal set { m_contentInnerBounds = value; }
        }

        /// <summary>
        /// Actual content bounds with outer margins.
        /// </summary>
        public PdfVisualRectangle ContentOuterBounds
        {
            // Includes both inner and outer margins.
            get { return m_contentOuterBounds; }
            internal set { m_contentOuterBounds = value; }
        }
    }
}
