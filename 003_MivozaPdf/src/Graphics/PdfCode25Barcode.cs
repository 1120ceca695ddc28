using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Code 25 barcode.
	/// </summary>
	public class PdfCode25Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// The wide to narrow bar ratio.
		/// </summary>
		protected double wideToNarrowRatio;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25Barcode"/> class.
		/// </summary>
		public PdfCode25Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25Barcode"/> class.
		/// </summary>
		/// <param name="data">The data to display as barcode.</param>
		public PdfCode25Barcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Gets or sets the wide to narrow bar ratio.
		/// </summary>
		public double WideToNarrowRatio
		{
			get
			{
				return this.wideToNarrowRatio;
			}

			set
			{
				this.wideToNarrowRatio = value;
			}
		}

		/// <summary>
		/// Initializes the barcode symbol.
		/// </summary>
		protected override void Initialize()
		{
			startSymbol = 'þ';
			stopSymbol = 'ÿ';
			allowedSymbols = "0123456789";
			// The default ratio is 3, which matches the 3s in the patterns below; the patterns are
			// drawn with the configured ratio rather than these widths.
			wideToNarrowRatio = 3.0;

			// Each digit has nine elements, alternating bar and space with the first one a bar; an
			// entry greater than 1 is drawn wide.
			symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 3, 1, 3, 1, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 3, 1, 1, 1, 1, 1, 1, 1, 3 });
			symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 3, 1, 1, 1, 1, 1, 3 });
			symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 3, 1, 3, 1, 1, 1, 1, 1, 1 });
			symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 1, 3, 1, 1, 1, 3 });
			symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 3, 1, 1, 1, 3, 1, 1, 1, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 3, 1, 3, 1, 1, 1, 1 });
			symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 3, 1, 3 });
			symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 3, 1, 1, 1, 1, 1, 3, 1, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 3, 1, 1, 1, 3, 1, 1 });

			// The start and stop symbols have value 0, and their five-element patterns also begin
			// with a bar.
			symbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 3, 1, 3, 1, 1 });
			symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 3, 1, 1, 1, 3 });
		}

		/// <summary>
		/// Gets the checksum symbols.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			// When checksums are disabled this returns null, not an empty array.
			if (this.enableCheckSum)
			{
				char[] result = new char[1];
				int chksum = 0;
				bool weight3 = true;

				// Weights alternate 3, 1, 3, and so on, starting from the rightmost digit. For
				// "123": 3*3 + 2*1 + 1*3 = 14, giving a check digit of 10 - 4 = 6.
				for (int i = this.data.Length - 1; i >= 0; i--)
				{
					int weight = weight3 ? 3 : 1;
					// The digit value is the character minus the code of '0', so the data is
					// assumed to hold only digits.
					int digit = (int)this.data[i] - 48;

					chksum += digit * weight;
					weight3 = !weight3;
				}

				// Without this branch a sum that is a multiple of 10 would give 10 - 0 = 10, which
				// is not a single digit.
				if (chksum % 10 == 0)
				{
					result[0] = '0';
				}
				else
				{
					result[0] = (char)(48 + (10 - (chksum % 10)));
				}

				return result;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the length of specified encoded barcode symbol.
		/// </summary>
		/// <param name="symbol">Barcode encoded symbol.</param>
		/// <returns>Barcode symbol length.</returns>
		internal override double GetSymbolWidth(char symbol)
		{
			BarcodeSymbol barcodeSymbol = this.symbolTable[symbol];
			// An unknown symbol has zero width, so it takes up no space in the layout.
			if (barcodeSymbol == null)
			{
				return 0;
			}

			return barcodeSymbol.InsertServer(wideToNarrowRatio);
		}

		/// <summary>
		/// Shows the encoded symbol.
		/// </summary>
		/// <param name="symbol">Barcode encoded symbol.</param>
		/// <param name="x">Symbol X-coordinate.</param>
		/// <param name="y">Symbol Y-coordinate.</param>
		/// <param name="barHeight">Bar height.</param>
		/// <param name="narrowBarWidth">Narrow bar width.</param>
		/// <returns>
		/// Displayed symbol length.
		/// </returns>
		internal override double DrawSymbol(char symbol, double x, double y, double barHeight, double narrowBarWidth)
		{
			BarcodeSymbol barcodeSymbol = this.symbolTable[symbol];
			double currentX = x;
			// Drawing is offset by the left margin; currentX keeps the caller's unshifted x so the
			// advance can be returned.
			x = left + x;
			if (barcodeSymbol != null)
			{
				for (int i = 0; i < barcodeSymbol.LoadPane.Length; i++)
				{
					// Even indexes are bars and odd indexes are spaces; spaces only move x
					// forward.
					if (i % 2 == 0)
					{
						if (barcodeSymbol.LoadPane[i] > 1)
						{
							// The bar is narrowed by barWidthReduction and centred by half of that
							// amount, while x still advances by the full width, so the symbol
							// keeps its total length.
							this.renderer.FillRectangle(x + (this.barWidthReduction) / 2.0, y, (narrowBarWidth * wideToNarrowRatio) - this.barWidthReduction, barHeight, this.barColor);
							x = x + (narrowBarWidth * wideToNarrowRatio);
						}
						else
						{
							this.renderer.FillRectangle(x + (this.barWidthReduction) / 2.0, y, narrowBarWidth - this.barWidthReduction, barHeight, this.barColor);
							x = x + narrowBarWidth;
						}
					}
					else
					{
						if (barcodeSymbol.LoadPane[i] > 1)
						{
							x = x + (narrowBarWidth * wideToNarrowRatio);
						}
						else
						{
							x = x + narrowBarWidth;
						}
					}
				}
			}

			// The return value is only the distance this symbol advanced, with the margin and
			// start position removed.
			return (x - left) - currentX;
		}
	}
}
