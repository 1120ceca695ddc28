/*
 * Decodes PDF stream data through a chain of named filters, and also offers Flate compression,
 * undoing of PNG and TIFF predictors, and reassembly of PNG interlaced images. DecodeFilters swaps
 * two PdfBlockStream buffers between roles: each recognised filter reads sourceStream and writes
 * tempStream, and before the next filter the roles swap and the new output buffer is emptied. When
 * Flate output has a parameters dictionary at the same index, it is passed through DecodePredictor
 * in one more swap. The simple decoders rewind their destination to position 0, so the next filter
 * in the chain reads from the start.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Pcl
{
	internal class StreamFilters
	{
		
		#region Private method

		/// <summary>
		/// Decodes the given <see cref="PdfStream"/> and should return a memory stream containing decoded data.
		/// </summary>
		/// <param name="xDataStream">The xData stream.</param>
		/// <param name="filters">A <see cref="PdfCosArray" /> containing filters.</param>
		/// <param name="filtersParams">A <see cref="PdfCosArray" /> containing filters parameters.</param>
		/// <returns></returns>
		internal static PdfBlockStream DecodeFilters(Stream xDataStream, PdfCosArray filters, PdfCosArray filtersParams)
		{
			// The ref parameter is always reassigned by the callee, so this buffer is replaced by
			// the decoded result, by the input itself, or by null when no filters are given and
			// the input is not a PdfBlockStream.
			var memStream = new PdfBlockStream();
			DecodeFilters(xDataStream, filters, filtersParams, false, ref memStream);
			return memStream;
		}


		/// <summary>
		/// Decodes the given <see cref="PdfStream"/> and should return a memory stream containing decoded data.
		/// </summary>
		/// <param name="xDataStream">The xData stream.</param>
		/// <param name="filters">A <see cref="PdfCosArray" /> containing filters.</param>
		/// <param name="filtersParams">A <see cref="PdfCosArray" /> containing filters parameters.</param>
		static internal void DecodeFilters(Stream xDataStream, PdfCosArray filters, PdfCosArray filtersParams, bool skipLzwFlate, ref PdfBlockStream xMemStream)
		{
			// Without filters, the input itself is the result.
			Stream decodedStream = xDataStream;

			if (filters != null && filters.Length > 0)
			{
				// The first filter reads the caller's stream directly, and its output goes to
				// tempStream.
				var sourceStream = xDataStream as PdfBlockStream;
				var tempStream = new PdfBlockStream();

				PdfBlockStream tmpStream = default(PdfBlockStream);

				// Becomes false after an unrecognised filter name, so the next filter skips the
				// swap and still reads the same source into the same empty output.
				bool xNextItemMustHaveStreamToWrite = true;
				// Records whether any recognised filter ran. The final choice between the input
				// and tempStream depends on it.
				bool passed = false;

				for (int i = 0; i < filters.Length; ++i)
				{
					if (i > 0)
					{
						if (xNextItemMustHaveStreamToWrite)
						{
                            // The caller's stream is never made an output buffer and cleared; a
                            // fresh buffer takes its place before the first swap. For example,
                            // with [/A85 /Fl], A85 writes into T, and at i = 1 T becomes the
                            // source while a new buffer receives Flate output.
                            if (sourceStream == xDataStream)
                            {
                                sourceStream = new PdfBlockStream();
                            }
							tmpStream = sourceStream;
							sourceStream = tempStream;
							tempStream = tmpStream;
							tempStream.SetLength(0, false);
						}
					}

					xNextItemMustHaveStreamToWrite = true;

					// Names are compared with their leading slash, in both full and abbreviated
					// forms.
					string filterName = filters[i].ToString();

					if (filterName == "/ASCIIHexDecode" || filterName == "/AHx")
					{
						AsciiHexDecode(sourceStream, tempStream);
						passed = true;
					}
					else if (filterName == "/ASCII85Decode" || filterName == "/A85")
					{
						Ascii85Decode(sourceStream, tempStream);
						passed = true;
					}
					else if (filterName == "/RunLengthDecode" || filterName == "/RL")
					{
						RunLengthDecode(sourceStream, tempStream);
						passed = true;
					}
					else if (filterName == "/FlateDecode" || filterName == "/Fl")
					{
						// With skipLzwFlate set, InflateAndRewind stops at the end of the
						// compressed data and moves the source back over trailing bytes. Otherwise
						// Flate catches any error and keeps the partial output.
						if (skipLzwFlate)
						{
							InflateAndRewind(sourceStream, tempStream);
						}
						else
						{
							FlateDecompress(sourceStream, tempStream);
						}

						PdfCosDictionary cosDict = filtersParams[i] as PdfCosDictionary;
						// A dictionary here triggers a second step. The Flate output swaps into
						// the source role, and the predictor writes into the other buffer after it
						// is emptied, so the final data sits in tempStream as the loop expects.
						if (cosDict != null)
						{
                            if (sourceStream == xDataStream)
                            {
                                sourceStream = new PdfBlockStream();
                            }
							tmpStream = sourceStream;
							sourceStream = tempStream;
							tempStream = tmpStream;
							tempStream.SetLength(0, false);
							DecodePredictor(sourceStream, cosDict, tempStream);
						}
						passed = true;
					}
					else if (filterName == "/CCITTFaxDecode" || filterName == "/CCF")
					{
						var decoder = new CcittFaxFilter(filtersParams[i] as PdfCosDictionary);
						decoder.DecodeStream(sourceStream, tempStream);
						passed = true;
					}
					else if (filterName == "/JBIG2Decode" || filterName == "/JBIG2")
					{
						// A failed JBIG2 or JPX decode leaves an empty output but still counts as
						// passed, so later filters receive no data.
						try
						{
							var decoder = new Jbig2Filter(filtersParams[i] as PdfCosDictionary);
							decoder.DecodeStream(sourceStream, tempStream);
						}
						catch
						{
                            tempStream.SetLength(0, false);
						}
						passed = true;
					}
					else if (filterName == "/DCTDecode" || filterName == "/DCT")
					{
						var decoder = new DctFilter(filtersParams[i] as PdfCosDictionary);
						// The DCT decoder gets the same skipLzwFlate choice as Flate.
						decoder.SkipLzwFlate = skipLzwFlate;
						decoder.Decode(sourceStream, tempStream, false);
						passed = true;
					}
					else if (filterName == "/JPXDecode" || filterName == "/JPX")
					{
						try
						{
							var decoder = new JpxFilter();
							decoder.Decode(sourceStream, tempStream);
						}
						catch (Exception)
						{
                            tempStream.SetLength(0, false);
						}
						passed = true;
					}
					else if (filterName == "/LZWDecode" || filterName == "/LZW")
					{
						var decoder = new LzwDecoder(filtersParams[i] as PdfCosDictionary);
						decoder.Reset();
						decoder.Decompress(sourceStream, tempStream);
						passed = true;
					}
					else
					{
						// Unknown filter names write nothing and are skipped.
						xNextItemMustHaveStreamToWrite = false;
					}
				}

				// If only unknown names were seen, the caller's stream is returned unchanged.
				// Otherwise the last output buffer is returned.
				if (sourceStream == xDataStream && !passed)
				{
					decodedStream = sourceStream;
				}
				else
				{
					decodedStream = tempStream;
				}
			}
			else
			{
				decodedStream = xDataStream as PdfBlockStream;
			}

			// The result is rewound only when filters were given, so an unfiltered input keeps its
			// position.
			if (decodedStream != null && filters != null && filters.Length > 0)
			{
				decodedStream.Position = 0;
			}

			// A result that is not a PdfBlockStream comes back as null.
			xMemStream = decodedStream as PdfBlockStream;
		}
		
		/// <summary>
		/// Decodes data using RunLengthDecode filter.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		internal static void RunLengthDecode(Stream source, PdfBlockStream dest)
		{
			// A length byte of 0 to 127 copies the next val+1 bytes. A byte of 129 to 255 repeats
			// the following byte 257-val times, so 254 then 0x41 gives three 0x41 bytes. 128 or
			// end of data stops decoding.
			int val;
			// 128 bytes hold the longest literal run, 127 + 1.
			byte[] data = new byte[128];
			while (true)
			{
				val = source.ReadByte();
                if (val == 128 || val == -1)
				{
					break;
				}
				if (val < 128)
				{
					// A short read writes what arrived and then stops.
					int length = source.Read(data, 0, val + 1);
					dest.Write(data, 0, length);
					if (length == val+1)
						continue;
					break;
				}
				int v = source.ReadByte();
				if (v == -1)
				{
					break;
				}
				for (int i = 0; i < 257 - val; ++i)
				{
					dest.WriteByte((byte)v);
				}
			}
			dest.Position = 0;
		}

		/// <summary>
		/// Decodes data using ASCIIHexDecode filter.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		internal static void AsciiHexDecode(Stream source, PdfBlockStream dest)
		{
			// Pairs of hex digits form one byte each, high nibble first. first is true while a
			// high nibble is waiting in tmpIn.
			int tmpIn = 0, tmpOut = 0;
			bool first = false;
			int val;
			while (true)
			{
				val = source.ReadByte();
				if (val < 0)
					break;
				if (Lexer.IsHexDigit(val))
				{
					if (!first)
					{
						tmpIn = Lexer.HexDigitValue(val);
						first = true;
					}
					else
					{
						tmpOut = Lexer.HexDigitValue(val);
						tmpOut = tmpIn << 4 | tmpOut;
						dest.WriteByte((byte)tmpOut);
						first = false;
					}
				}
				else
				{
					// At '>', a pending odd digit is padded with a zero low nibble, so "A>" gives
					// 0xA0.
					if (val == '>')
					{
						if (!first)
							break;
						tmpOut = tmpIn << 4;
						dest.WriteByte((byte)tmpOut);
						break;
					}
					// Whitespace is skipped. Any other non-hex character silently ends decoding.
					if (!PdfLexerUtils.IsWhiteSpace(val))
						break;
				}
			}
			dest.Position = 0;
		}

		/// <summary>
		/// Decodes data using ASCII85Decode filter.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		internal static void Ascii85Decode(Stream source, PdfBlockStream dest)
		{
			// state counts base-85 digits gathered into tmp. The fifth digit completes a group
			// that is written as four bytes, most significant first.
			int state = 0;
			int tmp = 0;

			while (true)
			{
				int val = source.ReadByte();
				if (val < 0)
					break;
				if (val >= '!' && val <= 'u')
				{
					if (state == 4)
					{
						tmp = tmp * 85 + (val - '!');
						dest.WriteByte((byte)((tmp >> 24) & 0xFF));
						dest.WriteByte((byte)((tmp >> 16) & 0xFF));
						dest.WriteByte((byte)((tmp >> 8) & 0xFF));
						dest.WriteByte((byte)(tmp & 0xFF));
						tmp = 0;
						state = 0;
					}
					else
					{
						tmp = tmp * 85 + (val - '!');
						++state;
					}
				}
				else if (val == 'z' && state == 0)
				{
					dest.WriteByte(0);
					dest.WriteByte(0);
					dest.WriteByte(0);
					dest.WriteByte(0);
				}
				else if (val == '~')
				{
					// The character after '~' is consumed without being checked. A partial group
					// of n digits is scaled by the missing powers of 85 plus a fill value, and
					// then n-1 bytes are written: state 2 gives 1 byte, 3 gives 2, and 4 gives 3.
					val = source.ReadByte();
					switch (state)
					{
                    case 0:
                    case 1:
                        break;
                    case 2:
						tmp = tmp * (85 * 85 * 85) + (0xFFFFFF);
						dest.WriteByte((byte)((tmp >> 24) & 0xFF));
						break;
					case 3:
						tmp = tmp * (85 * 85) + (0xFFFF);
						dest.WriteByte((byte)((tmp >> 24) & 0xFF));
						dest.WriteByte((byte)((tmp >> 16) & 0xFF));
						break;
					case 4:
						tmp = tmp * 85 + (0xFF);
						dest.WriteByte((byte)((tmp >> 24) & 0xFF));
						dest.WriteByte((byte)((tmp >> 16) & 0xFF));
						dest.WriteByte((byte)((tmp >> 8) & 0xFF));
						break;
                    default:
                        break;
					}
					break;
				}
				else if (!PdfLexerUtils.IsWhiteSpace(val))
					break;
			}

			dest.Position = 0;
		}

		/// <summary>
		/// Feeds the source in 4096-byte chunks to a ZlibCodec that writes into outStream; mode
		/// selects inflate or deflate. Any exception is swallowed, so corrupt input keeps whatever
		/// was produced, and outStream is rewound in every case.
		/// </summary>
		static void Flate(Stream data, PdfBlockStream outStream, ZlibMode mode)
		{
			int length = 4096;
			byte[] buffer = new byte[length];


			ZlibCodec fastDecoder = new ZlibCodec(outStream, mode, ZlibLevel.Default);

			try
			{
				int n = data.Read(buffer, 0, length);
				while (n > 0)
				{
					fastDecoder.Write(buffer, 0, n);
					n = data.Read(buffer, 0, length);
				}

				fastDecoder.Finish();
				fastDecoder.Close();
			}
			catch
			{

			}
			outStream.Position = 0;
		}

		/// <summary>
		/// Write returns the count of bytes that lie past the end of the compressed data. The
		/// source is moved back by that count, so it ends just after the compressed block. For
		/// example, 96 unused bytes from a 4096-byte read move Position back 96. This needs a
		/// seekable source, and errors are not caught here.
		/// </summary>
		static void InflateAndRewind(Stream data, PdfBlockStream outStream)
		{
			int length = 4096;
			int unusedData = 0;
			byte[] buffer = new byte[length];

			ZlibCodec fastDecoder = new ZlibCodec(outStream, ZlibMode.Decompress, ZlibLevel.Default);

			int n = data.Read(buffer, 0, length);
			while (n > 0)
			{
				unusedData = fastDecoder.Write(buffer, 0, n);

				if (unusedData > 0)
				{
					data.Position = data.Position - unusedData;
					break;
				}
				n = data.Read(buffer, 0, length);
			}

			fastDecoder.Finish();
			fastDecoder.Close();

			outStream.Position = 0;
		}

		static internal PdfBlockStream FlateDecompress(Stream data)
		{
			var stream = new PdfBlockStream();
			Flate(data, stream, ZlibMode.Decompress);
			return stream;
		}

		static internal void FlateDecompress(Stream data, PdfBlockStream outStream)
		{
			Flate(data, outStream, ZlibMode.Decompress);
		}

		/// <summary>
		/// The compress overloads rewind their input first. The decompress overloads read from the
		/// current position.
		/// </summary>
		static internal PdfBlockStream FlateCompress(Stream data)
		{
			data.Position = 0;
			var stream = new PdfBlockStream();
			Flate(data, stream, ZlibMode.Compress);
			return stream;
		}

		static internal void FlateCompress(Stream data, PdfBlockStream outStream)
		{
			data.Position = 0;
			Flate(data, outStream, ZlibMode.Compress);
		}
		#endregion
		
		#region PdfCosStream

		/// <summary>
		/// Decodes pdf stream and writes result into outStream.
		/// </summary>
		/// <param name="source">A <see cref="Stream"/> that contains data to decode.</param>
		/// <param name="keys">A <see cref="PdfCosDictionary"/> that contains filter parameters.</param>
		/// <param name="outStream">A <see cref="PdfBlockStream"/> where data will be writen after deccoding.</param>
		internal static void DecodePredictor(Stream source, PdfCosDictionary keys, PdfBlockStream outStream)
		{
			// Missing entries take defaults: predictor 0, 8 bits per component, 1 colour, 1
			// column.
			int predictor = keys.GetEntryAsInt("/Predictor", 0);
			int bitsPerComponent = keys.GetEntryAsInt("/BitsPerComponent", 8);
			int colors = keys.GetEntryAsInt("/Colors", 1);
			int columns = keys.GetEntryAsInt("/Columns", 1);

			int bytePerPixel = 0;
			int byteForBits = 0;
			long bitsPerPixel = (long)bitsPerComponent * colors;

			// Non-positive parameters, or row sizes that overflow int, fall back to predictor 1, a
			// plain copy.
			if (predictor >= 2 &&
				(bitsPerComponent < 1 || colors < 1 || columns < 1 ||
				bitsPerPixel > int.MaxValue ||
				(bitsPerPixel * columns + 7) / 8 > int.MaxValue))
			{
				predictor = 1;
			}
			else if (predictor >= 2)
			{
				// Despite its name, bytePerPixel holds bytes per row and byteForBits holds bytes
				// per pixel, rounded up. For example, 8 bits, 3 colours and 10 columns give
				// (240+7)/8 = 30 and 3.
				bytePerPixel = (int)((bitsPerPixel * columns + 7) / 8);
				byteForBits = (int)((bitsPerPixel + 7) / 8);
			}

			switch (predictor)
			{
				// Predictor 0 requires the source to be a PdfBlockStream, because of the cast.
				case 0: //non predictor
					{
						(source as PdfBlockStream).WriteTo(outStream);
						break;
					}
				case 1: //no prediction
					{
						int n;
						byte[] buffer = new byte[0x10000];
						while ((n = source.Read(buffer, 0, buffer.Length)) > 0)
							outStream.Write(buffer, 0, n);
						break;
					}
				case 2: //TIFF predictor
					{
						DecodeTiffPredictor(source, bytePerPixel, columns, colors, bitsPerComponent, outStream);
						break;
					}
				// Values 10 to 15 share one decoder, which reads each row's own filter type from
				// the data. Values with no case write nothing.
				case 10: //PNG predictor none
				case 11: //PNG predictor sub
				case 12: //PNG predictor up
				case 13: //PNG predictor average
				case 14: //PNG predictor paeth
				case 15: //PNG optimum predictor
					{
						DecodePngPredictor(source, bytePerPixel, byteForBits, outStream);
						break;
					}
			}

			outStream.Position = 0;
		}

		/// <summary>
		/// Decodes pdf stream with TIFF predictor and writes result into outStream.
		/// </summary>
		/// <param name="source">A <see cref="Stream"/> that contains data to decode.</param>
		/// <param name="bytesPerRow">Byte per one image row.</param>
		/// <param name="columns">Columns count.</param>
		/// <param name="colors">row colors.</param>
		/// <param name="bits">bitsPerComponent.</param>
		/// <param name="outStream">A <see cref="Stream"/> where data will be writen after deccoding.</param>
		static void DecodeTiffPredictor(

			Stream source, 
			int bytesPerRow, 
			int columns, 
			int colors, 
			int bits, 
			PdfBlockStream outStream)
		{
			// A seekable source with less than one full row left produces no output.
			if (source.CanSeek && bytesPerRow > source.Length - source.Position)
			{
				return;
			}

			byte[] row = new byte[bytesPerRow];
			byte[] prevRow = new byte[bytesPerRow];
			int read;
			int[] upperRow = new int[colors];

			for (int j = 0; j < colors; j++)
			{
				upperRow[j] = 0;
			}

			while (true)
			{
				// Only whole rows are decoded. A trailing partial row is dropped.
				read = source.Read(row, 0, row.Length);

				if (read < row.Length)
				{
					return;
				}

				// prevRow receives the decoded row. It is cleared because the sub-byte cases OR
				// bits into it.
				Array.Clear(prevRow, 0, prevRow.Length);

				for (int i = 0; i < columns; i++)
				{
					for (int col = 0; col < colors; col++)
					{
						int index = 0;
						// Index of this component within the row, used as a bit-field index for 1,
						// 2 and 4 bits and as a byte index for 8 bits.
						int currentPixelLeftByte = i * colors + col;

						switch (bits)
						{
							case 1:
								index = row[currentPixelLeftByte / 8] >> (7 - (currentPixelLeftByte % 8)) & 0x01;
								break;
							case 2:
								index = row[currentPixelLeftByte / 4] >> ((3 - (currentPixelLeftByte % 4)) * 2) & 0x03;
								break;
							case 4:
								index = row[currentPixelLeftByte / 2] >> ((1 - (currentPixelLeftByte % 2)) * 4) & 0x0F;
								break;
							case 8:
								index = row[currentPixelLeftByte];
								break;
							case 16:
								break;
						}

						// Each component adds the same component of the pixel to its left, modulo
						// 2^bits. For 8-bit values 200 and 100 this gives 300 % 256 = 44.
						int sum = index + upperRow[col];
						int sumMod = sum % (1 << bits);

						switch (bits)
						{
							case 1:
								prevRow[currentPixelLeftByte / 8] = (byte)((prevRow[currentPixelLeftByte / 8]) | (sumMod << (7 - (currentPixelLeftByte % 8))));
								break;
							case 2:
								prevRow[currentPixelLeftByte / 4] = (byte)((prevRow[currentPixelLeftByte / 4]) | (sumMod << ((3 - (currentPixelLeftByte % 4)) * 2)));
								break;
							case 4:
								prevRow[currentPixelLeftByte / 2] = (byte)((prevRow[currentPixelLeftByte / 2]) | (sumMod << ((1 - (currentPixelLeftByte % 2)) * 4)));
								break;
							case 8:
								prevRow[currentPixelLeftByte] = (byte)sumMod;
								break;
							case 16:
								break;
						}

						upperRow[col] = sumMod;

					}
				}

				outStream.Write(prevRow, 0, prevRow.Length);
				// The left-neighbour sums restart from zero on each row.
				Array.Clear(upperRow, 0, upperRow.Length);
			}
		}

		/// <summary>
		/// bytesPerPixel receives the row length from DecodePredictor, and bytesPerRow receives the
		/// pixel size used as the left-neighbour distance. prevRow holds the row being decoded, and
		/// prevRowMemory holds the previous decoded row, which starts as zeros.
		/// </summary>
		static void DecodePngPredictor(Stream source, int bytesPerPixel, int bytesPerRow, PdfBlockStream outStream)
		{
			byte[] row = new byte[bytesPerPixel];
			byte[] prevRow = new byte[bytesPerPixel];
			byte[] prevRowMemory = new byte[bytesPerPixel];
			int filterType = 0;

			// Decoding restarts at the beginning, so the source must be seekable. Each row is one
			// filter-type byte followed by the row bytes.
			source.Position = 0;

			bool xContinue = true;
			while (xContinue)
			{
				filterType = source.ReadByte();

				int read = source.Read(row, 0, bytesPerPixel);

				switch (filterType)
				{
					case 0:
						{
							Buffer.BlockCopy(row, 0, prevRow, 0, bytesPerPixel);
							Buffer.BlockCopy(prevRow, 0, prevRowMemory, 0, bytesPerPixel);
							break;
						}
					case 1:
						{
							// Sub: the first pixel's bytes have no left neighbour and are copied.
							// Later bytes add the decoded byte one pixel to the left, with byte
							// wraparound.
							for (int i = 0; i < bytesPerRow; i++)
							{
								prevRow[i] = row[i];
							}


							for (int i = bytesPerRow; i < bytesPerPixel; i++)
							{
								prevRow[i] = (byte)(row[i] + prevRow[i - bytesPerRow]);
							}

							Array.Copy(prevRow, prevRowMemory, bytesPerPixel);

							break;
						}
					case 2:
						{
							for (int i = 0; i < bytesPerPixel; i++)
							{
								prevRow[i] = (byte)(row[i] + prevRowMemory[i]);
							}

							Array.Copy(prevRow, prevRowMemory, bytesPerPixel);

							break;
						}
					case 3:
						{
							// Average: for the first pixel the left value is 0, so only half the
							// up byte is added.
							for (int i = 0; i < bytesPerRow; i++)
							{
								prevRow[i] = (byte)(row[i] + prevRowMemory[i] / 2);
							}
							for (int i = bytesPerRow; i < bytesPerPixel; i++)
							{
								prevRow[i] = (byte)(row[i] + (prevRow[i - bytesPerRow] + prevRowMemory[i]) / 2);
							}

							Array.Copy(prevRow, prevRowMemory, bytesPerPixel);

							break;
						}
					case 4:
						{
							// Paeth: for the first pixel the left and upper-left values are 0.
							for (int i = 0; i < bytesPerRow; i++)
							{
								prevRow[i] = (byte)(row[i] + Predict(0, prevRowMemory[i], 0));
							}
							for (int i = bytesPerRow; i < bytesPerPixel; i++)
							{
								prevRow[i] = (byte)(row[i] + Predict(prevRow[i - bytesPerRow], prevRowMemory[i], prevRowMemory[i - bytesPerRow]));
							}
							Array.Copy(prevRow, prevRowMemory, bytesPerPixel);
							break;
						}
					// Any other type byte, including -1 at end of data, stops decoding without
					// writing that row.
					default:
						{
							xContinue = false;
							break;
						}
				}

				if (xContinue)
					outStream.Write(prevRow, 0, bytesPerPixel);

				// A short read ends the loop after the current row has been written.
				if (read < bytesPerPixel)
				{
					xContinue = false;
				}
			}
		}
		#endregion

		#region Interlace

		/// <summary>
		/// Decodes interlaced image data filtered with PNG filters.
		/// </summary>
		/// <param name="source">A <see cref="Stream"/> that contains interlaced image data.</param>
		/// <param name="width">Image width.</param>
		/// <param name="height">Image height</param>
		/// <param name="rowByteCount">Byte count per pixel.</param>
		/// <param name="outStream">A <see cref="PdfBlockStream"/> where data after decode will be writen.</param>
		/// <returns></returns>
		static internal PdfBlockStream DecodeInterlaced(Stream source, int width, int height, int rowByteCount, PdfBlockStream outStream)
		{

			// For each of the seven Adam7 passes, rows[] holds pixels per scanline and passes[]
			// holds the scanline count. For width 10, pass 0 has (9)/8+1 = 2 pixels per line and
			// pass 1 has (13)/8 = 1.
			int[] rows = new int[7];
			int[] passes = new int[7];

			rows[0] = (width - 1) / 8 + 1;
			passes[0] = (height - 1) / 8 + 1;

			rows[1] = (width + 3) / 8;
			passes[1] = (height - 1) / 8 + 1;

			rows[2] = (width - 1) / 4 + 1;
			passes[2] = (height + 3) / 8;

			rows[3] = (width + 1) / 4;
			passes[3] = (height - 1) / 4 + 1;

			rows[4] = (width - 1) / 2 + 1;
			passes[4] = (height + 1) / 4;

			rows[5] = width / 2;
			passes[5] = (height - 1) / 2 + 1;

			rows[6] = width;
			passes[6] = height / 2;

			PdfBlockStream tempStream = new PdfBlockStream();

			int pass, passLength;
			byte[] curRow, prevRow, temp;
			int i, j, filter;

			for (pass = 0; pass < 7; pass++)
			{
				// rowByteCount is bytes per pixel, so a pass line is its pixel count times that.
				passLength = rows[pass] * rowByteCount;

				curRow = new byte[passLength];
				prevRow = new byte[passLength];
				// temp is the up row for the pass. A fresh zeroed array is made for each pass,
				// because each pass is filtered as its own small image. Passes with zero width are
				// skipped entirely.
				temp = new byte[passLength];

				i = 0;
				filter = 0;
				while (passLength > 0 && i < passes[pass])
				{
					filter = source.ReadByte();
					source.Read(curRow, 0, passLength);
                    i++;

					// Filter types 0 to 4 are undone as in DecodePngPredictor, and the decoded
					// line is appended to tempStream in pass order.
					switch (filter)
					{
						case 0:
							{
								Buffer.BlockCopy(curRow, 0, prevRow, 0, passLength);
								Buffer.BlockCopy(prevRow, 0, temp, 0, passLength);
								break;
							}
						case 1:
							{
								for (j = 0; j < rowByteCount; j++)
								{
									prevRow[j] = curRow[j];
								}
								for (j = rowByteCount; j < passLength; j++)
								{
									prevRow[j] = (byte)(curRow[j] + prevRow[j - rowByteCount]);
								}
								Array.Copy(prevRow, temp, passLength);
								break;
							}
						case 2:
							{
								for (j = 0; j < passLength; j++)
								{
									prevRow[j] = (byte)(curRow[j] + temp[j]);
								}
								Array.Copy(prevRow, temp, passLength);
								break;
							}
						case 3:
							{
								for (j = 0; j < rowByteCount; j++)
								{
									prevRow[j] = (byte)(curRow[j] + temp[j] / 2);
								}
								for (j = rowByteCount; j < passLength; j++)
								{
									prevRow[j] = (byte)(curRow[j] + (prevRow[j - rowByteCount] + temp[j]) / 2);
								}
								Array.Copy(prevRow, temp, passLength);
								break;
							}
						case 4:
							{
								for (j = 0; j < rowByteCount; j++)
								{
									prevRow[j] = (byte)(curRow[j] + Predict(0, temp[j], 0));
								}
								for (j = rowByteCount; j < passLength; j++)
								{
									prevRow[j] = (byte)(curRow[j] + Predict(prevRow[j - rowByteCount], temp[j], temp[j - rowByteCount]));
								}
								Array.Copy(prevRow, temp, passLength);
								break;
							}
					}
					tempStream.Write(prevRow, 0, passLength);
				}

			}

			// In the second phase each pixel is read back in the same pass order and written to
			// its grid position in the full image.
			tempStream.Position = 0;
			// outStream is sized to the full image first, so writes at any position land inside
			// it.
			outStream.SetLength(width * height * rowByteCount);
			byte[] bit = new byte[rowByteCount];
			int x = 0, y = 0;

			for (pass = 0; pass < 7; pass++)
			{
				for (j = 0; j < passes[pass]; j++)
				{
					for (i = 0; i < rows[pass]; i++)
					{
						tempStream.Read(bit, 0, bit.Length);
						switch (pass)
						{
							case 0:
								{
									x = 8 * i;
									y = 8 * j;
									break;
								}

							case 1:
								{
									x = 8 * i + 4;
									y = 8 * j;
									break;
								}

							case 2:
								{
									x = 4 * i;
									y = 8 * j + 4;
									break;
								}

							case 3:
								{
									x = 4 * i + 2;
									y = 4 * j;
									break;
								}

							case 4:
								{
									x = 2 * i;
									y = 4 * j + 2;
									break;
								}

							case 5:
								{
									x = 2 * i + 1;
									y = 2 * j;
									break;
								}

							case 6:
								{
									x = i;
									y = 2 * j + 1;
									break;
								}
						}

						// For example, pass 1 with i = 0 and j = 0 goes to x = 4, y = 0, at byte
						// offset 4 * rowByteCount.
						outStream.Position = (y * width + x) * rowByteCount;
						outStream.Write(bit, 0, bit.Length);

					}
				}

			}

			return outStream;
		}

		#endregion

		#region Private methods


		/// <summary>
		/// Paeth predictor. With a as left, b as up and c as upper-left, the estimate a+b-c is
		/// compared with each neighbour, since |b-c|, |a-c| and |a+b-2c| are its distances from a,
		/// b and c. Ties favour a, then b. For a = 10, b = 20, c = 5 the distances are 15, 5 and
		/// 20, so b is returned.
		/// </summary>
		static int Predict(int a, int b, int c)
		{
			int p = b - c;
			int pa = a - c;
			int pacp = p + pa;

			int ap = p < 0 ? -p : p;
			int ppa = pa < 0 ? -pa : pa;
			int ppacp = pacp < 0 ? -pacp : pacp;

			if ((ap <= ppa) && (ap <= ppacp))
			{
				return a;
			}
			if (ppa <= ppacp)
			{
				return b;
			}
			return c;
		}

		#endregion

	}
}
