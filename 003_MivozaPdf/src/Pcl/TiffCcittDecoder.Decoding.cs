using System;

namespace Mivoza.Pdf.Pcl
{
	internal partial class TiffCcittDecoder
	{
		private enum RowDecoder { Group3OneDimensional = 0, Group3TwoDimensional = 1, Group4 = 2, Group3Rle = 3 }

		/// <summary>
		/// One decoding-table entry built from three consecutive ints: state is the code
		/// kind the decoders switch on, width the number of bits the code takes, param its run
		/// length or offset.
		/// </summary>
		private struct FaxTableEntry
		{
			internal FaxTableEntry(byte state, byte width, int param)
			{
				this.state = state;
				this.width = width;
				this.param = param;
			}

			/// <summary>
			/// Entry index entryNumber selects ints entryNumber*3 to entryNumber*3+2; for example index 5 reads 15, 16
			/// and 17.
			/// </summary>
			internal static FaxTableEntry FromArray(int[] array, int entryNumber)
			{
				int offset = entryNumber * 3;
				return new FaxTableEntry((byte)array[offset], (byte)array[offset + 1], array[offset + 2]);
			}

			internal byte state, width;

			internal int param;
		}

		/// <summary>
		/// Decodes height rows of rowLength bytes each into one stream. Input is split into
		/// chunks of rowsPerStrip rows; with 16 rows per chunk, row 35 comes from chunk 2. A zero
		/// rowsPerStrip puts every row in chunk 0.
		/// </summary>
		internal Mivoza.Pdf.Core.PdfBlockStream Decode()
		{
			Mivoza.Pdf.Core.PdfBlockStream ms = new Mivoza.Pdf.Core.PdfBlockStream();

			byte[] outputBuffer = new byte[rowLength];
			int currentChunk = -1;

			for (int offset = 0; offset < height; offset++)
			{
				int newChunk = (rowsPerStrip != 0) ? (offset / rowsPerStrip) : 0;
				// A new chunk restarts the bit reader and rebuilds the run tables, so no coding
				// state carries across chunks.
				if (newChunk != currentChunk)
				{
					stripData = strips[newChunk];
					inputPosition = 0;
					inputLength = stripData.Length;
					AllocateRunTables();
					PreDecode(0);
					currentChunk = newChunk;
				}

				// Exactly one row is decoded per call, since the length passed is one row's size.
				DecodeRows(outputBuffer, 0, rowLength, 0);

				ms.Write(outputBuffer, 0, rowLength);
			}

			return ms;
		}

		internal bool DeployControl()
		{
			return AllocateRunTables();
		}

		/// <summary>
		/// Clears the bit buffer and the EOL flag, picks the byte translation table, and seeds the
		/// reference row with one run spanning the full width followed by a zero run.
		/// </summary>
		internal bool PreDecode(short sample)
		{
			bitsAvailable = 0;
			bitAccumulator = 0;

			eolCount = 0;
			fillOrderTable = fillOrder == 1 ? bitReverseTable : noBitReverseTable;

			// A negative referenceRuns means one-dimensional coding with no reference row.
			if (referenceRuns >= 0)
			{
				runs[referenceRuns] = width;
				runs[referenceRuns + 1] = 0;
			}
			rowsDecoded = 0;

			return true;
		}

		internal bool DecodeRows(byte[] buffer, int offset, int count, short sample)
		{
			// Chooses the one-dimensional Group 3, two-dimensional Group 3 or Group 4 decoder; any
			// other mode decodes nothing and returns false.
			switch (compression)
			{
				case TiffCompression.CcittRle:
					{
						return DecodeGroup3OneDimensional(buffer, offset, count);
					}
				case TiffCompression.CcittFax3:
					{
						return (DecodeGroup3TwoDimensional(buffer, offset, count));
					}
				case TiffCompression.CcittFax4:
					{
						return (DecodeGroup4(buffer, offset, count));
					}
				default:
					{
						return false;
					}
			}
		}

		internal bool DisconnectRegistry(byte[] buffer, int offset, int count, short sample)
		{
			return (DecodeRows(buffer, offset, count, sample));
		}

		internal bool AllocateLine(byte[] buffer, int offset, int count, short sample)
		{
			return (DecodeRows(buffer, offset, count, sample));
		}

