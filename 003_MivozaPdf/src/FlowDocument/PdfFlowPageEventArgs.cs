namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides data for the <see cref="PdfFlowPage"/> event.
    /// </summary>
    public class PdfFlowPageEventArgs : System.EventArgs
    {
        private PdfPage m_page;

        /// <summary>
        /// The page reference is kept as given. No null check is made.
        /// </summary>
        internal PdfFlowPageEventArgs(PdfPage page)
        {
            m_page = page;
        }

        /// <summary>
        /// Gets a currently processed <see cref="PdfPage"/> instance.
        /// </summary>
        public PdfPage Page
        {
            get { return m_page; }
        }
    }

    /// <summary>
    /// Provides data for the <see cref="PdfFlowPageCreated"/> event.
    /// </summary>
    public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
    {
        private PdfFlowPageDefaults m_pageDefaults;

        /// <summary>
        /// The defaults object is passed by reference. The remarks say handlers can change it
        /// before it is applied.
        /// </summary>
        internal PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults pageDefaults) : base(page)
        {
            m_pageDefaults = pageDefaults;
        }

        /// <summary>
        /// Gets a currently processed <see cref="PdfFlowPageDefaults"/> instance.
        /// </summary>
        public PdfFlowPageDefaults PageDefaults
        {
            get { return m_pageDefaults; }
        }
    }
}
