using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a Pdf Code128 Barcode.
	/// </summary>
	public class PdfCode128BBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// These three characters are keys into categoryAvailable. Changing a character here
		/// changes which input character, if any, selects the matching code value.
		/// </summary>
		internal const char logCollection = 'ô';
		internal const char currentVariable = 'ü';
		internal const char lineEnabled = 'ú';
		/// <summary>
		/// Primary constructor inheriting the base.
		/// </summary>
		public PdfCode128BBarcode() {
			// This class encodes character set B only, so mixed encoding stays off.
			isMixedBarcode = false;
		}
		/// <summary>
		/// Primary constructor inheriting the base.
		/// </summary>
		/// <param name="data">The data to encode.</param>
		public PdfCode128BBarcode(string data) : base(data) {
			// Set after the base constructor has run with the data, so the single-set mode is in
			// force for this instance.
			isMixedBarcode = false;
		}
		/// <summary>
		/// Initializes the start symbol, the allowed symbols and their bar patterns.
		/// </summary>
		protected override void Initialize() {
			// Runs first so the base class state is set up before this class fills in its own
			// start symbol, whitelist and table entries.
			base.Initialize();
			// The start symbol must match the key of the 253 entry below, whose code value is 104.
			// Change both together.
			startSymbol = (char)253;
			// This string is the whitelist of characters accepted in input text. Every character
			// in it needs an entry in categoryAvailable below, or encoding that character finds no
			// mapping. The five trailing non-printable characters (240 to 243 and logCollection)
			// are allowed, but 253, 255, currentVariable and lineEnabled are not.
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + (char)127 + (char)240 + (char)241 + (char)242 + (char)243 + logCollection;
			// For the printable range from space to 127, the code value is the character code
			// minus 32. For example ' ' (32) gives 0, 'A' (65) gives 33 and '~' (126) gives 94.
			// Keep this offset when editing entries.
			categoryAvailable[' '] = new QueueConverter(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			categoryAvailable['!'] = new QueueConverter('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			categoryAvailable['"'] = new QueueConverter('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			categoryAvailable['#'] = new QueueConverter('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			categoryAvailable['$'] = new QueueConverter('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			categoryAvailable['%'] = new QueueConverter('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			categoryAvailable['&'] = new QueueConverter('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			categoryAvailable['\''] = new QueueConverter('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			categoryAvailable['('] = new QueueConverter('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			categoryAvailable[')'] = new QueueConverter(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			categoryAvailable['*'] = new QueueConverter('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			categoryAvailable['+'] = new QueueConverter('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			categoryAvailable[','] = new QueueConverter(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			categoryAvailable['-'] = new QueueConverter('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			categoryAvailable['.'] = new QueueConverter('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			categoryAvailable['/'] = new QueueConverter('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			categoryAvailable['0'] = new QueueConverter('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			categoryAvailable['1'] = new QueueConverter('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			categoryAvailable['2'] = new QueueConverter('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			categoryAvailable['3'] = new QueueConverter('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			categoryAvailable['4'] = new QueueConverter('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			categoryAvailable['5'] = new QueueConverter('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			categoryAvailable['6'] = new QueueConverter('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			categoryAvailable['7'] = new QueueConverter('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			categoryAvailable['8'] = new QueueConverter('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			categoryAvailable['9'] = new QueueConverter('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			categoryAvailable[':'] = new QueueConverter(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			categoryAvailable[';'] = new QueueConverter(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			categoryAvailable['<'] = new QueueConverter('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			categoryAvailable['='] = new QueueConverter('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			categoryAvailable['>'] = new QueueConverter('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			categoryAvailable['?'] = new QueueConverter('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			categoryAvailable['@'] = new QueueConverter('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			categoryAvailable['A'] = new QueueConverter('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			categoryAvailable['B'] = new QueueConverter('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			categoryAvailable['C'] = new QueueConverter('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			categoryAvailable['D'] = new QueueConverter('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			categoryAvailable['E'] = new QueueConverter('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			categoryAvailable['F'] = new QueueConverter('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			categoryAvailable['G'] = new QueueConverter('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			categoryAvailable['H'] = new QueueConverter('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			categoryAvailable['I'] = new QueueConverter('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			categoryAvailable['J'] = new QueueConverter('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			categoryAvailable['K'] = new QueueConverter('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			categoryAvailable['L'] = new QueueConverter('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			categoryAvailable['M'] = new QueueConverter('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			categoryAvailable['N'] = new QueueConverter('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			categoryAvailable['O'] = new QueueConverter('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			categoryAvailable['P'] = new QueueConverter('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			categoryAvailable['Q'] = new QueueConverter('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			categoryAvailable['R'] = new QueueConverter('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			categoryAvailable['S'] = new QueueConverter('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			categoryAvailable['T'] = new QueueConverter('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			categoryAvailable['U'] = new QueueConverter('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			categoryAvailable['V'] = new QueueConverter('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			categoryAvailable['W'] = new QueueConverter('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			categoryAvailable['X'] = new QueueConverter('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			categoryAvailable['Y'] = new QueueConverter('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			categoryAvailable['Z'] = new QueueConverter('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			categoryAvailable['['] = new QueueConverter('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			categoryAvailable['\\'] = new QueueConverter('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			categoryAvailable[']'] = new QueueConverter(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			categoryAvailable['^'] = new QueueConverter('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			categoryAvailable['_'] = new QueueConverter('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			categoryAvailable['`'] = new QueueConverter('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			categoryAvailable['a'] = new QueueConverter('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			categoryAvailable['b'] = new QueueConverter('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			categoryAvailable['c'] = new QueueConverter('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			categoryAvailable['d'] = new QueueConverter('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			categoryAvailable['e'] = new QueueConverter('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			categoryAvailable['f'] = new QueueConverter('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			categoryAvailable['g'] = new QueueConverter('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			categoryAvailable['h'] = new QueueConverter('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			categoryAvailable['i'] = new QueueConverter('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			categoryAvailable['j'] = new QueueConverter('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			categoryAvailable['k'] = new QueueConverter('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			categoryAvailable['l'] = new QueueConverter('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			categoryAvailable['m'] = new QueueConverter('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			categoryAvailable['n'] = new QueueConverter('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			categoryAvailable['o'] = new QueueConverter('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			categoryAvailable['p'] = new QueueConverter('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			categoryAvailable['q'] = new QueueConverter('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			categoryAvailable['r'] = new QueueConverter('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			categoryAvailable['s'] = new QueueConverter('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			categoryAvailable['t'] = new QueueConverter('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			categoryAvailable['u'] = new QueueConverter('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			categoryAvailable['v'] = new QueueConverter('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			categoryAvailable['w'] = new QueueConverter('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			categoryAvailable['x'] = new QueueConverter('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			categoryAvailable['y'] = new QueueConverter('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			categoryAvailable['z'] = new QueueConverter('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			categoryAvailable['{'] = new QueueConverter('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			categoryAvailable['|'] = new QueueConverter('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			categoryAvailable['}'] = new QueueConverter('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			categoryAvailable['~'] = new QueueConverter('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			// Character 127 ends the offset run with value 95, the last value reached from 127
			// minus 32.
			categoryAvailable[(char)127] = new QueueConverter((char)127, 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// From here on the code values do not follow character order. 240 maps to 102, 241 to
			// 97, 242 to 96 and 243 to 100. Each value must stay paired with its own pattern, so
			// reorder whole lines, never single values.
			categoryAvailable[(char)240] = new QueueConverter((char)240, 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			categoryAvailable[(char)241] = new QueueConverter((char)241, 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			categoryAvailable[(char)242] = new QueueConverter((char)242, 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			categoryAvailable[(char)243] = new QueueConverter((char)243, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			// logCollection is allowed in input text and encodes as value 98.
			categoryAvailable[logCollection] = new QueueConverter(logCollection, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			// currentVariable and lineEnabled get patterns but are left out of allowedSymbols.
			// Input text can therefore never contain them; only code that adds them itself can.
			categoryAvailable[currentVariable] = new QueueConverter(currentVariable, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			categoryAvailable[lineEnabled] = new QueueConverter(lineEnabled, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			// Entry for the start symbol set above. It is not in allowedSymbols, so it cannot
			// appear in input text.
			categoryAvailable[(char)253] = new QueueConverter((char)253, 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// The 255 entry has a code value of -1 and is the only pattern with seven widths
			// instead of six. It is not in allowedSymbols, so input text cannot produce it; any
			// code that walks patterns must not assume six widths or a valid code value for every
			// entry.
			categoryAvailable[(char)255] = new QueueConverter((char)255, -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}
		/// <summary>
		/// Returns the data to encode unchanged.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		/// <returns>The data to encode.</returns>
		protected override string GetDataToEncode(string originalData) {
			// No escaping or filtering happens here. Any character outside allowedSymbols reaches
			// the base class as is.
			return originalData;
		}
	}
}
