namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represent flow document footer content.
    /// </summary>
    public class PdfFlowDocumentFooter
    {
        /// <summary>
        /// Stores footer content.
        /// </summary>
        private PdfFlowContentCollection content;

        /// <summary>
        /// Stores footer bottom margin.
        /// </summary>
        private double bottomMargin;

        /// <summary>
        /// Instantiates PdfFlowDocumentFooter class.
        /// </summary>
        public PdfFlowDocumentFooter()
        {
            // Content is drawn in collection order from the top of the footer downward.
            content = new PdfFlowContentCollection();
        }

        /// <summary>
        /// Gets footer content.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get { return content; }
        }

        /// <summary>
        /// Gets or sets footer bottom margin.
        /// </summary>
        public double BottomMargin
        {
            get
            {
                return bottomMargin;
            }
            set
            {
                // Distance between the bottom edge of the page and the bottom of the footer
                // content.
                bottomMargin = value;
            }
        }
    }
}