		/// <summary>
		/// Moves the reference position forward a pair of runs at a time until it lies past the
		/// current position or reaches the width. Nothing moves before the current row has its
		/// first run, and reads stay inside the reference row's half of the table.
		/// </summary>
		private void AdvanceB1(ref int b1)
		{
			while ((runIndex != thisRun) && (b1 <= a0) && (b1 < width)
				&& (referenceIndex >= referenceRuns) && (referenceIndex + 1 < referenceRuns + runs.Length / 2))
			{
				b1 += runs[referenceIndex++] + runs[referenceIndex++];
			}
		}

		/// <summary>
		/// Returns the next reference run, or 0 once the index leaves the reference row.
		/// </summary>
		private int NextReferenceRun()
		{
			if (referenceIndex >= referenceRuns && referenceIndex < referenceRuns + runs.Length / 2)
			{
				return runs[referenceIndex++];
			}
			return 0;
		}

		/// <summary>
		/// Steps back one reference run; 0 when already at the row start.
		/// </summary>
		private int PreviousReferenceRun()
		{
			if (referenceIndex > referenceRuns && referenceIndex <= referenceRuns + runs.Length / 2)
			{
				return runs[--referenceIndex];
			}
			return 0;
		}

		/// <summary>
		/// Swapping the two row offsets makes the row just decoded the reference for the next one
		/// without copying runs.
		/// </summary>
		private static void Swap(
			ref int first,
			ref int second)
		{
			int tmp = first;
			first = second;
			second = tmp;
		}

		private static bool IsAligned4(int offset)
		{
			return offset % 4 == 0;
		}

		private static bool IsAligned2(int offset)
		{
			return offset % 2 == 0;
		}

		/// <summary>
		/// Fills 1 to 7 bytes with the value and advances offset; any other count does nothing, so
		/// callers pass only a leftover below 8.
		/// </summary>
		private static void FillBytes(int count, byte[] buffer, ref int offset, byte value)
		{
			// check length count
			if (count <= 0x07 && count > 0)
			{
				for (int i = count; i > 0; i--)
				{
					buffer[offset + i - 1] = value;
				}
				offset += count;
			}
		}

