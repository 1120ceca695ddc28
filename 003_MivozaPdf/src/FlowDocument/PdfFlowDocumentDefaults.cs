namespace Mivoza.Pdf.FlowDocument
{    
    /// <summary>
    /// Represent PdfFlowDocument defaults.
    /// </summary>
    public class PdfFlowDocumentDefaults
    {
        /// <summary>
        /// Stores page defaults.
        /// </summary>
        private PdfFlowPageDefaults pageDefaults;
        
        /// <summary>
        /// Instantiates PdfFlowDocumentDefaults class.
        /// </summary>
        public PdfFlowDocumentDefaults()
        {
            // Each defaults object owns its own page defaults, which the flow document copies for
            // each new page.
            pageDefaults = new PdfFlowPageDefaults();
        }

        /// <summary>
        /// Gets page defaults.
        /// </summary>
        public PdfFlowPageDefaults PageDefaults
        {
            get { return pageDefaults; }
        }
    }
}
