using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the version of a PdfDocument.
	/// </summary>
	public enum PdfVersion
	{
        /// <summary>
        /// Represents the unknown version.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Represents PDF version 1.0.
        /// </summary>
        Version10 = 10,
        /// <summary>
        /// Represents PDF version 1.1.
        /// </summary>
        Version11 = 11,
        /// <summary>
        /// Represents PDF version 1.2.
        /// </summary>
        Version12 = 12,
        /// <summary>
        /// Represents PDF version 1.3.
        /// </summary>
        Version13 = 13,
        /// <summary>
        /// Represents PDF version 1.4.
        /// </summary>
        Version14 = 14,
        /// <summary>
        /// Represents PDF version 1.5.
        /// </summary>
        Version15 = 15,
        /// <summary>
        /// Represents PDF version 1.6.
        /// </summary>
        Version16 = 16,
        /// <summary>
        /// Represents PDF version 1.7.
        /// </summary>
        Version17 = 17,
        PDF15 = Version15,
        PDF17 = Version17,
        V1_7 = Version17
    }
}
