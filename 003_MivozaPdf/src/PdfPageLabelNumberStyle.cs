using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents a page label number style.
	/// </summary>
	public enum PdfPageLabelNumberStyle
	{
		/// <summary>
		/// Uppercase roman numerals.
		/// </summary>
		UppercaseRoman = 0,
		/// <summary>
		/// Lowercase roman numerals.
		/// </summary>
		LowercaseRoman = 1,
		/// <summary>
		/// Uppercase letters ("A" to "Z" for the first 26 pages, "AA" to "ZZ" for the next 26, and so on).
		/// </summary>
		UppercaseLetter = 2,
		/// <summary>
		/// Lowercase letters ("a" to "z" for the first 26 pages, "aa" to "zz" for the next 26, and so on).
		/// </summary>
		LowercaseLetter = 3,
		/// <summary>
		/// Decimal arabic numerals.
		/// </summary>
		Arabic = 4,
		/// <summary>
		/// No number.
		/// </summary>
		None = 5
	}
}
