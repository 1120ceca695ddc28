using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the glyph in the font.
    /// </summary>
    public class PdfType3Glyph : PdfContentStreamContainer
    {
        /// <summary>
        /// Glyph drawn as a content stream; the first operator fixes its width, and also its box
        /// when it is not colored.
        /// </summary>
        private byte _code;
        private PdfGraphics _graphics;
        private PdfSize _size;


        /// <summary>
        /// Initializes a new instance of the PdfType3Glyph class.
        /// </summary>
        /// <param name="code">Glyph code.</param>
        public PdfType3Glyph(byte code)
            : this(code, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfType3Glyph class.
        /// </summary>
        /// <param name="code">Glyph code.</param>
        /// <param name="size">Glyph size.</param>
        public PdfType3Glyph(byte code, PdfSize size)
            : this(code, size, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfType3Glyph class.
        /// </summary>
        /// <param name="code">Glyph code.</param>
        /// <param name="size">Glyph size.</param>
        /// <param name="bbox">Glyph bounding box. Should be specified to be able to display transparent glyphs.</param>
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox)
            : this(code, size, bbox, false)
        {
        }
       
        /// <summary>
        /// Initializes a new instance of the PdfType3Glyph class.
        /// </summary>
        /// <param name="code">Glyph code.</param>
        /// <param name="size">Glyph size.</param>
        /// <param name="bbox">Glyph bounding box. Should be specified to be able to display transparent glyphs.</param>
        /// <param name="coloredGlyph">Indicates whether the glyph contains colors. True if contains.</param>
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph)
            : base(new PdfCosStream())
        {
            _code = code;
            // A null size becomes 0 by 0, and a null box becomes the default rectangle.
            if (size == null)
                size = new PdfSize(0, 0);
            _size = size;
            if (bbox == null)
                bbox = new PdfStandardRectangle();
            _graphics = new PdfGraphics(this);
            _graphics.ContentStream = contentStreamContainer as PdfCosStream;  
            _graphics.ContentStream.InternalStream = new PdfBlockStream();
            // A colored glyph uses d0, which gives only the width and lets the glyph set its own
            // colors; otherwise d1 gives the width and box, and colors in the stream are ignored.
            if (coloredGlyph)
            {
                PdfTokenWriter.WriteNumber(_graphics.ContentStream.InternalStream, new double[] { _size.Width });
                PdfTokenWriter.WriteAscii(_graphics.ContentStream.InternalStream, " 0 d0\n");
            }
            else
            {
                PdfTokenWriter.WriteNumber(_graphics.ContentStream.InternalStream, new double[] { _size.Width, 0, bbox.LLX, bbox.LLY, bbox.URX, bbox.URY });
                PdfTokenWriter.WriteAscii(_graphics.ContentStream.InternalStream, " d1\n");
            }
            // Clips drawing to the glyph size, starting at the origin.
            PdfOperatorWriter.WriteYFlipTransform(_graphics.ContentStream.InternalStream, 0, 0, _size.Width, _size.Height, (int)PdfClipMode.NewPath);
        }

        /// <summary>
        /// Code used as the glyph name key in the font's CharProcs.
        /// </summary>
        internal byte Code
        {
            get { return _code; }
        }

        /// <summary>
        /// Gets the canvas to draw into.
        /// </summary>
        public PdfGraphics Graphics
        {
            get { return _graphics; }
        }

        /// <summary>
        /// Gets the size of the glyph.
        /// </summary>
        public PdfSize Size
        {
            get { return _size; }
        }
    }
}
