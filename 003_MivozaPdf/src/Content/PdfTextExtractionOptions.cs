using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents a class used to configure parameters for text extraction.
    /// </summary>
    public class PdfTextExtractionOptions
    {
        private PdfVisualRectangle _bounds;

        private PdfStandardRectangle _innerBounds;

        private bool _includePartialMatches;

		/// <summary>
        /// Initializes a new instance of the <see cref="PdfTextExtractionOptions"/> class.
        /// </summary>
        public PdfTextExtractionOptions()
        {
            _includePartialMatches = true;
        }

		/// <summary>
        /// Initializes a new instance of the <see cref="PdfTextExtractionOptions"/> class.
        /// </summary>
        /// <param name="visualExtractionBounds">Area (rectangle) used to search for text.</param>
        public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds)
            : this()
        {
            _bounds = visualExtractionBounds;
        }

		/// <summary>
        /// Gets or sets area (rectangle) used to search for text.
        /// </summary>
        public PdfVisualRectangle VisualExtractionBounds
        {
            get { return _bounds; }
            set { _bounds = value; }
        }

		/// <summary>
        /// Gets or sets an internal value that contains the same data as <see cref="PdfTextExtractionOptions.VisualExtractionBounds"/> property.
        /// </summary>
        internal PdfStandardRectangle StandardExtractionBounds
        {
            get { return _innerBounds; }
            set { _innerBounds = value; }
        }

		/// <summary>
        /// Determines whether the system should return partially filled results and what should be the condition for
        /// returning that result. If <i>true</i> all text fragments that intersect with visual extraction rect will be
        /// returned, otherwise only text fragments that contains completely within extraction rect will be returned.
        /// </summary>
        public bool IncludePartialMatches
        {
            get { return _includePartialMatches; }
            set { _includePartialMatches = value; }
        }
    }
}
