using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents an object that can be found on particular region while drawing pdf page (for instance
    /// collections of <see cref="Mivoza.Pdf.Content.PdfTextFragment"/> and <see cref="Mivoza.Pdf.Content.PdfTextGlyph"/>
    /// could be accessed via this object).
    /// </summary>
    public abstract class PdfVisualObject
    {
        protected PdfVisualObjectType type;

        private PdfMatrix _CTM;
        private PdfVisualObjectGraphicsState _graphicsState;

        /// <summary>
        /// Initializes new instance of PdfVisualObject.
        /// </summary>
        public PdfVisualObject()
        {
        }

		/// <summary>
        /// Gets the type of this object.
        /// </summary>
        public PdfVisualObjectType Type
        {
            get { return type; }
        }

		/// <summary>
        /// Gets a transformation matrix current while producing this object.
        /// </summary>
        public PdfMatrix CTM
        {
            get { return _CTM; }
            internal set { _CTM = value; }
        }

		/// <summary>
        /// Graphics state while producing this visual object.
        /// </summary>
        public PdfVisualObjectGraphicsState GraphicsState
        {
            get { return _graphicsState; }
            internal set { _graphicsState = value; }
        }
    }
}
