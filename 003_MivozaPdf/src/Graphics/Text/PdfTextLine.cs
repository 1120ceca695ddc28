namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Represents a text and physical rectangle of the wrapped string.
    /// </summary>
    public class PdfTextLine
    {
        private string text;
        private PdfVisualRectangle rectangle;

        internal PdfTextLine(string text,PdfVisualRectangle rectangle)
        {
            this.text = text;
            this.rectangle = rectangle;
        }

        /// <summary>
        /// Gets the wrapped text of the string.
        /// </summary>
        public string Text 
        { 
            get
            {
                return this.text;
            }
            internal set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Gets the physical rectangle containing wrapped text.
        /// </summary>
        public PdfVisualRectangle Rectangle 
        {
            get
            {
                return this.rectangle;
            }

            internal set
            {
                this.rectangle = value;
            }
        }
    }
}