		/// <summary>
		/// Paints a row of runs into the bitmap at byte offset rowOffset, most significant bit first.
		/// The first run of each pair clears bits, the second sets them, and the total is kept
		/// within the width rowWidth.
		/// </summary>
		private static void FillRuns(
			byte[] buffer,
			int rowOffset,
			int[] runs,
			int runStart,
			int runEnd,
			int rowWidth)
		{
			// check parity
			if ((runEnd - runStart & 0x1) != 0)
			{
				// Add missing element
				if (runEnd < runStart + runs.Length / 2 && runEnd < runs.Length)
				{
					// An odd run count is made even by adding a zero run when there is room,
					// otherwise by dropping the last run, so the pair loop never reads past the
					// list.
					runs[runEnd] = 0;
					runEnd++;
				}
				else
				{
					runEnd--;
				}
			}

			int i = 0;

			for (; runStart < runEnd; runStart += 2)
			{ //for each vlc code
				int count = runs[runStart];
				// The unsigned compare also catches negative counts. A run ending past the width
				// is cut; with width 1728 and 1700 bits done, a run of 40 becomes 28.
				if ((uint)(i + count) > (uint)rowWidth || (uint)count > (uint)rowWidth)
				{
					runs[runStart] = rowWidth - i;
					count = runs[runStart];
				}
				if (count != 0x0)
				{
					// Byte and bit of the run start; bit position 11 gives byte rowOffset+1, shift 3.
					int off = rowOffset + (i >> 3);
					int sft = i & 0x7;

					if (count > 8 - sft)
					{
						if (sft != 0)
						{
							// Keeps the sft leading bits that belong to earlier runs; with shift 3
							// the mask is 0xE0.
							buffer[off] &= (byte)(0xFF << (8 - sft));
							off++;
							count -= 8 - sft;
						}

						int len = count >> 3;
						if (len != 0)
						{
							// Eight or more whole bytes: fill singly up to a 4-aligned offset,
							// then in groups of four, leaving at most 3 for FillBytes. Fewer than 8
							// go straight to FillBytes.
							if (len / 0x04 > 0x01)
							{
								// Align 4
								for (; len != 0 && !IsAligned4(off); off++, len--)
								{
									buffer[off] = 0x00;
								}
								int len2 = len - (len % 4);
								len -= len2;
								len2 += off;

								while (off < len2)
								{
									buffer[off] = 0x00;
									off++;
								}
							}
							FillBytes(len, buffer, ref off, 0x00);
							count &= 0x07;
						}
						if (count != 0)
						{
							// Clears the leading count bits of the last byte; a count of 3 uses
							// mask 0x1F.
							buffer[off] &= (byte)(0xFF >> count);
						}
					}
					else
					{
						// The run fits inside the current byte, so one leadingBitMasks mask shifted to the
						// bit position covers it.
						buffer[off] &= (byte)~(leadingBitMasks[count] >> sft);
					}
					// Advances by the stored, possibly clamped, run length.
					i += runs[runStart];
				}
				count = runs[runStart + 1];
				if ((uint)(i + count) > (uint)rowWidth || (uint)count > (uint)rowWidth)
				{
					runs[runStart + 1] = rowWidth - i;
					count = runs[runStart + 1];
				}
				if (count != 0x0)
				{
					int off = rowOffset + (i >> 3);
					int sft = i & 0x7;
					if (count > 8 - sft)
					{
						if (sft != 0)
						{
							buffer[off] |= (byte)(0xFF >> sft);
							off++;
							count -= 8 - sft;
						}

						int len = count >> 3;
						if (len != 0)
						{
							if (len / 0x04 > 0x01)
							{
								// Align 4
								for (; len != 0 && !IsAligned4(off); off++, len--)
								{
									buffer[off] = 0xFF;
								}
								int len2 = len - (len % 4);
								len -= len2;
								len2 += off;

								while (off < len2)
								{
									buffer[off] = 0xFF;
									off++;
								}
							}
							FillBytes(len, buffer, ref off, 0xFF);
							count &= 0x07;
						}
						if (count != 0)
						{
							// Sets the leading count bits: for a count of 3, 0xFF00 >> 3 is
							// 0x1FE0, whose low byte 0xE0 is kept.
							buffer[off] |= (byte)(0xFF00 >> count);
						}
					}
					else
					{
						buffer[off] |= (byte)(leadingBitMasks[count] >> sft);
					}
					i += runs[runStart + 1];
				}
			}
		}

		/// <summary>
		/// True once every input byte of the chunk has been loaded.
		/// </summary>
		private bool EndOfInput()
		{
			return inputPosition >= inputLength;
		}

		/// <summary>
		/// Bits are taken from the low end of bitAccumulator; bitsAvailable counts how many are buffered.
		/// </summary>
		private int GetBits(int bitCount)
		{
			return bitAccumulator & ((1 << bitCount) - 1);
		}

		private void ClearBits(int bitCount)
		{
			bitsAvailable -= bitCount;
			bitAccumulator >>= bitCount;
		}

		/// <summary>
		/// Ensures bitCount bits are buffered, loading at most one byte, so requests must be
		/// 8 or fewer. At end of input the missing bits read as zero; it fails only when no bit is
		/// left at all.
		/// </summary>
		private bool NeedBits8(int bitCount)
		{
			if (bitsAvailable < bitCount)
			{
				if (EndOfInput())
				{
					if (bitsAvailable == 0)
					{
						return false;
					}
					bitsAvailable = bitCount;
				}
				else
				{
					bitAccumulator |= fillOrderTable[stripData[inputPosition]] << bitsAvailable;
					inputPosition++;
					bitsAvailable += 8;
				}
			}

			return true;
		}

