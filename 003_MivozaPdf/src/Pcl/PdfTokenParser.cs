namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Converts token bytes read by the lexer into numbers and strings.
	/// </summary>
	internal static class PdfTokenParser
	{
		internal static double ParseNumber(byte[] buffer, int offset, int count)
		{
			return NumberParser.Parse(buffer, offset, count);
		}

		/// <summary>
		/// Maps each byte to the character with the same code (0 to 255).
		/// </summary>
		internal static string BytesToString(byte[] buffer, int offset, int count)
		{
			char[] chars = new char[count];

			for (int i = 0; i < count; i++)
			{
				chars[i] = (char)buffer[offset + i];
			}

			return new string(chars);
		}
	}
}
