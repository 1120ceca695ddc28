namespace Mivoza.Pdf.Annotations;

/// <summary>
/// PDF text annotation icon names.
/// </summary>
public class PdfTextAnnotationName
{
	/// <summary>
	/// Comment icon text annotation name.
	/// </summary>
	public const string Comment = "Comment";
	/// <summary>
	/// Check icon text annotation name.
	/// </summary>
	public const string Check = "Check";
	/// <summary>
	/// Circle icon text annotation name.
	/// </summary>
	public const string Circle = "Circle";
	/// <summary>
	/// Cross icon text annotation name.
	/// </summary>
	public const string Cross = "Cross";
	/// <summary>
	/// Help icon text annotation name.
	/// </summary>
	public const string Help = "Help";
	/// <summary>
	/// Insert icon text annotation name.
	/// </summary>
	public const string Insert = "Insert";
	/// <summary>
	/// Key icon text annotation name.
	/// </summary>
	public const string Key = "Key";
	/// <summary>
	/// NewParagraph icon text annotation name.
	/// </summary>
	public const string NewParagraph = "NewParagraph";
	/// <summary>
	/// Note icon text annotation name.
	/// </summary>
	public const string Note = "Note";
	/// <summary>
	/// Paragraph icon text annotation name.
	/// </summary>
	public const string Paragraph = "Paragraph";
	/// <summary>
	/// RightArrow icon text annotation name.
	/// </summary>
	public const string RightArrow = "RightArrow";
	/// <summary>
	/// RightPointer icon text annotation name.
	/// </summary>
	public const string RightPointer = "RightPointer";
	/// <summary>
	/// Star icon text annotation name.
	/// </summary>
	public const string Star = "Star";
	/// <summary>
	/// UpArrow icon text annotation name.
	/// </summary>
	public const string UpArrow = "UpArrow";
	/// <summary>
	/// UpLeftArrow icon text annotation name.
	/// </summary>
	public const string UpLeftArrow = "UpLeftArrow";
	/// <summary>
	/// Create new instance of PdfTextAnnotationName class.
	/// </summary>
	public PdfTextAnnotationName()
	{
	}



	/// <summary>
	/// Returns true only for one of the fifteen icon names above. The comparison is ordinal and
	/// case-sensitive, so "note" or "/Note" is rejected. A null or empty name also returns false.
	/// </summary>
	internal static bool IsStandardName(string name)
	{
		// A leading slash is not expected here. The names are compared bare, unlike the "/Subtype"
		// values read elsewhere, which carry the slash.
		return name == Comment ||
				name == Check ||
				name == Circle ||
				name == Cross ||
				name == Help ||
				name == Insert ||
				name == Key ||
				name == NewParagraph ||
				name == Note ||
				name == Paragraph ||
				name == RightArrow ||
				name == RightPointer ||
				name == Star ||
				name == UpArrow ||
				name == UpLeftArrow;
	}
}
