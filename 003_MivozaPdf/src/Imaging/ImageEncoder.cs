using System.Text;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using System.IO;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Encoder class which accepts input data in PdfStream object and converts it to the desired output stream.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ImageEncoder
    {
        /// <summary>
        /// The width in pixels of the input image.
        /// </summary>
        protected int width;

        /// <summary>
        /// The height in pixels of the input image.
        /// </summary>
        protected int height;
        /// <summary>
        /// Bits per component.
        /// </summary>
        protected int bitsPerComponent;

        /// <summary>
        /// The input stream.
        /// </summary>
        protected PdfStream input;

        /// <summary>
        /// Initializes instance of the Mivoza.Pdf.Imaging.ImageEncoder class.
        /// </summary>
        /// <param name="width">The width in pixels of the input image.</param>
        /// <param name="height">The height in pixels of the input image.</param>
        /// <param name="input">The input raw stream. For grayscale bitmap image input stream should have 8 bits per component.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageEncoder(int width, int height, PdfStream input)
        {
            this.width = width;
            this.height = height;
            this.input = input;
        }

        /// <summary>
        /// Gets or sets the width in pixels of the input image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Width { get { return width; } set { width = value; } }
        /// <summary>
        /// Gets or sets the height in pixels of the input image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Height { get { return height; } set { height = value; } }

        /// <summary>
        /// Gets or sets bits per component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int BitsPerComponent { get { return bitsPerComponent; } set { bitsPerComponent = value; } }

        /// <summary>
        /// Gets or sets the input stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream Input { get { return input; } set { input = value; } }

        /// <summary>
        /// Encodes the stream and writes the output to the specified output stream.
        /// </summary>
        /// <param name="outputStream">Output stream.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Encode(Stream outputStream)
        {

        }
    }
}
