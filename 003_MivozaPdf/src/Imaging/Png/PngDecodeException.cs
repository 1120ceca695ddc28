using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Png
{
    /// <summary>
    /// Represents an exception thrown during PNG decoding.
    /// </summary>
    public class PngDecodeException : PdfException
    {
        public PngDecodeException(string message) : base(message) { }
    } 
}