		/// <summary>
		/// Like NeedBits8 but loads up to two bytes, for the 11- to 13-bit lookups.
		/// </summary>
		private bool NeedBits16(int bitCount)
		{
			if (bitsAvailable < bitCount)
			{
				if (EndOfInput())
				{
					if (bitsAvailable == 0)
					{
						return false;
					}
					bitsAvailable = bitCount;
				}
				else
				{
					bitAccumulator |= fillOrderTable[stripData[inputPosition]] << bitsAvailable;
					inputPosition++;
					bitsAvailable += 8;

					if (bitsAvailable < bitCount)
					{
						if (EndOfInput())
						{
							bitsAvailable = bitCount;
						}
						else
						{
							bitAccumulator |= fillOrderTable[stripData[inputPosition]] << bitsAvailable;
							inputPosition++;
							bitsAvailable += 8;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Peeks bitCount bits, looks the code up in modeTable and consumes only the code's own
		/// length.
		/// </summary>
		private bool Lookup8(out FaxTableEntry entry, int bitCount)
		{
			if (!NeedBits8(bitCount))
			{
				entry = default(FaxTableEntry);
				return false;
			}
			entry = FaxTableEntry.FromArray(modeTable, GetBits(bitCount));
			ClearBits(entry.width);
			return true;
		}

		/// <summary>
		/// As Lookup8, with isBlack choosing blackTable over whiteTable.
		/// </summary>
		private bool Lookup16(out FaxTableEntry entry, int bitCount, bool isBlack)
		{
			if (!NeedBits16(bitCount))
			{
				entry = default(FaxTableEntry);
				return false;
			}
			if (isBlack)
			{
				entry = FaxTableEntry.FromArray(blackTable, GetBits(bitCount));
			}
			else
			{
				entry = FaxTableEntry.FromArray(whiteTable, GetBits(bitCount));
			}
			ClearBits(entry.width);
			return true;
		}

		/// <summary>
		/// Synchronizes on an EOL. Unless one was already read, bits are skipped one by one until
		/// 11 zero bits lie ahead; then zero bytes are skipped, and the zeros up to and including
		/// the closing 1 bit are consumed. Returns false when input runs out.
		/// </summary>
		private bool SyncEol()
		{
			if (eolCount == 0)
			{
				do
				{
					if (!NeedBits16(11))
					{
						return false;
					}
					else if (GetBits(11) == 0)
					{
						break;
					}
					ClearBits(1);
				} while (true);
			}

			while (true)
			{
				if (!NeedBits8(8))
				{
					return false;
				}
				else if (GetBits(8) != 0)
				{
					break;
				}
				else
				{
					ClearBits(8);
				}
			}
			while (GetBits(1) == 0)
			{
				ClearBits(1);
			}
			ClearBits(1);
			eolCount = 0;
			return true;
		}

		private bool AllocateRunTables()
		{
			// Width is rounded up to a multiple of 32, for example 1730 to 1760. Two-dimensional
			// modes double it and split the table: current row at 0, reference row at
			// referenceRuns. Zero width or a size beyond int range returns false.
			bool na = compression == TiffCompression.CcittFax3 || compression == TiffCompression.CcittFax4;

			// Free old tables, if any
			runs = null;

			// Allocate max horizontal size table
			int maxRowLen = (width + 31) / 32 * 32;

			// Two-dimensional coding need more space
			if (na)
			{
				long cnt = (long)maxRowLen * 2;
				if (cnt > int.MaxValue)
				{
					return false;
				}
				maxRowLen = (Int32)cnt;
			}
			if (maxRowLen == 0 || maxRowLen * 2L > int.MaxValue)
			{
				return false;
			}
			runs = new int[2 * maxRowLen];
			currentRuns = 0;
			if (na)
			{
				referenceRuns = maxRowLen;
			}
			else
			{
				referenceRuns = -1;
			}

			if (compression == TiffCompression.CcittFax3)
			{
				rowDecoder = RowDecoder.Group3TwoDimensional;
			}

			if (na)
			{
				referenceLine = new byte[rowLength + 1]; // one extra byte for possible align
			}
			else
			{
				referenceLine = null;
			}

			return true;
		}

		/// <summary>
		/// One-dimensional Group 3: each row starts after an EOL. At end of input the partial row
		/// is padded to full width and still written before false is returned.
		/// </summary>
		private bool DecodeGroup3OneDimensional(byte[] buffer, int offset, int count)
		{
			thisRun = currentRuns;
			while (count > 0)
			{
				a0 = 0;
				runLength = 0;
				runIndex = thisRun;
				if (!SyncEol())
				{ // end of buffer reached, restore buffer state
					CleanupRuns("Fax3Decode1D");
					FillRuns(buffer, offset, runs, thisRun, runIndex, width);
					return false;
				}
				bool error = Expand1D("Fax3Decode1D");
				if (!error)
				{
					FillRuns(buffer, offset, runs, thisRun, runIndex, width);
					return false;
				}
				FillRuns(buffer, offset, runs, thisRun, runIndex, width);
				// Each row advances the output by the row stride rowLength; rowsDecoded counts
				// rows.
				offset += rowLength;
				count -= rowLength;
				rowsDecoded++;
			}

			return true;
		}

		/// <summary>
		/// Two-dimensional Group 3: after each EOL one tag bit chooses the row's coding, 1 for
		/// one-dimensional and 0 for two-dimensional against the reference row.
		/// </summary>
		private bool DecodeGroup3TwoDimensional(byte[] buffer, int offset, int count)
		{ 	// Check available input
			while (count > 0)
			{
				a0 = 0;
				runLength = 0;
				runIndex = currentRuns;
				thisRun = currentRuns;

				bool error = false;

				if (!SyncEol())
				{
					error = true;
				}
				if (!error && !NeedBits8(1))
				{
					error = true;
				}

				if (!error)
				{
					// Check start of EOL
					int bit = GetBits(1);
					ClearBits(1);

					referenceIndex = referenceRuns;
					// b1 starts as the first run of the reference row.
					int b1 = runs[referenceIndex];
					referenceIndex++;

					bool band = false;
					if (bit != 0)
					{
						band = Expand1D("Fax3Decode2D");
					}
					else
					{
						band = Expand2D("Fax3Decode2D", b1);
					}

					if (band)
					{
						FillRuns(buffer, offset, runs, thisRun, runIndex, width);
						// end of code
						StoreRun(0);
						// Swap so the row just written becomes the reference; the next row goes
						// into the other half.
						Swap(ref currentRuns, ref referenceRuns);

						offset += rowLength;
						count -= rowLength;
						rowsDecoded++;
					}
					else
					{
						FillRuns(buffer, offset, runs, thisRun, runIndex, width);
						return false;
					}
				}
				else
				{ // end of buffer reached, restore buffer state
					CleanupRuns("Fax3Decode2D");
					FillRuns(buffer, offset, runs, thisRun, runIndex, width);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Stores one run: the makeup length gathered in runLength plus the terminating
		/// length. Only the terminating part moves the position, since makeup codes already added
		/// theirs; makeup 64 and terminating 5 store 69. Runs past the row's half of the table are
		/// dropped.
		/// </summary>
		private void StoreRun(int length)
		{
			if (runIndex < thisRun + runs.Length / 2)
			{
				runs[runIndex] = runLength + length;
				runIndex++;
			}
			a0 += length;
			runLength = 0;
		}

		/// <summary>
		/// Completes a row so its runs total exactly the width. Trailing runs are
		/// removed while the total is too large; a short row gets a padding run in a first-of-pair
		/// slot, after a zero run if the count is odd. Width 1728 with three runs summing 1700
		/// gains 0 and 28.
		/// </summary>
		private void CleanupRuns(string module)
		{
			if (runLength != 0)
			{
				StoreRun(0);
			}

			if (a0 != width)
			{
				while (a0 > width && runIndex > thisRun)
				{
					runIndex--;
					a0 -= runs[runIndex];
				}
				if (a0 < width)
				{
					if (a0 < 0)
					{
						a0 = 0;
					}
					if (((runIndex - thisRun) & 0x1) != 0)
					{
						StoreRun(0);
					}
					StoreRun(width - a0);
				}
				else if (a0 > width)
				{
					// Nothing left to remove: the row becomes one full-width run and a zero run.
					StoreRun(width);
					StoreRun(0);
				}
			}
		}

		private void ReduceDatabase(string module)
		{
			CleanupRuns(module);
		}

		/// <summary>
		/// Decodes one row of one-dimensional runs, alternating between the two run tables. Kinds 9
		/// and 11, or 10 and 11 in the second table, are makeup lengths that accumulate; 7 and 8
		/// end a run. EOL sets eolCount so the next row skips the EOL search. An unknown code
		/// ends the row padded and returns true; false comes only when input runs out.
		/// </summary>
		private bool Expand1D(string module)
		{
			while (true)
			{
				FaxTableEntry S;

				if (!Lookup16(out S, 12,
									 false))
				{
					CleanupRuns(module);
					return false;
				}
				bool next = false;
				switch (S.state)
				{
					case 12:
						{   // EOL

							eolCount = 1;
							CleanupRuns(module);
							return true;
						}
					case 7:
						{
							StoreRun(S.param);
							next = true;
							break;
						}
					case 9:
					case 11:
						{
							a0 += S.param;
							runLength += S.param;
							break;
						}
					default:
						{ // Invalid mode code
							CleanupRuns(module);
							return true;
						}
				}
				if (next)
				{
					if (a0 >= width)
					{
						CleanupRuns(module);
						return true;
					}

					do
					{
						if (!Lookup16(out S, 13,
											 true))
						{
							CleanupRuns(module);
							return false;
						}
						next = false;
						switch (S.state)
						{
							case 12:
								{
									eolCount = 1;
									CleanupRuns(module);
									return true;
								}
							case 8:
								{
									StoreRun(S.param);
									next = true;
									break;
								}
							case 10:
							case 11:
								{
									a0 += S.param;
									runLength += S.param;
									break;
								}
							default:
								{ // Invalid mode code
									CleanupRuns(module);
									return true;
								}
						}
					} while (!next);

					if (a0 >= width)
					{
						CleanupRuns(module);
						return true;
					}
					// A pair of two zero-length runs adds nothing and is dropped.
					if (runs[runIndex - 1] == 0 && runs[runIndex - 2] == 0)
					{
						runIndex -= 2;
					}
				}
			}
		}

		/// <summary>
		/// Decodes one two-dimensional row; d tracks the reference position, starting at b1.
		/// Vertical modes end a run at d shifted by S.param. Returns false only when input runs
		/// out; otherwise the row is padded to width.
		/// </summary>
		private bool Expand2D(
			string module,
			int b1)
		{
			int d = b1;

			bool error = false;
			FaxTableEntry S;
			while (!error && a0 < width)
			{
				if (!Lookup8(out S, 7))
				{
					ReduceDatabase(module);
					return false;
				}
				switch (S.state)
				{
					case 1:
						{ // Pass mode
							// Pass mode: the stretch up to the end of the next reference run joins
							// the pending run without storing one, so the colour does not change.
							AdvanceB1(ref d);
							d += NextReferenceRun();
							runLength += d - a0;
							a0 = d;
							d += NextReferenceRun();
							break;
						}
					case 2:
						{ // Horiz mode
							bool next;
							// An odd run count means the next run is of the second kind, so the
							// 13-bit table is read first.
							if (((runIndex - thisRun) & 0x1) != 0)
							{
								do
								{
									if (!Lookup16(out S, 13,
										 true))
									{
										ReduceDatabase(module);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 8:
											{	// White Run Length
												StoreRun(S.param);
												next = true;
												break;
											}
										case 10:
										case 11:
											{   // Black Run Length
												a0 += S.param;
												runLength += S.param;
												break;
											}
										case 9:
										default:
											{
												error = true;
												break;
											}
									}
								} while (!next && !error);

								if (error)
								{
									break;
								}
								do
								{
									if (!Lookup16(out S, 12,
										 false))
									{
										ReduceDatabase(module);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 7:
											{   // White Run Length
												StoreRun(S.param);
												next = true;
												break;
											}
										case 9:
										case 11:
											{   // Black Run Length
												a0 += S.param;
												runLength += S.param;
												break;
											}
										default:
											{
												error = true;
												break;
											}
									}
								} while (!next && !error);

								if (error)
								{
									break;
								}
							}
							else
							{
								do
								{
									if (!Lookup16(out S, 12,
										 false))
									{
										ReduceDatabase(module);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 7:
											{   // White Run Length
												StoreRun(S.param);
												next = true;
												break;
											}
										case 9:
										case 11:
											{   // Black Run Length
												a0 += S.param;
												runLength += S.param;
												break;
											}
										default:
											{
												error = true;
												break;
											}
									}
								} while (!next && !error);

								if (error)
								{
									break;
								}
								do
								{
									if (!Lookup16(out S, 13,
										 true))
									{
										ReduceDatabase(module);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 8:
											{	// White Run Length
												StoreRun(S.param);
												next = true;
												break;
											}
										case 10:
										case 11:
											{   // Black Run Length
												a0 += S.param;
												runLength += S.param;
												break;
											}
										case 9:
										default:
											{
												error = true;
												break;
											}
									}
								} while (!next && !error);

								if (error)
								{
									break;
								}
							}
							AdvanceB1(ref d);
							break;
						}
					case 3:
						{  // V0
							AdvanceB1(ref d);
							StoreRun(d - a0);
							d += NextReferenceRun();
							break;
						}
					case 4:
						{ // VR1
							AdvanceB1(ref d);
							StoreRun(d - a0 + S.param);
							d += NextReferenceRun();
							break;
						}
					case 5:
						{ // VL1
							AdvanceB1(ref d);
							StoreRun(d - a0 - S.param);
							// A left shift can put b1 before the current reference run, so the
							// reference index steps back.
							d -= PreviousReferenceRun();
							break;
						}
					case 6:
						{ // End of buffer
							if (runIndex < thisRun + runs.Length / 2)
							{
								runs[runIndex++] = width - a0;
							}
							error = true;
							break;
						}
					case 12:
						{// EOL code
							if (runIndex < thisRun + runs.Length / 2)
							{
								runs[runIndex++] = width - a0;
							}

							// Four more bits after the EOL are consumed, and eolCount records
							// that the EOL was read.
							if (!NeedBits8(4))
							{
								ReduceDatabase(module);
								return false;
							}
							GetBits(4);
							ClearBits(4);
							eolCount = 1; // Have read EOL

							error = true;
							break;
						}
					default:
						{
							error = true;
							break;
						}
				}
			}

			if (!error && runLength != 0)
			{
				// Add pass code
				if (runLength + a0 < width)
				{
					if (!NeedBits8(1))
					{
						ReduceDatabase(module);
						return false;
					}
					if (GetBits(1) == 0)
					{
						error = true;
					}
					if (!error)
					{
						ClearBits(1);
					}
				}
				if (!error)
				{
					StoreRun(0);
				}
			}

			CleanupRuns(module);
			return true;
		}

		/// <summary>
		/// Group 4: no EOLs; each row is coded two-dimensionally against the previous one, the
		/// first against the seeded full-width row. An EOL inside the data counts as failure; the
		/// partial row is still written.
		/// </summary>
		private bool DecodeGroup4(
			byte[] buffer,
			int offset,
			int count)
		{ 	// Check available input
			while (count > 0)
			{
				a0 = 0;
				runLength = 0;
				thisRun = currentRuns;
				runIndex = currentRuns;

				referenceIndex = referenceRuns;
				int b1 = runs[referenceIndex];
				referenceIndex++;
				bool band = Expand2D("Fax4Decode", b1);
				if (band && eolCount != 0)
				{
					band = false;
				}

				if (band)
				{

					FillRuns(buffer, offset, runs, thisRun, runIndex, width);
					// end of code
					StoreRun(0);
					Swap(ref currentRuns, ref referenceRuns);

					offset += rowLength;
					count -= rowLength;
					rowsDecoded++;
				}
				else
				{
					NeedBits16(13);
					ClearBits(13);

					FillRuns(buffer, offset, runs, thisRun, runIndex, width);
					return false;
				}

			}
			return true;
		}

		private static readonly int[] modeTable;

		private static readonly int[] whiteTable;

		private static readonly int[] blackTable;

		private static readonly byte[] leadingBitMasks;

		private static readonly byte[] bitReverseTable;

		private static readonly byte[] noBitReverseTable;

		/// <summary>
		/// Builds the lookup tables from the code words of ITU-T T.4, which T.6 shares, each written
		/// with its first bit leftmost. Bits are read from the low end, so a code of n bits fills
		/// every entry whose low n bits hold the code reversed; 0001 (pass) fills entries 8, 24,
		/// 40 and so on. Kinds as the decoders read them: 1 pass, 2 horizontal, 3 V0, 4 VR, 5 VL,
		/// 6 extension, 7 and 8 white and black terminating, 9 and 10 white and black makeup, 11
		/// the extended makeup both colours share, 12 EOL; 0 is no code.
		/// </summary>
		static TiffCcittDecoder()
		{
			modeTable = new int[128 * 3];
			whiteTable = new int[4096 * 3];
			blackTable = new int[8192 * 3];
			string extended =
				"00000001000 00000001100 00000001101 000000010010 000000010011 000000010100 000000010101 " +
				"000000010110 000000010111 000000011100 000000011101 000000011110 000000011111";

			FillCodes(modeTable, 1, 0, 0, "0001");
			FillCodes(modeTable, 2, 0, 0, "001");
			FillCodes(modeTable, 3, 0, 0, "1");
			FillCodes(modeTable, 4, 1, 1, "011 000011 0000011");
			FillCodes(modeTable, 5, 1, 1, "010 000010 0000010");
			FillCodes(modeTable, 6, 0, 0, "0000001");
			FillCodes(modeTable, 12, 0, 0, "0000000");
			FillCodes(whiteTable, 7, 0, 1,
				"00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 " +
				"110100 110101 101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 " +
				"0101011 0010011 0100100 0011000 00000010 00000011 00011010 00011011 00010010 00010011 " +
				"00010100 00010101 00010110 00010111 00101000 00101001 00101010 00101011 00101100 " +
				"00101101 00000100 00000101 00001010 00001011 01010010 01010011 01010100 01010101 " +
				"00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 " +
				"00110011 00110100");
			FillCodes(whiteTable, 9, 64, 64,
				"11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 " +
				"011001100 011001101 011010010 011010011 011010100 011010101 011010110 011010111 " +
				"011011000 011011001 011011010 011011011 010011000 010011001 010011010 011000 010011011");
			FillCodes(whiteTable, 11, 1792, 64, extended);
			FillCodes(whiteTable, 12, 0, 0, "00000000000");
			FillCodes(blackTable, 8, 0, 1,
				"0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 " +
				"00000111 000011000 0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 " +
				"00000110111 00000101000 00000010111 00000011000 000011001010 000011001011 000011001100 " +
				"000011001101 000001101000 000001101001 000001101010 000001101011 000011010010 " +
				"000011010011 000011010100 000011010101 000011010110 000011010111 000001101100 " +
				"000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 " +
				"000001010111 000001100100 000001100101 000001010010 000001010011 000000100100 " +
				"000000110111 000000111000 000000100111 000000101000 000001011000 000001011001 " +
				"000000101011 000000101100 000001011010 000001100110 000001100111");
			FillCodes(blackTable, 10, 64, 64,
				"0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 " +
				"0000001101100 0000001101101 0000001001010 0000001001011 0000001001100 0000001001101 " +
				"0000001110010 0000001110011 0000001110100 0000001110101 0000001110110 0000001110111 " +
				"0000001010010 0000001010011 0000001010100 0000001010101 0000001011010 0000001011011 " +
				"0000001100100 0000001100101");
			FillCodes(blackTable, 11, 1792, 64, extended);
			FillCodes(blackTable, 12, 0, 0, "00000000000");

			// leadingBitMasks[n] has the n leading bits set; bitReverseTable reverses the bits of a byte for
			// fill order 1, noBitReverseTable keeps them for fill order 2.
			leadingBitMasks = new byte[9];
			bitReverseTable = new byte[256];
			noBitReverseTable = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				noBitReverseTable[i] = (byte)i;
				for (int bit = 0; bit < 8; bit++)
				{
					bitReverseTable[i] |= (byte)((i >> bit & 1) << (7 - bit));
				}
				if (i < leadingBitMasks.Length)
				{
					leadingBitMasks[i] = (byte)(0xFF00 >> i);
				}
			}
		}

		/// <summary>
		/// Enters each code of the space-separated list with its kind and run; the run starts at
		/// run and grows by step from one code to the next.
		/// </summary>
		private static void FillCodes(int[] table, int kind, int run, int step, string codes)
		{
			foreach (string code in codes.Split(' '))
			{
				int reversed = 0;
				for (int i = 0; i < code.Length; i++)
				{
					reversed |= (code[i] - '0') << i;
				}
				for (int entry = reversed; entry < table.Length / 3; entry += 1 << code.Length)
				{
					table[entry * 3] = kind;
					table[entry * 3 + 1] = code.Length;
					table[entry * 3 + 2] = run;
				}
				run += step;
			}
		}
	}
}
