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
					uriMap = strips[newChunk];
					syncObjectID = 0;
					activeTimer = uriMap.Length;
					AllocateRunTables();
					ShowBuilder(0);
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
		internal bool ShowBuilder(short activeContainer)
		{
			url = 0;
			versionLength = 0;

			optionsLength = 0;
			outputToken = fillOrder == 1 ? lastVariable : linePosition;

			// A negative dataAvailable means one-dimensional coding with no reference row.
			if (dataAvailable >= 0)
			{
				nextOptions[dataAvailable] = width;
				nextOptions[dataAvailable + 1] = 0;
			}
			firstUrl = 0;

			return true;
		}

		internal bool DecodeRows(byte[] activeContainer, int node, int pathID, short previousAddress)
		{
			// Chooses the one-dimensional Group 3, two-dimensional Group 3 or Group 4 decoder; any
			// other mode decodes nothing and returns false.
			switch (compression)
			{
				case TiffCompression.CcittRle:
					{
						return DecodeGroup3OneDimensional(activeContainer, node, pathID);
					}
				case TiffCompression.CcittFax3:
					{
						return (DecodeGroup3TwoDimensional(activeContainer, node, pathID));
					}
				case TiffCompression.CcittFax4:
					{
						return (DecodeGroup4(activeContainer, node, pathID));
					}
				default:
					{
						return false;
					}
			}
		}

		internal bool DisconnectRegistry(byte[] activeContainer, int node, int pathID, short previousAddress)
		{
			return (DecodeRows(activeContainer, node, pathID, previousAddress));
		}

		internal bool AllocateLine(byte[] activeContainer, int node, int pathID, short previousAddress)
		{
			return (DecodeRows(activeContainer, node, pathID, previousAddress));
		}

		/// <summary>
		/// Moves the reference position forward a pair of runs at a time until it lies past the
		/// current position or reaches the width. Nothing moves before the current row has its
		/// first run, and reads stay inside the reference row's half of the table.
		/// </summary>
		private void AddIcon(ref int activeContainer)
		{
			while ((reasonToken != rootWrapper) && (activeContainer <= cancelDisposed) && (activeContainer < width)
				&& (urlCache >= dataAvailable) && (urlCache + 1 < dataAvailable + nextOptions.Length / 2))
			{
				activeContainer += nextOptions[urlCache++] + nextOptions[urlCache++];
			}
		}

		/// <summary>
		/// Returns the next reference run, or 0 once the index leaves the reference row.
		/// </summary>
		private int NextReferenceRun()
		{
			if (urlCache >= dataAvailable && urlCache < dataAvailable + nextOptions.Length / 2)
			{
				return nextOptions[urlCache++];
			}
			return 0;
		}

		/// <summary>
		/// Steps back one reference run; 0 when already at the row start.
		/// </summary>
		private int PreviousReferenceRun()
		{
			if (urlCache > dataAvailable && urlCache <= dataAvailable + nextOptions.Length / 2)
			{
				return nextOptions[--urlCache];
			}
			return 0;
		}

		/// <summary>
		/// Swapping the two row offsets makes the row just decoded the reference for the next one
		/// without copying runs.
		/// </summary>
		private static void ListActivator(
			ref int activeContainer,
			ref int node)
		{
			int tmp = activeContainer;
			activeContainer = node;
			node = tmp;
		}

		private static bool DeleteActivator(int activeContainer)
		{
			return activeContainer % 4 == 0;
		}

		private static bool ConnectNode(int activeContainer)
		{
			return activeContainer % 2 == 0;
		}

		/// <summary>
		/// Fills 1 to 7 bytes with the value and advances pathID; any other count does nothing, so
		/// callers pass only a leftover below 8.
		/// </summary>
		private static void LoadIcon(int activeContainer, byte[] node, ref int pathID, byte previousAddress)
		{
			// check length count
			if (activeContainer <= 0x07 && activeContainer > 0)
			{
				for (int i = activeContainer; i > 0; i--)
				{
					node[pathID + i - 1] = previousAddress;
				}
				pathID += activeContainer;
			}
		}

		/// <summary>
		/// Paints a row of runs into the bitmap at byte offset node, most significant bit first.
		/// The first run of each pair clears bits, the second sets them, and the total is kept
		/// within the width lockInstance.
		/// </summary>
		private static void QuoteDeployment(
			byte[] activeContainer,
			int node,
			int[] pathID,
			int previousAddress,
			int previousReason,
			int lockInstance)
		{
			// check parity
			if ((previousReason - previousAddress & 0x1) != 0)
			{
				// Add missing element
				if (previousReason < previousAddress + pathID.Length / 2 && previousReason < pathID.Length)
				{
					// An odd run count is made even by adding a zero run when there is room,
					// otherwise by dropping the last run, so the pair loop never reads past the
					// list.
					pathID[previousReason] = 0;
					previousReason++;
				}
				else
				{
					previousReason--;
				}
			}

			int i = 0;

			for (; previousAddress < previousReason; previousAddress += 2)
			{ //for each vlc code
				int count = pathID[previousAddress];
				// The unsigned compare also catches negative counts. A run ending past the width
				// is cut; with width 1728 and 1700 bits done, a run of 40 becomes 28.
				if ((uint)(i + count) > (uint)lockInstance || (uint)count > (uint)lockInstance)
				{
					pathID[previousAddress] = lockInstance - i;
					count = pathID[previousAddress];
				}
				if (count != 0x0)
				{
					// Byte and bit of the run start; bit position 11 gives byte node+1, shift 3.
					int off = node + (i >> 3);
					int sft = i & 0x7;

					if (count > 8 - sft)
					{
						if (sft != 0)
						{
							// Keeps the sft leading bits that belong to earlier runs; with shift 3
							// the mask is 0xE0.
							activeContainer[off] &= (byte)(0xFF << (8 - sft));
							off++;
							count -= 8 - sft;
						}

						int len = count >> 3;
						if (len != 0)
						{
							// Eight or more whole bytes: fill singly up to a 4-aligned offset,
							// then in groups of four, leaving at most 3 for LoadIcon. Fewer than 8
							// go straight to LoadIcon.
							if (len / 0x04 > 0x01)
							{
								// Align 4
								for (; len != 0 && !DeleteActivator(off); off++, len--)
								{
									activeContainer[off] = 0x00;
								}
								int len2 = len - (len % 4);
								len -= len2;
								len2 += off;

								while (off < len2)
								{
									activeContainer[off] = 0x00;
									off++;
								}
							}
							LoadIcon(len, activeContainer, ref off, 0x00);
							count &= 0x07;
						}
						if (count != 0)
						{
							// Clears the leading count bits of the last byte; a count of 3 uses
							// mask 0x1F.
							activeContainer[off] &= (byte)(0xFF >> count);
						}
					}
					else
					{
						// The run fits inside the current byte, so one pathMap mask shifted to the
						// bit position covers it.
						activeContainer[off] &= (byte)~(pathMap[count] >> sft);
					}
					// Advances by the stored, possibly clamped, run length.
					i += pathID[previousAddress];
				}
				count = pathID[previousAddress + 1];
				if ((uint)(i + count) > (uint)lockInstance || (uint)count > (uint)lockInstance)
				{
					pathID[previousAddress + 1] = lockInstance - i;
					count = pathID[previousAddress + 1];
				}
				if (count != 0x0)
				{
					int off = node + (i >> 3);
					int sft = i & 0x7;
					if (count > 8 - sft)
					{
						if (sft != 0)
						{
							activeContainer[off] |= (byte)(0xFF >> sft);
							off++;
							count -= 8 - sft;
						}

						int len = count >> 3;
						if (len != 0)
						{
							if (len / 0x04 > 0x01)
							{
								// Align 4
								for (; len != 0 && !DeleteActivator(off); off++, len--)
								{
									activeContainer[off] = 0xFF;
								}
								int len2 = len - (len % 4);
								len -= len2;
								len2 += off;

								while (off < len2)
								{
									activeContainer[off] = 0xFF;
									off++;
								}
							}
							LoadIcon(len, activeContainer, ref off, 0xFF);
							count &= 0x07;
						}
						if (count != 0)
						{
							// Sets the leading count bits: for a count of 3, 0xFF00 >> 3 is
							// 0x1FE0, whose low byte 0xE0 is kept.
							activeContainer[off] |= (byte)(0xFF00 >> count);
						}
					}
					else
					{
						activeContainer[off] |= (byte)(pathMap[count] >> sft);
					}
					i += pathID[previousAddress + 1];
				}
			}
		}

		/// <summary>
		/// True once every input byte of the chunk has been loaded.
		/// </summary>
		private bool PrintSymbol()
		{
			return syncObjectID >= activeTimer;
		}

		/// <summary>
		/// Bits are taken from the low end of versionLength; url counts how many are buffered.
		/// </summary>
		private int SortFile(int activeContainer)
		{
			return versionLength & ((1 << activeContainer) - 1);
		}

		private void FindProject(int activeContainer)
		{
			url -= activeContainer;
			versionLength >>= activeContainer;
		}

		/// <summary>
		/// Ensures activeContainer bits are buffered, loading at most one byte, so requests must be
		/// 8 or fewer. At end of input the missing bits read as zero; it fails only when no bit is
		/// left at all.
		/// </summary>
		private bool GenerateActivator(int activeContainer)
		{
			if (url < activeContainer)
			{
				if (PrintSymbol())
				{
					if (url == 0)
					{
						return false;
					}
					url = activeContainer;
				}
				else
				{
					versionLength |= outputToken[uriMap[syncObjectID]] << url;
					syncObjectID++;
					url += 8;
				}
			}

			return true;
		}

		/// <summary>
		/// Like GenerateActivator but loads up to two bytes, for the 11- to 13-bit lookups.
		/// </summary>
		private bool AttachOutline(int activeContainer)
		{
			if (url < activeContainer)
			{
				if (PrintSymbol())
				{
					if (url == 0)
					{
						return false;
					}
					url = activeContainer;
				}
				else
				{
					versionLength |= outputToken[uriMap[syncObjectID]] << url;
					syncObjectID++;
					url += 8;

					if (url < activeContainer)
					{
						if (PrintSymbol())
						{
							url = activeContainer;
						}
						else
						{
							versionLength |= outputToken[uriMap[syncObjectID]] << url;
							syncObjectID++;
							url += 8;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Peeks node bits, looks the code up in windowPosition and consumes only the code's own
		/// length.
		/// </summary>
		private bool EnableSymbol(out FaxTableEntry activeContainer, int node)
		{
			if (!GenerateActivator(node))
			{
				activeContainer = default(FaxTableEntry);
				return false;
			}
			activeContainer = FaxTableEntry.FromArray(windowPosition, SortFile(node));
			FindProject(activeContainer.width);
			return true;
		}

		/// <summary>
		/// As EnableSymbol, with pathID choosing propStoreID over activeNames.
		/// </summary>
		private bool ToggleDockingPane(out FaxTableEntry activeContainer, int node, bool pathID)
		{
			if (!AttachOutline(node))
			{
				activeContainer = default(FaxTableEntry);
				return false;
			}
			if (pathID)
			{
				activeContainer = FaxTableEntry.FromArray(propStoreID, SortFile(node));
			}
			else
			{
				activeContainer = FaxTableEntry.FromArray(activeNames, SortFile(node));
			}
			FindProject(activeContainer.width);
			return true;
		}

		/// <summary>
		/// Synchronizes on an EOL. Unless one was already read, bits are skipped one by one until
		/// 11 zero bits lie ahead; then zero bytes are skipped, and the zeros up to and including
		/// the closing 1 bit are consumed. Returns false when input runs out.
		/// </summary>
		private bool CloneComponent()
		{
			if (optionsLength == 0)
			{
				do
				{
					if (!AttachOutline(11))
					{
						return false;
					}
					else if (SortFile(11) == 0)
					{
						break;
					}
					FindProject(1);
				} while (true);
			}

			while (true)
			{
				if (!GenerateActivator(8))
				{
					return false;
				}
				else if (SortFile(8) != 0)
				{
					break;
				}
				else
				{
					FindProject(8);
				}
			}
			while (SortFile(1) == 0)
			{
				FindProject(1);
			}
			FindProject(1);
			optionsLength = 0;
			return true;
		}

		private bool AllocateRunTables()
		{
			// Width is rounded up to a multiple of 32, for example 1730 to 1760. Two-dimensional
			// modes double it and split the table: current row at 0, reference row at
			// dataAvailable. Zero width or a size beyond int range returns false.
			bool na = compression == TiffCompression.CcittFax3 || compression == TiffCompression.CcittFax4;

			// Free old tables, if any
			nextOptions = null;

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
			nextOptions = new int[2 * maxRowLen];
			urlLength = 0;
			if (na)
			{
				dataAvailable = maxRowLen;
			}
			else
			{
				dataAvailable = -1;
			}

			if (compression == TiffCompression.CcittFax3)
			{
				lineEnabled = RowDecoder.Group3TwoDimensional;
			}

			if (na)
			{
				cancelList = new byte[rowLength + 1]; // one extra byte for possible align
			}
			else
			{
				cancelList = null;
			}

			return true;
		}

		/// <summary>
		/// One-dimensional Group 3: each row starts after an EOL. At end of input the partial row
		/// is padded to full width and still written before false is returned.
		/// </summary>
		private bool DecodeGroup3OneDimensional(byte[] activeContainer, int node, int pathID)
		{
			rootWrapper = urlLength;
			while (pathID > 0)
			{
				cancelDisposed = 0;
				variableEnabled = 0;
				reasonToken = rootWrapper;
				if (!CloneComponent())
				{ // end of buffer reached, restore buffer state
					DeployNetwork("Fax3Decode1D");
					QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
					return false;
				}
				bool error = SelectBuilder("Fax3Decode1D");
				if (!error)
				{
					QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
					return false;
				}
				QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
				// Each row advances the output by the row stride rowLength; firstUrl counts
				// rows.
				node += rowLength;
				pathID -= rowLength;
				firstUrl++;
			}

			return true;
		}

		/// <summary>
		/// Two-dimensional Group 3: after each EOL one tag bit chooses the row's coding, 1 for
		/// one-dimensional and 0 for two-dimensional against the reference row.
		/// </summary>
		private bool DecodeGroup3TwoDimensional(byte[] activeContainer, int node, int pathID)
		{ 	// Check available input
			while (pathID > 0)
			{
				cancelDisposed = 0;
				variableEnabled = 0;
				reasonToken = urlLength;
				rootWrapper = urlLength;

				bool error = false;

				if (!CloneComponent())
				{
					error = true;
				}
				if (!error && !GenerateActivator(1))
				{
					error = true;
				}

				if (!error)
				{
					// Check start of EOL
					int bit = SortFile(1);
					FindProject(1);

					urlCache = dataAvailable;
					// b1 starts as the first run of the reference row.
					int b1 = nextOptions[urlCache];
					urlCache++;

					bool band = false;
					if (bit != 0)
					{
						band = SelectBuilder("Fax3Decode2D");
					}
					else
					{
						band = ClearAssembly("Fax3Decode2D", b1);
					}

					if (band)
					{
						QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
						// end of code
						GenerateOptions(0);
						// Swap so the row just written becomes the reference; the next row goes
						// into the other half.
						ListActivator(ref urlLength, ref dataAvailable);

						node += rowLength;
						pathID -= rowLength;
						firstUrl++;
					}
					else
					{
						QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
						return false;
					}
				}
				else
				{ // end of buffer reached, restore buffer state
					DeployNetwork("Fax3Decode2D");
					QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Stores one run: the makeup length gathered in variableEnabled plus the terminating
		/// length. Only the terminating part moves the position, since makeup codes already added
		/// theirs; makeup 64 and terminating 5 store 69. Runs past the row's half of the table are
		/// dropped.
		/// </summary>
		private void GenerateOptions(int activeContainer)
		{
			if (reasonToken < rootWrapper + nextOptions.Length / 2)
			{
				nextOptions[reasonToken] = variableEnabled + activeContainer;
				reasonToken++;
			}
			cancelDisposed += activeContainer;
			variableEnabled = 0;
		}

		/// <summary>
		/// Completes a row so its runs total exactly the width. Trailing runs are
		/// removed while the total is too large; a short row gets a padding run in a first-of-pair
		/// slot, after a zero run if the count is odd. Width 1728 with three runs summing 1700
		/// gains 0 and 28.
		/// </summary>
		private void DeployNetwork(string activeContainer)
		{
			if (variableEnabled != 0)
			{
				GenerateOptions(0);
			}

			if (cancelDisposed != width)
			{
				while (cancelDisposed > width && reasonToken > rootWrapper)
				{
					reasonToken--;
					cancelDisposed -= nextOptions[reasonToken];
				}
				if (cancelDisposed < width)
				{
					if (cancelDisposed < 0)
					{
						cancelDisposed = 0;
					}
					if (((reasonToken - rootWrapper) & 0x1) != 0)
					{
						GenerateOptions(0);
					}
					GenerateOptions(width - cancelDisposed);
				}
				else if (cancelDisposed > width)
				{
					// Nothing left to remove: the row becomes one full-width run and a zero run.
					GenerateOptions(width);
					GenerateOptions(0);
				}
			}
		}

		private void ReduceDatabase(string activeContainer)
		{
			DeployNetwork(activeContainer);
		}

		/// <summary>
		/// Decodes one row of one-dimensional runs, alternating between the two run tables. Kinds 9
		/// and 11, or 10 and 11 in the second table, are makeup lengths that accumulate; 7 and 8
		/// end a run. EOL sets optionsLength so the next row skips the EOL search. An unknown code
		/// ends the row padded and returns true; false comes only when input runs out.
		/// </summary>
		private bool SelectBuilder(string activeContainer)
		{
			while (true)
			{
				FaxTableEntry S;

				if (!ToggleDockingPane(out S, 12,
									 false))
				{
					DeployNetwork(activeContainer);
					return false;
				}
				bool next = false;
				switch (S.state)
				{
					case 12:
						{   // EOL

							optionsLength = 1;
							DeployNetwork(activeContainer);
							return true;
						}
					case 7:
						{
							GenerateOptions(S.param);
							next = true;
							break;
						}
					case 9:
					case 11:
						{
							cancelDisposed += S.param;
							variableEnabled += S.param;
							break;
						}
					default:
						{ // Invalid mode code
							DeployNetwork(activeContainer);
							return true;
						}
				}
				if (next)
				{
					if (cancelDisposed >= width)
					{
						DeployNetwork(activeContainer);
						return true;
					}

					do
					{
						if (!ToggleDockingPane(out S, 13,
											 true))
						{
							DeployNetwork(activeContainer);
							return false;
						}
						next = false;
						switch (S.state)
						{
							case 12:
								{
									optionsLength = 1;
									DeployNetwork(activeContainer);
									return true;
								}
							case 8:
								{
									GenerateOptions(S.param);
									next = true;
									break;
								}
							case 10:
							case 11:
								{
									cancelDisposed += S.param;
									variableEnabled += S.param;
									break;
								}
							default:
								{ // Invalid mode code
									DeployNetwork(activeContainer);
									return true;
								}
						}
					} while (!next);

					if (cancelDisposed >= width)
					{
						DeployNetwork(activeContainer);
						return true;
					}
					// A pair of two zero-length runs adds nothing and is dropped.
					if (nextOptions[reasonToken - 1] == 0 && nextOptions[reasonToken - 2] == 0)
					{
						reasonToken -= 2;
					}
				}
			}
		}

		/// <summary>
		/// Decodes one two-dimensional row; d tracks the reference position, starting at node.
		/// Vertical modes end a run at d shifted by S.pathID. Returns false only when input runs
		/// out; otherwise the row is padded to width.
		/// </summary>
		private bool ClearAssembly(
			string activeContainer,
			int node)
		{
			int d = node;

			bool error = false;
			FaxTableEntry S;
			while (!error && cancelDisposed < width)
			{
				if (!EnableSymbol(out S, 7))
				{
					ReduceDatabase(activeContainer);
					return false;
				}
				switch (S.state)
				{
					case 1:
						{ // Pass mode
							// Pass mode: the stretch up to the end of the next reference run joins
							// the pending run without storing one, so the colour does not change.
							AddIcon(ref d);
							d += NextReferenceRun();
							variableEnabled += d - cancelDisposed;
							cancelDisposed = d;
							d += NextReferenceRun();
							break;
						}
					case 2:
						{ // Horiz mode
							bool next;
							// An odd run count means the next run is of the second kind, so the
							// 13-bit table is read first.
							if (((reasonToken - rootWrapper) & 0x1) != 0)
							{
								do
								{
									if (!ToggleDockingPane(out S, 13,
										 true))
									{
										ReduceDatabase(activeContainer);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 8:
											{	// White Run Length
												GenerateOptions(S.param);
												next = true;
												break;
											}
										case 10:
										case 11:
											{   // Black Run Length
												cancelDisposed += S.param;
												variableEnabled += S.param;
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
									if (!ToggleDockingPane(out S, 12,
										 false))
									{
										ReduceDatabase(activeContainer);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 7:
											{   // White Run Length
												GenerateOptions(S.param);
												next = true;
												break;
											}
										case 9:
										case 11:
											{   // Black Run Length
												cancelDisposed += S.param;
												variableEnabled += S.param;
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
									if (!ToggleDockingPane(out S, 12,
										 false))
									{
										ReduceDatabase(activeContainer);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 7:
											{   // White Run Length
												GenerateOptions(S.param);
												next = true;
												break;
											}
										case 9:
										case 11:
											{   // Black Run Length
												cancelDisposed += S.param;
												variableEnabled += S.param;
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
									if (!ToggleDockingPane(out S, 13,
										 true))
									{
										ReduceDatabase(activeContainer);
										return false;
									}
									next = false;
									switch (S.state)
									{
										case 8:
											{	// White Run Length
												GenerateOptions(S.param);
												next = true;
												break;
											}
										case 10:
										case 11:
											{   // Black Run Length
												cancelDisposed += S.param;
												variableEnabled += S.param;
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
							AddIcon(ref d);
							break;
						}
					case 3:
						{  // V0
							AddIcon(ref d);
							GenerateOptions(d - cancelDisposed);
							d += NextReferenceRun();
							break;
						}
					case 4:
						{ // VR1
							AddIcon(ref d);
							GenerateOptions(d - cancelDisposed + S.param);
							d += NextReferenceRun();
							break;
						}
					case 5:
						{ // VL1
							AddIcon(ref d);
							GenerateOptions(d - cancelDisposed - S.param);
							// A left shift can put b1 before the current reference run, so the
							// reference index steps back.
							d -= PreviousReferenceRun();
							break;
						}
					case 6:
						{ // End of buffer
							if (reasonToken < rootWrapper + nextOptions.Length / 2)
							{
								nextOptions[reasonToken++] = width - cancelDisposed;
							}
							error = true;
							break;
						}
					case 12:
						{// EOL code
							if (reasonToken < rootWrapper + nextOptions.Length / 2)
							{
								nextOptions[reasonToken++] = width - cancelDisposed;
							}

							// Four more bits after the EOL are consumed, and optionsLength records
							// that the EOL was read.
							if (!GenerateActivator(4))
							{
								ReduceDatabase(activeContainer);
								return false;
							}
							SortFile(4);
							FindProject(4);
							optionsLength = 1; // Have read EOL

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

			if (!error && variableEnabled != 0)
			{
				// Add pass code
				if (variableEnabled + cancelDisposed < width)
				{
					if (!GenerateActivator(1))
					{
						ReduceDatabase(activeContainer);
						return false;
					}
					if (SortFile(1) == 0)
					{
						error = true;
					}
					if (!error)
					{
						FindProject(1);
					}
				}
				if (!error)
				{
					GenerateOptions(0);
				}
			}

			DeployNetwork(activeContainer);
			return true;
		}

		/// <summary>
		/// Group 4: no EOLs; each row is coded two-dimensionally against the previous one, the
		/// first against the seeded full-width row. An EOL inside the data counts as failure; the
		/// partial row is still written.
		/// </summary>
		private bool DecodeGroup4(
			byte[] activeContainer,
			int node,
			int pathID)
		{ 	// Check available input
			while (pathID > 0)
			{
				cancelDisposed = 0;
				variableEnabled = 0;
				rootWrapper = urlLength;
				reasonToken = urlLength;

				urlCache = dataAvailable;
				int b1 = nextOptions[urlCache];
				urlCache++;
				bool band = ClearAssembly("Fax4Decode", b1);
				if (band && optionsLength != 0)
				{
					band = false;
				}

				if (band)
				{

					QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
					// end of code
					GenerateOptions(0);
					ListActivator(ref urlLength, ref dataAvailable);

					node += rowLength;
					pathID -= rowLength;
					firstUrl++;
				}
				else
				{
					AttachOutline(13);
					FindProject(13);

					QuoteDeployment(activeContainer, node, nextOptions, rootWrapper, reasonToken, width);
					return false;
				}

			}
			return true;
		}

		private static readonly int[] windowPosition;

		private static readonly int[] activeNames;

		private static readonly int[] propStoreID;

		private static readonly byte[] pathMap;

		private static readonly byte[] lastVariable;

		private static readonly byte[] linePosition;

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
			windowPosition = new int[128 * 3];
			activeNames = new int[4096 * 3];
			propStoreID = new int[8192 * 3];
			string extended =
				"00000001000 00000001100 00000001101 000000010010 000000010011 000000010100 000000010101 " +
				"000000010110 000000010111 000000011100 000000011101 000000011110 000000011111";

			FillCodes(windowPosition, 1, 0, 0, "0001");
			FillCodes(windowPosition, 2, 0, 0, "001");
			FillCodes(windowPosition, 3, 0, 0, "1");
			FillCodes(windowPosition, 4, 1, 1, "011 000011 0000011");
			FillCodes(windowPosition, 5, 1, 1, "010 000010 0000010");
			FillCodes(windowPosition, 6, 0, 0, "0000001");
			FillCodes(windowPosition, 12, 0, 0, "0000000");
			FillCodes(activeNames, 7, 0, 1,
				"00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 " +
				"110100 110101 101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 " +
				"0101011 0010011 0100100 0011000 00000010 00000011 00011010 00011011 00010010 00010011 " +
				"00010100 00010101 00010110 00010111 00101000 00101001 00101010 00101011 00101100 " +
				"00101101 00000100 00000101 00001010 00001011 01010010 01010011 01010100 01010101 " +
				"00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 " +
				"00110011 00110100");
			FillCodes(activeNames, 9, 64, 64,
				"11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 " +
				"011001100 011001101 011010010 011010011 011010100 011010101 011010110 011010111 " +
				"011011000 011011001 011011010 011011011 010011000 010011001 010011010 011000 010011011");
			FillCodes(activeNames, 11, 1792, 64, extended);
			FillCodes(activeNames, 12, 0, 0, "00000000000");
			FillCodes(propStoreID, 8, 0, 1,
				"0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 " +
				"00000111 000011000 0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 " +
				"00000110111 00000101000 00000010111 00000011000 000011001010 000011001011 000011001100 " +
				"000011001101 000001101000 000001101001 000001101010 000001101011 000011010010 " +
				"000011010011 000011010100 000011010101 000011010110 000011010111 000001101100 " +
				"000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 " +
				"000001010111 000001100100 000001100101 000001010010 000001010011 000000100100 " +
				"000000110111 000000111000 000000100111 000000101000 000001011000 000001011001 " +
				"000000101011 000000101100 000001011010 000001100110 000001100111");
			FillCodes(propStoreID, 10, 64, 64,
				"0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 " +
				"0000001101100 0000001101101 0000001001010 0000001001011 0000001001100 0000001001101 " +
				"0000001110010 0000001110011 0000001110100 0000001110101 0000001110110 0000001110111 " +
				"0000001010010 0000001010011 0000001010100 0000001010101 0000001011010 0000001011011 " +
				"0000001100100 0000001100101");
			FillCodes(propStoreID, 11, 1792, 64, extended);
			FillCodes(propStoreID, 12, 0, 0, "00000000000");

			// pathMap[n] has the n leading bits set; lastVariable reverses the bits of a byte for
			// fill order 1, linePosition keeps them for fill order 2.
			pathMap = new byte[9];
			lastVariable = new byte[256];
			linePosition = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				linePosition[i] = (byte)i;
				for (int bit = 0; bit < 8; bit++)
				{
					lastVariable[i] |= (byte)((i >> bit & 1) << (7 - bit));
				}
				if (i < pathMap.Length)
				{
					pathMap[i] = (byte)(0xFF00 >> i);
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
