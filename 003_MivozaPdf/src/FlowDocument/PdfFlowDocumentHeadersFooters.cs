namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represent class for setting document headers and footers.
    /// </summary>
    public class PdfFlowDocumentHeadersFooters
    {
        /// <summary>
        /// Main header for all pages.
        /// </summary>
        private PdfFlowDocumentHeader mainHeader;

        /// <summary>
        /// Stores header for even pages.
        /// </summary>
        private PdfFlowDocumentHeader evenPagesHeader;

        /// <summary>
        /// Stores first page header.
        /// </summary>
        private PdfFlowDocumentHeader firstPageHeader;

        /// <summary>
        /// Main footer for all pages.
        /// </summary>
        private PdfFlowDocumentFooter mainFooter;

        /// <summary>
        /// Stores footer for even pages.
        /// </summary>
        private PdfFlowDocumentFooter evenPagesFooter;

        /// <summary>
        /// Stores footer for first pages.
        /// </summary>
        private PdfFlowDocumentFooter firstPageFooter;

        /// <summary>
        /// Instantiates PdfFlowDocumentHeadersFooters class.
        /// </summary>
        public PdfFlowDocumentHeadersFooters()
        {
        }

        /// <summary>
        /// Gets or sets main header for all pages.
        /// </summary>
        public PdfFlowDocumentHeader MainHeader
        {
            get { return mainHeader; }
            // Setting the main header also replaces the even and first page headers, so set those
            // afterwards to differ.
            set
            {
                mainHeader = value;
                evenPagesHeader = value;
                firstPageHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets header for even pages.
        /// </summary>
        public PdfFlowDocumentHeader EvenPagesHeader
        {
            get { return evenPagesHeader; }
            set { evenPagesHeader = value; }
        }

        /// <summary>
        /// Gets or sets first page header.
        /// </summary>
        public PdfFlowDocumentHeader FirstPageHeader
        {
            get { return firstPageHeader; }
            set { firstPageHeader = value; }
        }

        /// <summary>
        /// Gets or sets main footer for all pages.
        /// </summary>
        public PdfFlowDocumentFooter MainFooter
        {
            get { return mainFooter; }
            // Setting the main footer also replaces the even and first page footers, so set those
            // afterwards to differ.
            set
            {
                mainFooter = value;
                evenPagesFooter = value;
                firstPageFooter = value;
            }
        }

        /// <summary>
        /// Gets or sets footer for even pages.
        /// </summary>
        public PdfFlowDocumentFooter EvenPagesFooter
        {
            get { return evenPagesFooter; }
            set { evenPagesFooter = value; }
        }

        /// <summary>
        /// Gets or sets first page footer.
        /// </summary>
        public PdfFlowDocumentFooter FirstPageFooter
        {
            get { return firstPageFooter; }
            set { firstPageFooter = value; }
        }

        /// <summary>
        /// Gets header for page.
        /// </summary>
        /// <param name="isMainPage">Is main page.</param>
        /// <param name="isEvenPage">Is even page.</param>
        /// <returns>Header</returns>
        internal PdfFlowDocumentHeader GetDocumentHeader(bool isMainPage, bool isEvenPage)
        {
            // The first page always uses the first page header even when it is null; other even
            // pages use the even header, the rest the main one.
            PdfFlowDocumentHeader returnHeader = mainHeader;

            if (isMainPage)
            {
                returnHeader = firstPageHeader;
            }
            else if (isEvenPage)
            {
                returnHeader = evenPagesHeader;
            }

            return returnHeader;
        }

        /// <summary>
        /// Gets footer for page.
        /// </summary>
        /// <param name="isMainPage">Is main page.</param>
        /// <param name="isEvenPage">Is even page.</param>
        /// <returns>Footer</returns>
        internal PdfFlowDocumentFooter GetDocumentFooter(bool isMainPage, bool isEvenPage)
        {
            // Same choice as for headers: first page, then even pages, otherwise the main footer;
            // a null result means no footer.
            PdfFlowDocumentFooter returnFooter = mainFooter;

            if (isMainPage)
            {
                returnFooter = firstPageFooter;
            }
            else if (isEvenPage)
            {
                returnFooter = evenPagesFooter;
            }

            return returnFooter;
        }
    }
}
