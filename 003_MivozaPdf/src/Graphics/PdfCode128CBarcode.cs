/*
 * Encodes digit strings in the Code 128 set C manner: each pair of digits becomes one table
 * character whose code equals the pair's value, and 'ð' passes through as a symbol of its own.
 * Initialize fills symbolTable after the base setup. GetDataToEncode builds the symbol string.
 * GetCheckSumSymbols repeats the same pairing on the text from GetDataForChecksum and reduces a
 * position-weighted sum modulo 103 to one check character. Both pairings share the same padding
 * rules, so the two loops must stay in step or the check character will not match the drawn
 * symbols.
 */
using System;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Code 128C barcode.
	/// </summary>
	public class PdfCode128CBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// Key under which Initialize stores the symbol with value 101.
		/// </summary>
		internal const char codeASymbol = 'ú';
		/// <summary>
		/// Key under which Initialize stores the symbol with value 100.
		/// </summary>
		internal const char codeBSymbol = 'û';

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode128CBarcode"/> class.
		/// </summary>
		public PdfCode128CBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode128CBarcode"/> class.
		/// </summary>
		/// <param name="data">The data to display as barcode.</param>
		public PdfCode128CBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes the barcode symbol.
		/// </summary>
		protected override void Initialize()
		{
			// The base setup runs first, so the start symbol, allowed symbols and table entries
			// assigned below replace any the base set for the same keys.
			base.Initialize();

			startSymbol = 'þ';
			// Only digits and 'ð' are allowed, because every other character would reach
			// Int32.Parse in the pairing loops below.
			allowedSymbols = "0123456789ð";

			symbolTable['\0'] = new BarcodeSymbol('\0', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbolTable['\u0001'] = new BarcodeSymbol('\u0001', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbolTable['\u0002'] = new BarcodeSymbol('\u0002', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbolTable['\u0003'] = new BarcodeSymbol('\u0003', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbolTable['\u0004'] = new BarcodeSymbol('\u0004', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbolTable['\u0005'] = new BarcodeSymbol('\u0005', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbolTable['\u0006'] = new BarcodeSymbol('\u0006', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			symbolTable['\u0007'] = new BarcodeSymbol('\u0007', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			symbolTable['\u0008'] = new BarcodeSymbol('\u0008', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			symbolTable['\t'] = new BarcodeSymbol('\t', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			symbolTable['\n'] = new BarcodeSymbol('\n', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			symbolTable['\u000B'] = new BarcodeSymbol('\u000B', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			symbolTable['\u000C'] = new BarcodeSymbol('\u000C', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			symbolTable['\r'] = new BarcodeSymbol('\r', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			symbolTable['\u000E'] = new BarcodeSymbol('\u000E', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			symbolTable['\u000F'] = new BarcodeSymbol('\u000F', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			symbolTable['\u0010'] = new BarcodeSymbol('\u0010', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			symbolTable['\u0011'] = new BarcodeSymbol('\u0011', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			symbolTable['\u0012'] = new BarcodeSymbol('\u0012', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			symbolTable['\u0013'] = new BarcodeSymbol('\u0013', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			symbolTable['\u0014'] = new BarcodeSymbol('\u0014', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			symbolTable['\u0015'] = new BarcodeSymbol('\u0015', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			symbolTable['\u0016'] = new BarcodeSymbol('\u0016', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			symbolTable['\u0017'] = new BarcodeSymbol('\u0017', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			symbolTable['\u0018'] = new BarcodeSymbol('\u0018', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			symbolTable['\u0019'] = new BarcodeSymbol('\u0019', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			symbolTable['\u001A'] = new BarcodeSymbol('\u001A', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			symbolTable['\u001B'] = new BarcodeSymbol('\u001B', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			symbolTable['\u001C'] = new BarcodeSymbol('\u001C', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			symbolTable['\u001D'] = new BarcodeSymbol('\u001D', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			symbolTable['\u001E'] = new BarcodeSymbol('\u001E', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			symbolTable['\u001F'] = new BarcodeSymbol('\u001F', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			symbolTable[' '] = new BarcodeSymbol(' ', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			symbolTable['!'] = new BarcodeSymbol('!', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			symbolTable['"'] = new BarcodeSymbol('"', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			symbolTable['#'] = new BarcodeSymbol('#', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			symbolTable['$'] = new BarcodeSymbol('$', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			symbolTable['%'] = new BarcodeSymbol('%', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			symbolTable['&'] = new BarcodeSymbol('&', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			symbolTable['\''] = new BarcodeSymbol('\'', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			symbolTable['('] = new BarcodeSymbol('(', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			symbolTable[')'] = new BarcodeSymbol(')', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			symbolTable['*'] = new BarcodeSymbol('*', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			symbolTable['+'] = new BarcodeSymbol('+', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			symbolTable[','] = new BarcodeSymbol(',', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			symbolTable['-'] = new BarcodeSymbol('-', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			symbolTable['.'] = new BarcodeSymbol('.', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			symbolTable['0'] = new BarcodeSymbol('0', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			symbolTable['2'] = new BarcodeSymbol('2', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			symbolTable['3'] = new BarcodeSymbol('3', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			symbolTable['4'] = new BarcodeSymbol('4', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			symbolTable['5'] = new BarcodeSymbol('5', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			symbolTable['7'] = new BarcodeSymbol('7', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			symbolTable['8'] = new BarcodeSymbol('8', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			symbolTable[':'] = new BarcodeSymbol(':', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			symbolTable[';'] = new BarcodeSymbol(';', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			symbolTable['<'] = new BarcodeSymbol('<', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbolTable['='] = new BarcodeSymbol('=', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbolTable['>'] = new BarcodeSymbol('>', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbolTable['?'] = new BarcodeSymbol('?', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbolTable['@'] = new BarcodeSymbol('@', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			symbolTable['A'] = new BarcodeSymbol('A', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbolTable['B'] = new BarcodeSymbol('B', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbolTable['C'] = new BarcodeSymbol('C', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbolTable['D'] = new BarcodeSymbol('D', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbolTable['E'] = new BarcodeSymbol('E', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbolTable['F'] = new BarcodeSymbol('F', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbolTable['G'] = new BarcodeSymbol('G', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbolTable['H'] = new BarcodeSymbol('H', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbolTable['I'] = new BarcodeSymbol('I', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbolTable['J'] = new BarcodeSymbol('J', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbolTable['K'] = new BarcodeSymbol('K', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbolTable['L'] = new BarcodeSymbol('L', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbolTable['M'] = new BarcodeSymbol('M', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbolTable['N'] = new BarcodeSymbol('N', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbolTable['O'] = new BarcodeSymbol('O', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbolTable['P'] = new BarcodeSymbol('P', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbolTable['R'] = new BarcodeSymbol('R', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbolTable['T'] = new BarcodeSymbol('T', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbolTable['U'] = new BarcodeSymbol('U', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbolTable['V'] = new BarcodeSymbol('V', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbolTable['W'] = new BarcodeSymbol('W', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbolTable['X'] = new BarcodeSymbol('X', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbolTable['['] = new BarcodeSymbol('[', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbolTable['\\'] = new BarcodeSymbol('\\', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbolTable[']'] = new BarcodeSymbol(']', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbolTable['^'] = new BarcodeSymbol('^', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			symbolTable['_'] = new BarcodeSymbol('_', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			symbolTable['`'] = new BarcodeSymbol('`', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbolTable['a'] = new BarcodeSymbol('a', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable['b'] = new BarcodeSymbol('b', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			symbolTable['c'] = new BarcodeSymbol('c', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			// 'ð' is stored with value 102 and is the one non-digit the pairing loops emit
			// unchanged.
			symbolTable['ð'] = new BarcodeSymbol('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable[codeASymbol] = new BarcodeSymbol(codeASymbol, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			symbolTable[codeBSymbol] = new BarcodeSymbol(codeBSymbol, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			// The start character, which the checksum reads as the first, unweighted term of its
			// sum.
			symbolTable['þ'] = new BarcodeSymbol('þ', 105, new byte[] { 2, 1, 1, 2, 3, 2 });
			// Unlike the six-element patterns above, this entry has value -1 and a seven-element
			// pattern.
			symbolTable['ÿ'] = new BarcodeSymbol('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

		/// <summary>
		/// Gets the checksum symbols.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			// When checksums are disabled, the method returns null rather than an empty array.
			if (this.enableCheckSum)
			{
				// The start symbol's ReplaceEditor seeds the sum and carries no position weight.
				BarcodeSymbol symbol = this.symbolTable[startSymbol];
				int currVal = symbol.ReplaceEditor;
				string data = this.GetDataForChecksum();
				// This uses the same padding rule as GetDataToEncode, so "123" is summed as the
				// pairs 01 and 23, which are exactly the symbols that get drawn.
				if (data.Length % 2 == 1 && data.IndexOf('ð') < 0)
				{
					data = '0' + data;
				}

				// The weight starts at 1 and rises by one for every emitted symbol, including each
				// 'ð'.
				int pos = 1;
				for (int i = 0; i < data.Length; i += 2)
				{
					// A 'ð' takes up one input character, and the i-- cancels half of the loop's i
					// += 2 so the next pass starts on the following character.
					if (data[i] == 'ð')
					{
						currVal += this.symbolTable['ð'].ReplaceEditor * pos++;
						i--;
						continue;
					}
					// The digit run reaches up to the next 'ð' or to the end of the string. When
					// the run from i has odd length, the current digit is summed alone as "0d" and
					// consumes one character. For example, in "12ð345" the pairs are 12, then ð,
					// then 03, then 45.
					int end = data.IndexOf('ð', i);
					bool single = ((end < 0 ? data.Length : end) - i) % 2 == 1;
					string digits = single ? "0" + data[i] : data.Substring(i, 2);
					if (single) i--;
					// Int32.Parse throws if a pair holds a non-digit; the 'ð' accepted in the
					// allowed symbols is handled above and never reaches it.
					int val = Int32.Parse(digits);
					// The pair value 0–99 is cast to a char to find its table entry. A missing
					// entry adds nothing, but its position is still counted.
					symbol = this.symbolTable[(char)val];
					if (symbol != null)
					{
						currVal += (symbol.ReplaceEditor * pos);
					}

					pos++;
				}

				// For "1234", the sum is start + v(12)·1 + v(34)·2, where v is each symbol's
				// ReplaceEditor. Reducing it modulo 103 gives a value that GetSymbolByValue maps
				// back to a table character.
				currVal %= 103;
				char checkSymbol = GetSymbolByValue(currVal);

				// Exactly one check character is produced.
				char[] result = new char[1];
				result[0] = checkSymbol;
				return result;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the data for checksum.
		/// </summary>
		protected internal virtual string GetDataForChecksum()
		{
			// Returns the stored data unchanged. An override changes what the checksum sums, so it
			// should yield the same text that GetDataToEncode pairs, or the check character will
			// not match.
			return this.data;
		}

		/// <summary>
		/// Gets the data to encode.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		protected override string GetDataToEncode(string originalData)
		{
			// Emits one character per digit pair or 'ð', so the output is roughly half the length
			// of the input.
			StringBuilder sb = new StringBuilder();
			string data = originalData;
			// An odd-length string with no 'ð' gets a leading '0' so every digit pairs up; for
			// example, "12345" becomes "012345", which gives 01, 23, 45.
			if (originalData.Length % 2 == 1 && originalData.IndexOf('ð') < 0)
			{
				data = '0' + data;
			}

			for (int i = 0; i < data.Length; i += 2)
			{
				// A 'ð' is copied through as is, and the i-- offsets the loop step so that only
				// one character is consumed.
				if (data[i] == 'ð')
				{
					sb.Append('ð');
					i--;
					continue;
				}
				// If the run up to the next 'ð' (or to the end) has odd length, the current digit
				// is padded to "0d" and only it is consumed. This keeps the rest of the run in
				// pairs, because strings that contain 'ð' skip the leading pad above.
				int end = data.IndexOf('ð', i);
				bool single = ((end < 0 ? data.Length : end) - i) % 2 == 1;
				string digits = single ? "0" + data[i] : data.Substring(i, 2);
				if (single) i--;
				// The pair's numeric value becomes the character key, so "99" gives the character
				// with code 99, 'c', which Initialize maps to value 99.
				char symb = (char)Int32.Parse(digits);
				sb.Append(symb);
			}

			return sb.ToString();
		}
	}
}
