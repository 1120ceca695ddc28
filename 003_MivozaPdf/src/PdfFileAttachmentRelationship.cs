namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents how the embedded file is related to the PDF
	/// </summary>
	public enum PdfFileAttachmentRelationship
	{
		/// <summary>
		/// Represents a relationship where the embedded file was used to create
		/// part or all of the PDF.
		/// </summary>
		Source,
		/// <summary>
		/// Represents a relationship where the embedded file holds data that was
		/// fed into an algorithm that generated textual portions of the PDF, like
		/// a chart or graph.
		/// </summary>
		Data,
		/// <summary>
		/// Represents a relationship where the embedded file represents an alternate
		/// presentation of the PDF, like an HTML translation.
		/// </summary>
		Alternative,
		/// <summary>
		/// Represents a relationship where the embedded file does not represent
		/// the same content as the PDF, but represents a supplemental file upon
		/// which analysis can be performed to mean something.
		/// </summary>
		Supplement,
		/// <summary>
		/// Represents a relationship that is unspecified
		/// </summary>
		Unspecified
	}
}
