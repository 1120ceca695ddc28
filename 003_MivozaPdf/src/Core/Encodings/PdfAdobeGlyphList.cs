/*
 * Declares one part of a partial class holding a static string-to-character map, hidden from
 * editor completion lists.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Core.Encodings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class PdfAdobeGlyphList
	{
		/// <summary>
		/// Static, so a single map is shared by all instances.
		/// </summary>
		private static Dictionary<string, char> activeContainer;
	}
}
