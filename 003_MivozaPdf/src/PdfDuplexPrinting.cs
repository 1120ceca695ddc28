using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the duplex paper-handling option that should be used when printing a file.
	/// </summary>
	public enum PdfDuplexPrinting
	{
		/// <summary>
		/// Printer.Default Simplex Printing; flip sides option off
		/// </summary>
		None = 0,
		/// <summary>
		/// Printer Simplex Printing
		/// </summary>
		Simplex,
		/// <summary>
		/// Printer Duplex Printing; Flip short side selected
		/// </summary>
		DuplexFlipShortEdge,
		/// <summary>
		/// Printer Duplex Printing; Flip long side selected
		/// </summary>
		DuplexFlipLongEdge
	}
}
