namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represent flow document header content.
    /// </summary>
    public class PdfFlowDocumentHeader
    {
        /// <summary>
        /// Stores header content.
        /// </summary>
        private PdfFlowContentCollection content;

        /// <summary>
        /// Stores header top margin.
        /// </summary>
        private double topMargin;

        /// <summary>
        /// Instantiates PdfFlowDocumentHeader class.
        /// </summary>
        public PdfFlowDocumentHeader()
        {
            // Content is drawn in collection order from the header top margin downward.
            content = new PdfFlowContentCollection();
        }

        /// <summary>
        /// Gets header content.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get { return content; }
        }

        /// <summary>
        /// Gets or sets header top margin.
        /// </summary>
        public double TopMargin
        {
            get
            {
                return topMargin;
            }
            set
            {
                // Distance from the top edge of the page where header content starts.
                topMargin = value;
            }
        }        
    }
}
