/*
 * A PdfException subtype whose only constructor passes its message to the base.
 */
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Tiff
{
	public class TiffDecodeException : PdfException
	{
		public TiffDecodeException(string message)
			: base(message)
		{
		}
	}
}
