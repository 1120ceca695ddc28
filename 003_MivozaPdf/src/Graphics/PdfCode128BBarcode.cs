/*
 * Configures a Code 128 barcode that encodes text with character set B. Both constructors clear
 * the inherited isMixedBarcode flag, and Initialize first runs the base setup and then fills in
 * three things: the start symbol, the string of characters that input text may contain, and
 * symbolTable. symbolTable maps each character to its code value and its bar and space widths.
 * GetDataToEncode passes the text through untouched, so every character must already be a key in
 * symbolTable. The constants below are keys in that same table, so any change to them has to stay
 * in step with Initialize.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a Pdf Code128 Barcode.
	/// </summary>
	public class PdfCode128BBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// These three characters are keys into symbolTable. Changing a character here
		/// changes which input character, if any, selects the matching code value.
		/// </summary>
		internal const char shiftSymbol = 'ô';
		/// <summary>
		/// Used below as the key for code value 99.
		/// </summary>
		internal const char codeCSymbol = 'ü';
		/// <summary>
		/// Used below as the key for code value 101.
		/// </summary>
		internal const char codeASymbol = 'ú';
		/// <summary>
		/// Primary constructor inheriting the base.
		/// </summary>
		public PdfCode128BBarcode() {
			// Cleared in the constructor body, after the base constructor has run, so the value
			// the base gives this flag does not carry over to this set B barcode.
			isMixedBarcode = false;
		}
		/// <summary>
		/// Primary constructor inheriting the base.
		/// </summary>
		/// <param name="data">The data to encode.</param>
		public PdfCode128BBarcode(string data) : base(data) {
			// The base constructor receives the data first, and only then is the flag set, as in
			// the parameterless constructor.
			isMixedBarcode = false;
		}
		/// <summary>
		/// Initializes the start symbol, the allowed symbols and their bar patterns.
		/// </summary>
		protected override void Initialize() {
			// Base setup runs before this class assigns its own start symbol, allowed symbols and
			// table entries, so these assignments come after whatever the base sets.
			base.Initialize();
			// Character 253 is a key into symbolTable. Its entry below carries code value 104,
			// which Code 128 uses as the start for set B. It is absent from allowedSymbols, so
			// input text cannot contain it.
			startSymbol = (char)253;
			// This string is the whitelist of characters accepted in input text. Every character
			// in it needs an entry in symbolTable below, or encoding that character finds no
			// mapping. The five trailing non-printable characters (240 to 243 and shiftSymbol)
			// are allowed, but 253, 255, codeCSymbol and codeASymbol are not.
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + (char)127 + (char)240 + (char)241 + (char)242 + (char)243 + shiftSymbol;
			// Each pattern lists six element widths in modules, which in Code 128 alternate bar
			// and space. Every six-width pattern in this table sums to 11; for space, 2+1+2+2+2+2
			// = 11. From space through character 127, the code value is the character code minus
			// 32, so space, code 32, gets value 0.
			symbolTable[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbolTable['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbolTable['"'] = new BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbolTable['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbolTable['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbolTable['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbolTable['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			symbolTable['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			symbolTable['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			symbolTable[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			symbolTable['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			symbolTable['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			symbolTable[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			symbolTable['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			symbolTable['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			// The digits follow the same rule. '0' is code 48, so its value is 48 - 32 = 16, and
			// '9' gets 25.
			symbolTable['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			symbolTable['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			symbolTable['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			symbolTable['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			symbolTable['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			symbolTable['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			symbolTable['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			symbolTable['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			symbolTable['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			symbolTable['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			symbolTable[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			symbolTable[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			symbolTable['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			symbolTable['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			symbolTable['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			symbolTable['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			symbolTable['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			// Worked case: 'A' is code 65, so 65 - 32 = 33. Its widths 1+1+1+3+2+3 also sum to 11.
			symbolTable['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			symbolTable['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			symbolTable['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			symbolTable['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			symbolTable['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			symbolTable['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			symbolTable['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			symbolTable['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			symbolTable['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			symbolTable['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			symbolTable['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			symbolTable['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			symbolTable['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			symbolTable['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			symbolTable['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			symbolTable['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			symbolTable['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			symbolTable['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			symbolTable['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			symbolTable['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			symbolTable['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			// First pattern in the table with a width of 4. It still totals 11 modules
			// (3+1+4+1+1+1).
			symbolTable['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbolTable[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbolTable['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbolTable['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbolTable['`'] = new BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			// Lowercase letters stay in sequence: 'a' is code 97, giving value 65, up to 'z', code
			// 122, giving value 90.
			symbolTable['a'] = new BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbolTable['b'] = new BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbolTable['c'] = new BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbolTable['d'] = new BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbolTable['e'] = new BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbolTable['f'] = new BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbolTable['g'] = new BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbolTable['h'] = new BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbolTable['i'] = new BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbolTable['j'] = new BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbolTable['k'] = new BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbolTable['l'] = new BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbolTable['m'] = new BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbolTable['n'] = new BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbolTable['o'] = new BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbolTable['p'] = new BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbolTable['q'] = new BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbolTable['r'] = new BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbolTable['s'] = new BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbolTable['t'] = new BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbolTable['u'] = new BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbolTable['v'] = new BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbolTable['w'] = new BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbolTable['x'] = new BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbolTable['y'] = new BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbolTable['z'] = new BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbolTable['{'] = new BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbolTable['|'] = new BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbolTable['}'] = new BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbolTable['~'] = new BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			// Character 127 is the last entry that follows the minus-32 rule, giving value 95.
			// Below this point, values no longer follow the character code.
			symbolTable[(char)127] = new BarcodeSymbol((char)127, 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// Characters 240 to 243 map to values 102, 97, 96 and 100, which are neither in
			// character order nor contiguous. Code that turns a character back into its value must
			// read it from the entry, not compute it from the character.
			symbolTable[(char)240] = new BarcodeSymbol((char)240, 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable[(char)241] = new BarcodeSymbol((char)241, 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable[(char)242] = new BarcodeSymbol((char)242, 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			// With this entry, all four of the characters 240 to 243 listed in allowedSymbols have
			// a table entry.
			symbolTable[(char)243] = new BarcodeSymbol((char)243, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			// shiftSymbol is allowed in input text and encodes as value 98.
			symbolTable[shiftSymbol] = new BarcodeSymbol(shiftSymbol, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			// codeCSymbol and codeASymbol get patterns but are left out of allowedSymbols.
			// Input text can therefore never contain them; only code that adds them itself can.
			symbolTable[codeCSymbol] = new BarcodeSymbol(codeCSymbol, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			// After this line, values 96 to 102 are each taken by exactly one key: 240, 241, 242,
			// 243 and the three constants.
			symbolTable[codeASymbol] = new BarcodeSymbol(codeASymbol, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			// The start entry, reached through startSymbol, has value 104. Together with the
			// entries above, the table uses values 0 to 102 and 104, and never 103.
			symbolTable[(char)253] = new BarcodeSymbol((char)253, 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// Stop entry with seven widths summing to 13 modules (2+3+3+1+1+1+2), two more than
			// every other entry. Its value of -1 lies outside the 0 to 104 range the other entries
			// use. It is absent from allowedSymbols.
			symbolTable[(char)255] = new BarcodeSymbol((char)255, -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}
		/// <summary>
		/// Returns the data to encode unchanged.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		/// <returns>The data to encode.</returns>
		protected override string GetDataToEncode(string originalData) {
			// No start, shift or code-set characters are added, and no characters are removed or
			// remapped. For example, "Ab1" stays the three characters 'A', 'b' and '1', whose
			// entries carry values 33, 66 and 17.
			return originalData;
		}
	}
}
