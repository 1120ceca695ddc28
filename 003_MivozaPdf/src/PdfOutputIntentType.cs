namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the Pdf OutputIntent S values.
	/// </summary>
	public enum PdfOutputIntentType
	{
	  /// <summary>
	  /// GTS_PDFX
	  /// </summary>
	  PdfX,
	  /// <summary>
	  /// GTS_PDFA1
	  /// </summary>
	  PdfA1,
	  /// <summary>
	  /// Unknown value.
	  /// </summary>
	  Unknown
	}
}
