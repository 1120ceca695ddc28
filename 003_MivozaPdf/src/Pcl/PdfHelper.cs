using System;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfHelper
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		private PdfHelper()
		{
		}

		/// <summary>
		/// Finds the first position of the pattern in the buffer, starting at the given position.
		/// </summary>
		/// <param name="buffer">Buffer to search.</param>
		/// <param name="start">Start position.</param>
		/// <param name="pattern">Pattern to find.</param>
		/// <returns>Position of the pattern, or -1 if it is not found.</returns>
		internal static int FindPattern(byte[] buffer, int start, byte[] pattern)
		{
			int i = 0;
			//initial values of jump for each element 0-255
			byte[] jump = new byte[256];

			for (i = 0; i < pattern.Length; i++)
			{
				jump[pattern[i]] = (byte)(pattern.Length - i - 1);
			}

			//start find
			i = start;
			while (i <= buffer.Length - pattern.Length)
			{
				int j = pattern.Length - 1;
				while (j >= 0 && pattern[j] == buffer[i + j])
				{
					j--;
				}

				if (j < 0)
				{
					return i;
				}

				i += Math.Max(jump[buffer[i + j]] - pattern.Length + 1 + j, 1);
			}

			return -1;
		}

		/// <summary>
		/// Compares a range of the buffer with a range of the pattern.
		/// </summary>
		/// <returns><c>true</c>, if both ranges are equal, <c>false</c> otherwise.</returns>
		/// <param name="buffer">Buffer.</param>
		/// <param name="start">Start position in the buffer.</param>
		/// <param name="pattern">Pattern.</param>
		/// <param name="patternOffset">Start position in the pattern.</param>
		/// <param name="length">Number of bytes to compare.</param>
		internal static bool RangeEquals(byte[] buffer, int start, byte[] pattern, int patternOffset, int length)
		{
			bool result = true;

			for (int i = 0; i < length; i++)
			{
				if (buffer[start + i] != pattern[patternOffset + i])
				{
					result = false;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Checks whether the character is a white space character.
		/// </summary>
		/// <returns><c>true</c>, if the character is a white space, <c>false</c> otherwise.</returns>
		/// <param name="value">Character code.</param>
		internal static bool IsWhiteSpace(int value)
		{
			switch (value)
			{
				case 0:
				case 9:
				case 10:
				case 12:
				case 13:
				case 32:
				return true;

				default:
				return false;
			}
		}

		/// <summary>
		/// Checks whether the character is a delimiter character.
		/// </summary>
		/// <returns><c>true</c>, if the character is a delimiter, <c>false</c> otherwise.</returns>
		/// <param name="value">Character code.</param>
		internal static bool IsDelimiter(int value)
		{
			return (value == 40 || value == 41 || value == 60 || value == 62 ||
				   value == 91 || value == 93 || value == 123 || value == 125 || value == 47);
		}

		/// <summary>
		/// Escapes the name.
		/// </summary>
		/// <returns>The escaped name.</returns>
		/// <param name="name">Name.</param>
		internal static string EscapeName(string name)
		{
			return EscapeName(name, false);
		}

		/// <summary>
		/// Escapes the name.
		/// </summary>
		/// <returns>The escaped name.</returns>
		/// <param name="name">Name.</param>
		/// <param name="hasSlash">If set to <c>true</c> the name starts with a slash.</param>
		internal static string EscapeName(string name, bool hasSlash)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder(hasSlash ? "/" : "");

			for (int i = hasSlash ? 1 : 0; i < name.Length; i++)
			{
				if (IsDelimiter(name[i]) || IsWhiteSpace(name[i]) || name[i] > 127 || name[i] == '#' || name[i] == '%')
				{
					result.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "#{0:X2}", (byte)name[i]);
				}
				else
				{
					result.Append(name[i]);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Writes each slash in a name body as #2F, so the body can follow a leading slash.
		/// </summary>
		internal static string ReplaceAllSlashes(string name)
		{
			return name.Replace("/", "#2F");
		}

		/// <summary>
		/// Turns the #2F written by ReplaceAllSlashes back into slashes.
		/// </summary>
		internal static string CutOff(string name)
		{
			return name.Replace("#2F", "/");
		}

		/// <summary>
		/// Unescapes the name.
		/// </summary>
		/// <returns>The unescaped name.</returns>
		/// <param name="name">Name.</param>
		internal static string UnescapeName(string name)
		{
			if (name == null)
			{
				return "";
			}

			System.Text.StringBuilder result = new System.Text.StringBuilder();

			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] == '#')
				{
					string hex = name.Substring(i + 1, 2);
					int code = int.Parse(hex, System.Globalization.NumberStyles.HexNumber | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite);
					result.Append((char)code);
					i += 2;
				}
				else
				{
					result.Append(name[i]);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Fills the buffer with the value.
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		/// <param name="value">Value.</param>
		internal static void Fill(byte[] buffer, byte value)
		{
			int blockSize = 32;
			int i = 0;
			int length = Math.Min(blockSize, buffer.Length);

			while (i < length)
			{
				buffer[i++] = value;
			}

			length = buffer.Length;

			while (i < length)
			{
				Buffer.BlockCopy(buffer, 0, buffer, i, Math.Min(blockSize, length - i));
				i += blockSize;
				blockSize *= 2;
			}
		}

		/// <summary>
		/// Creates an array of random bytes.
		/// </summary>
		/// <returns>The random bytes.</returns>
		/// <param name="length">Number of bytes.</param>
		internal static byte[] GetRandomBytes(int length)
		{
			byte[] result = new byte[length];
			var random = new Random((int)(GC.GetTotalMemory(false) + DateTime.Now.Ticks + Environment.TickCount));
			random.NextBytes(result);
			return result;
		}
	}
}
