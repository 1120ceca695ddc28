namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents names of SoundAnnotation icons.
	/// </summary>
	public class PdfSoundAnnotationName
	{
		/// <summary>
		/// Represents icon name: Speaker.
		/// </summary>
		public const string Speaker = "Speaker";

		/// <summary>
		/// Represents icon name: Microphone.
		/// </summary>
		public const string Microphone = "Microphone";

		/// <summary>
		/// Initializes a new instance of <see cref="PdfSoundAnnotationName"/> class.
		/// </summary>
		public PdfSoundAnnotationName()
		{
		}

		/// <summary>
		/// Only the exact, case-sensitive names Speaker and Microphone pass.
		/// </summary>
		internal static bool IsValidIcon(string name)
		{
			return (name == Speaker || name == Microphone);
		}
	}
}
