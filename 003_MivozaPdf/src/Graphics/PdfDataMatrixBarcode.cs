/*
 * Draws a Data Matrix barcode. The data bytes are turned into codewords by an encoder chosen from
 * the DataEncoding setting or from the data itself, and a symbol size is picked from the static
 * table. The codewords are then padded and extended with Reed–Solomon check codewords, and the
 * resulting bits are painted module by module through the renderer. GetActualWidth,
 * GetActualHeight and Render each re-run encoding and size selection from the current data, so
 * their results agree only while the data, BarcodeSize and DataEncoding stay unchanged between
 * calls. Render throws when no size can hold the codewords, while the size getters return zero in
 * that case.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	public class PdfDataMatrixBarcode : Pdf2DBarcode
	{
		/// <summary>
		/// Reduction polynomial of the 256-element field, passed with field size 256 to every
		/// DataMatrixReedSolomon call here.
		/// </summary>
		private const int FieldPolynomial = 0x12D;

		private DataMatrixBarcodeSize barcodeSize;

		private DataMatrixEncoding dataEncoding;

		/// <summary>
		/// Candidate symbol sizes, square sizes first and rectangular ones after. An explicit
		/// BarcodeSize is used directly as an index into this array, so the enum's order must match
		/// it; Auto scans it from the start.
		/// </summary>
		private static Mivoza.Pdf.Pcl.DataMatrixSymbolSize[] symbolSizes = new Mivoza.Pdf.Pcl.DataMatrixSymbolSize[30]
		{
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(10, 10, 1, 1, 3, 5, 1, 3),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(12, 12, 1, 1, 5, 7, 1, 5),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(14, 14, 1, 1, 8, 10, 1, 8),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(16, 16, 1, 1, 12, 12, 1, 12),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(18, 18, 1, 1, 18, 14, 1, 18),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(20, 20, 1, 1, 22, 18, 1, 22),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(22, 22, 1, 1, 30, 20, 1, 30),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(24, 24, 1, 1, 36, 24, 1, 32),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(26, 26, 1, 1, 44, 28, 1, 44),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(32, 32, 2, 2, 62, 36, 1, 62),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(36, 36, 2, 2, 86, 42, 1, 86),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(40, 40, 2, 2, 114, 48, 1, 114),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(44, 44, 2, 2, 144, 56, 1, 144),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(48, 48, 2, 2, 174, 68, 1, 174),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(52, 52, 2, 2, 204, 84, 2, 102),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(64, 64, 4, 4, 280, 112, 2, 140),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(72, 72, 4, 4, 368, 144, 4, 92),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(80, 80, 4, 4, 456, 192, 4, 114),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(88, 88, 4, 4, 576, 224, 4, 144),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(96, 96, 4, 4, 696, 272, 4, 174),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(104, 104, 4, 4, 816, 336, 6, 136),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(120, 120, 6, 6, 1050, 408, 6, 175),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(132, 132, 6, 6, 1304, 496, 8, 163),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(144, 144, 6, 6, 1558, 620, 10, 156),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(8, 18, 1, 1, 5, 7, 1, 5),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(8, 32, 2, 1, 10, 11, 1, 10),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(12, 26, 1, 1, 16, 14, 1, 16),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(12, 36, 2, 1, 22, 18, 1, 22),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(16, 36, 2, 1, 32, 24, 1, 32),
			new Mivoza.Pdf.Pcl.DataMatrixSymbolSize(16, 48, 2, 1, 49, 28, 1, 49)
		};

		public DataMatrixBarcodeSize BarcodeSize
		{
			get
			{
				return barcodeSize;
			}
			set
			{
				barcodeSize = value;
			}
		}

		public DataMatrixEncoding DataEncoding
		{
			get
			{
				return dataEncoding;
			}
			set
			{
				dataEncoding = value;
			}
		}

		public PdfDataMatrixBarcode()
			: base()
		{
			barcodeSize = DataMatrixBarcodeSize.Auto;
			dataEncoding = DataMatrixEncoding.ASCII;
			// Starts with a quiet zone of one on every side.
			base.QuietZones.Left = (base.QuietZones.Right = (base.QuietZones.Top = (base.QuietZones.Bottom = 1.0)));
		}

		/// <summary>
		/// Width is the symbol's column count plus the left and right quiet zones, all in
		/// xDimension units; a 10-column symbol with zones of 1 and 1 gives 12 × xDimension. When
		/// no size fits, zero is returned.
		/// </summary>
		protected override double GetActualWidth()
		{
			double width = 0.0;
			byte[] codewords = EncodeData();
			Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol = FindSymbolSize(codewords);
			if (symbol != null)
			{
				width = symbol.Columns * xDimension + (LeftQuietZone + RightQuietZone) * xDimension;
			}
			return width;
		}

		/// <summary>
		/// Same as the width calculation, but from the symbol's row count and the top and bottom
		/// quiet zones.
		/// </summary>
		protected override double GetActualHeight()
		{
			double height = 0.0;
			byte[] codewords = EncodeData();
			Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol = FindSymbolSize(codewords);
			if (symbol != null)
			{
				height = symbol.Rows * xDimension + (TopQuietZone + BottomQuietZone) * xDimension;
			}
			return height;
		}

		/// <summary>
		/// Pad-codeword randomizer: adds the pseudo-random term 149·(position+1) mod 253 + 1 to the
		/// pad value and wraps sums above 254 by subtracting 254, so pad values in 1..254 give
		/// results in 1..254. position is a zero-based index, hence the +1. Example: pad 129 at
		/// position 7 gives 149·8 = 1192, 1192 mod 253 = 180, term 181, 129 + 181 = 310, returned
		/// as 56.
		/// </summary>
		public byte Randomize253State(int padCodeword, int position)
		{
			int pseudoRandom = 149 * (position + 1) % 253 + 1;
			int value = padCodeword + pseudoRandom;
			if (value <= 254)
			{
				return (byte)value;
			}
			return (byte)(value - 254);
		}

		/// <summary>
		/// Returns the configured encoding unless it is the enum's zero value, in which case the
		/// data is scanned. All ASCII digits selects Numeric, more than three bytes above 127
		/// selects Base256, and anything else selects ASCII. Empty data counts as numeric.
		/// </summary>
		private DataMatrixEncoding DetectEncoding()
		{
			DataMatrixEncoding encoding = DataMatrixEncoding.ASCII;
			if (dataEncoding != 0)
			{
				encoding = dataEncoding;
			}
			else
			{
				bool isNumeric = true;
				bool isBinary = false;
				int extendedCount = 0;
				byte[] data = GetData();
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] < 48 || data[i] > 57)
					{
						isNumeric = false;
					}
					if (data[i] > 127)
					{
						extendedCount++;
						// The scan stops at the fourth byte above 127; by then isNumeric is
						// already false, since such a byte is not a digit.
						if (extendedCount > 3)
						{
							isBinary = true;
							break;
						}
					}
				}
				if (isNumeric)
				{
					encoding = DataMatrixEncoding.Numeric;
				}
				else if (isBinary)
				{
					encoding = DataMatrixEncoding.Base256;
				}
				else
				{
					encoding = DataMatrixEncoding.ASCII;
				}
			}
			return encoding;
		}

		/// <summary>
		/// Numeric and Base256 get their own encoders; every other value, ASCII included, falls
		/// back to the ASCII encoder.
		/// </summary>
		private Mivoza.Pdf.Pcl.DataMatrixEncoder CreateEncoder(DataMatrixEncoding encoding)
		{
			Mivoza.Pdf.Pcl.DataMatrixEncoder encoder = null;
			switch (encoding)
			{
			case DataMatrixEncoding.Numeric:
				encoder = new Mivoza.Pdf.Pcl.DataMatrixNumericEncoder();
				break;
			case DataMatrixEncoding.Base256:
				encoder = new Mivoza.Pdf.Pcl.DataMatrixBase256Encoder();
				break;
			default:
				encoder = new Mivoza.Pdf.Pcl.DataMatrixAsciiEncoder();
				break;
			}
			return encoder;
		}

		/// <summary>
		/// Produces the unpadded data codewords, which are the input to both FindSymbolSize and
		/// AddErrorCorrection.
		/// </summary>
		private byte[] EncodeData()
		{
			DataMatrixEncoding encoding = DetectEncoding();
			Mivoza.Pdf.Pcl.DataMatrixEncoder encoder = CreateEncoder(encoding);
			byte[] data = GetData();
			return encoder.Encode(data);
		}

		/// <summary>
		/// With an explicit size, returns that table entry only if the codewords fit its
		/// DataCodewords, else null. With Auto, returns the first entry in table order whose
		/// DataCodewords is at least the codeword count, or null if none is large enough.
		/// </summary>
		private Mivoza.Pdf.Pcl.DataMatrixSymbolSize FindSymbolSize(byte[] codewords)
		{
			Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol = null;
			if (barcodeSize != DataMatrixBarcodeSize.Auto)
			{
				symbol = symbolSizes[(int)barcodeSize];
				if (codewords.Length > symbol.DataCodewords)
				{
					symbol = null;
				}
			}
			else
			{
				for (int i = 0; i < symbolSizes.Length; i++)
				{
					if (codewords.Length <= symbolSizes[i].DataCodewords)
					{
						symbol = symbolSizes[i];
						break;
					}
				}
			}
			return symbol;
		}

		/// <summary>
		/// Fills the unused data capacity: the first free slot gets 129 and each later slot i gets
		/// Randomize253State(129, i). Example: 5 codewords in a capacity of 8 give 129 at index 5,
		/// 161 at index 6 (149·7 mod 253 = 31, +1 = 32, 129 + 32) and 56 at index 7. An array that
		/// is already full is returned as is, not copied.
		/// </summary>
		private byte[] PadCodewords(byte[] codewords, Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol)
		{
			byte[] padded = codewords;
			if (codewords.Length < symbol.DataCodewords)
			{
				padded = new byte[symbol.DataCodewords];
				Array.Copy(codewords, 0, padded, 0, codewords.Length);
				for (int i = codewords.Length; i < padded.Length; i++)
				{
					if (i == codewords.Length)
					{
						padded[i] = 129;
					}
					else
					{
						padded[i] = Randomize253State(129, i);
					}
				}
			}
			return padded;
		}

		/// <summary>
		/// Returns the padded data followed by check codewords. For one block, a single
		/// Reed–Solomon call covers all of the padded data, and its output is copied after the
		/// data.
		/// </summary>
		private byte[] AddErrorCorrection(byte[] codewords, Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol)
		{
			byte[] result = null;
			byte[] padded = PadCodewords(codewords, symbol);
			if (symbol.BlockCount == 1)
			{
				byte[] errorCodewords = DataMatrixReedSolomon.GetErrorCodewords(padded, symbol.CorrectionCodewords, 256, FieldPolynomial);
				result = new byte[padded.Length + errorCodewords.Length - 1];
				Array.Copy(padded, 0, result, 0, padded.Length);
				Array.Copy(errorCodewords, 0, result, padded.Length, errorCodewords.Length - 1);
			}
			else
			{
				// The 144×144 symbol's last two blocks hold one data codeword fewer, so their
				// encoding length is reduced by one below.
				bool isLargestSquare = symbol.Rows == 144 && symbol.Columns == 144;
				byte[][] blocks = new byte[symbol.BlockCount][];
				byte[][] blockErrors = new byte[symbol.BlockCount][];
				int blockLength = symbol.BlockDataCodewords;
				int errorsPerBlock = symbol.CorrectionCodewords / symbol.BlockCount;
				for (int i = 0; i < symbol.BlockCount; i++)
				{
					blocks[i] = new byte[blockLength];
				}
				// Data is dealt out round-robin: padded[j·BlockCount + k] becomes position j of
				// block k, so with two blocks indexes 0, 2, 4 go to block 0 and 1, 3, 5 to block
				// 1. The index check leaves trailing slots at zero when the blocks hold more than
				// the padded data.
				for (int j = 0; j < blockLength; j++)
				{
					for (int k = 0; k < symbol.BlockCount; k++)
					{
						int index = j * symbol.BlockCount + k;
						if (index < padded.Length)
						{
							blocks[k][j] = padded[index];
						}
					}
				}
				for (int i = 0; i < symbol.BlockCount; i++)
				{
					int length = blocks[i].Length;
					if (isLargestSquare && i >= symbol.BlockCount - 2)
					{
						length--;
					}
					blockErrors[i] = DataMatrixReedSolomon.GetErrorCodewords(blocks[i], length, errorsPerBlock, 256, FieldPolynomial);
				}
				// Check codewords are interleaved the same way, with check codeword l of block m
				// landing at l·BlockCount + m, while the data keeps its original order in the
				// result.
				byte[] interleaved = new byte[symbol.CorrectionCodewords];
				for (int l = 0; l < errorsPerBlock; l++)
				{
					for (int m = 0; m < symbol.BlockCount; m++)
					{
						interleaved[l * symbol.BlockCount + m] = blockErrors[m][l];
					}
				}
				result = new byte[padded.Length + interleaved.Length];
				Array.Copy(padded, 0, result, 0, padded.Length);
				Array.Copy(interleaved, 0, result, padded.Length, interleaved.Length);
			}
			return result;
		}

		/// <summary>
		/// Paints the symbol at (left, topPosition): background first, then the finder and timing
		/// edges of every data region, then each dark data module. Throws PdfBarcodeException when
		/// no symbol size can hold the encoded data.
		/// </summary>
		protected internal override void Render()
		{
			byte[] dataCodewords = EncodeData();
			Mivoza.Pdf.Pcl.DataMatrixSymbolSize symbol = FindSymbolSize(dataCodewords);
			if (symbol == null)
			{
				throw new PdfBarcodeException("The data can not be encoded as a DataMatrix barcode.");
			}
			byte[] codewords = AddErrorCorrection(dataCodewords, symbol);
			Mivoza.Pdf.Pcl.DataMatrixPlacement placement = new Mivoza.Pdf.Pcl.DataMatrixPlacement();
			// The placement yields one int per mapping cell in row-major order; this method treats
			// 0 as light, 1 as always dark, and any other value as a codeword and bit reference,
			// decoded below.
			int[] modules = placement.BuildModules(symbol.MappingRows, symbol.MappingColumns);
			double moduleWidth = xDimension;
			double moduleHeight = xDimension;
			double x = left;
			double y = topPosition;
			if (backgroundColor != null)
			{
				renderer.FillRectangle(x, y, Width, Height, backgroundColor);
			}
			x += LeftQuietZone * xDimension;
			y += TopQuietZone * xDimension;
			// Each region spans its data modules plus two extra modules in each direction for the
			// finder and timing edges.
			double regionWidth = (symbol.RegionColumns + 2) * moduleWidth;
			double regionHeight = (symbol.RegionRows + 2) * moduleHeight;
			for (int row = 0; row < symbol.VerticalRegions; row++)
			{
				for (int column = 0; column < symbol.HorizontalRegions; column++)
				{
					// Solid left column and solid bottom row of the region.
					renderer.FillRectangle(x + column * regionWidth, y + row * regionHeight, moduleWidth, regionHeight, barColor);
					renderer.FillRectangle(x + column * regionWidth, y + row * regionHeight + regionHeight - moduleHeight, regionWidth, moduleHeight, barColor);
					// Alternating modules along the top row and the right column, dark at odd
					// offsets.
					for (int k = 0; k < symbol.RegionColumns; k++)
					{
						if (k % 2 == 1)
						{
							renderer.FillRectangle(x + column * regionWidth + moduleWidth + k * moduleWidth, y + row * regionHeight, moduleWidth, moduleHeight, barColor);
						}
					}
					for (int l = 0; l < symbol.RegionRows; l++)
					{
						if (l % 2 == 1)
						{
							renderer.FillRectangle(x + column * regionWidth + regionWidth - moduleWidth, y + row * regionHeight + l * moduleHeight, moduleWidth, moduleHeight, barColor);
						}
					}
				}
			}
			// Data modules start one module in from the quiet zone, past the first region's left
			// column and top row.
			x = left + LeftQuietZone * xDimension + moduleWidth;
			y = topPosition + TopQuietZone * xDimension + moduleHeight;
			for (int m = 0; m < symbol.MappingRows; m++)
			{
				for (int n = 0; n < symbol.MappingColumns; n++)
				{
					int module = modules[m * symbol.MappingColumns + n];
					if (module == 0)
					{
						continue;
					}
					double moduleX = x + n * moduleWidth;
					double moduleY = y + m * moduleHeight;
					// Each region boundary crossed adds two modules for the edges between regions;
					// with 14 region columns, column n = 15 is shifted right by two modules.
					moduleX += n / symbol.RegionColumns * 2 * moduleWidth;
					moduleY += m / symbol.RegionRows * 2 * moduleHeight;
					if (module == 1)
					{
						renderer.FillRectangle(moduleX, moduleY, moduleWidth, moduleHeight, barColor);
						continue;
					}
					// Value = 10·(codeword index + 1) + bit number, where bit 1 is the most
					// significant. Example: 23 selects codewords[1] and shifts it right by 5 to
					// test its third-highest bit.
					int codewordIndex = module / 10 - 1;
					int bitIndex = module % 10;
					byte codeword = codewords[codewordIndex];
					codeword >>= 8 - bitIndex;
					if ((codeword & 1) == 1)
					{
						renderer.FillRectangle(moduleX, moduleY, moduleWidth, moduleHeight, barColor);
					}
				}
			}
		}
	}
}
