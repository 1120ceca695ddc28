/*
 * Rewrites a page or form content stream while redacting it. Each parsed operator reaches
 * HandleOperator. Most operators are copied byte for byte from the source into OutputStream.
 * Text-showing operators are written again as TJ arrays, with covered glyphs replaced by spacing.
 * A Do of an image or form XObject first edits that XObject in place and then writes the Do again.
 * The areas and their type flags come from a RedactionProcessContext set as Context before
 * parsing. Forms are handled by a nested rewriter that shares the list of forms being processed.
 */
namespace Mivoza.Pdf.Pcl
{
	using System;
	using System.Collections.Generic;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Core.Encodings;
	using Mivoza.Pdf.Core.Filters;
	using Mivoza.Pdf.Content;
	using Mivoza.Pdf.Graphics;
	using Mivoza.Pdf.Graphics.Operators;
	using Mivoza.Pdf.Imaging;

	using Mivoza.Pdf.Redaction;

	/// <summary>
	/// Each instance writes to its own OutputStream, which the caller reads once parsing is done.
	/// </summary>
	internal class RedactionContentRewriter : ColoredTextFragmentParser
	{
		#region Private Fields

		private PdfContentStreamOperatorType lastOperator;
		private byte[] copyBuffer;
		private PdfBlockStream outputStream;
		/// <summary>
		/// Forms currently being rewritten, innermost last. RedactForm hands this same list
		/// instance to each nested rewriter, so a form met again through its own content is
		/// skipped.
		/// </summary>
		private List<PdfCosStream> activeForms;
		#endregion

		#region Constructors and Destructor

		internal RedactionContentRewriter()
		{
			outputStream = new PdfBlockStream();
			copyBuffer = new byte[16384];
			activeForms = new List<PdfCosStream>();
		}

		internal RedactionContentRewriter(PdfGraphicsState state)
			: base(state)
		{
			outputStream = new PdfBlockStream();
			copyBuffer = new byte[16384];
			activeForms = new List<PdfCosStream>();
		}

		#endregion

		#region Internal Properties

		internal PdfBlockStream OutputStream
		{
			get { return outputStream; }
			set { outputStream = value; }
		}

		#endregion

		#region PdfOperandHandler Members

		public override void HandleOperator(
		PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Byte span of the current operator and its operands in the source, used for the
			// verbatim copy below.
			Int64 pathLength = this.operatorEndIndex - this.operatorStartIndex;

			if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText3 ||
				op == PdfContentStreamOperatorType.ShowText4)
			{
				base.HandleOperator(op, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				// TJ is always rebuilt, even when no glyph is covered, so its original bytes are
				// never copied.
				RewriteTextArray(this.graphicsState.Peek(), this.context as ProcessContext,
					objectOperands[0] as PdfCosArray);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				ProcessContext mc = this.context as ProcessContext;
				PdfCosDictionary resources = mc.Resources;
				PdfCosName name = objectOperands[0] as PdfCosName;
				PdfCosStream xObject = FindXObjectInResources(resources, name);

				// When the name is not found, or the subtype is neither /Image nor /Form, nothing
				// is written for this operator.
				if (xObject != null)
				{
					string type = xObject.GetEntryAsString("/Subtype", "");
					if (type == "/Image")
					{
						RedactImage(this.graphicsState.Peek(), this.context as RedactionProcessContext, xObject);
						// The XObject stream itself was changed, so the same Do now draws the
						// redacted version.
						PdfTokenWriter.WriteAscii(this.outputStream, name.Value + " Do\n");
					}
					else if (type == "/Form")
					{
						RedactForm(this.graphicsState.Peek(), this.context as RedactionProcessContext, xObject);
						PdfTokenWriter.WriteAscii(this.outputStream, name.Value + " Do\n");
					}
				}
			}
			else
			{
				base.HandleOperator(op, doubleOperands, objectOperands);

				// The source is rewound to the operator's first byte and pathLength bytes are
				// copied in chunks of at most copyBuffer.Length, so the operator reaches the
				// output unchanged.
				this.objectParser.InsertServer.Position = this.operatorStartIndex;

				while (pathLength > 0)
				{
					int readCount = (int)System.Math.Min(pathLength, (long)copyBuffer.Length);
					readCount = this.objectParser.InsertServer.Read(this.copyBuffer, 0, readCount);

					this.outputStream.Write(this.copyBuffer, 0, readCount);

					pathLength -= readCount;
				}
			}

			this.lastOperator = op;
		}

		#endregion

		#region Protected Internal Methods

		protected internal override void HandleShowText(PdfGraphicsState state, ProcessContext processContext,
			PdfCosString text, PdfContentStreamOperatorType previousOperator)
		{
			// Offset 0, because a lone string has no preceding array number.
			PdfCosArray componentList = RedactTextString(state, processContext, text, 0.0);

			// A non-null array means at least one glyph was covered, and the operator is then
			// written as TJ with that array, whatever operator it was.
			if (componentList != null)
			{
				SaveContext pdfTextArrayOperatorTokeziner = new SaveContext(0, this.outputStream, new NoSecurityHandler(), false);
				componentList.WriteTo(pdfTextArrayOperatorTokeziner, 0L);

				PdfTokenWriter.WriteAscii(this.outputStream, "TJ\n");
			}
			else
			{
				// Nothing was covered, so the original operator bytes are copied as in
				// HandleOperator.
				this.objectParser.InsertServer.Position = this.operatorStartIndex;
				long pathLength = this.operatorEndIndex - this.operatorStartIndex;

				while (pathLength > 0)
				{
					int readCount = (int)System.Math.Min(pathLength, (long)copyBuffer.Length);
					readCount = this.objectParser.InsertServer.Read(this.copyBuffer, 0, readCount);

					this.outputStream.Write(this.copyBuffer, 0, readCount);

					pathLength -= readCount;
				}
			}
		}

		#endregion

		#region Private Methods

		private void RewriteTextArray(
			PdfGraphicsState state, ProcessContext processContext, PdfCosArray textArray)
		{
			// The newline separates the rebuilt array from whatever was written before it.
			PdfTokenWriter.WriteAscii(this.outputStream, "\n");

			PdfCosArray parsedArray = new PdfCosArray();
			double width = 0;

			for (int i = 0; i < textArray.Length; i++)
			{
				PdfCosString str = textArray[i] as PdfCosString;
				if (str != null)
				{
					// The string is measured from width, which is the value of the last number met
					// in the array so far, not a running sum.
					var add = RedactTextString(state, processContext, str, width);
					if (add != null)
					{
						for (int j = 0; j < add.Length; j++)
						{
							parsedArray.Add(add[j]);
						}
					}
					else
					{
						// Nothing in this string was covered, so it is kept as it was.
						parsedArray.Add(str);
					}
				}
				else
				{
					parsedArray.Add(textArray[i]);

					PdfCosNumber num = textArray[i] as PdfCosNumber;
					if (num != null)
					{
						width = num.Value;
					}
				}
			}

			SaveContext pdfTextArrayOperatorTokeziner = new SaveContext(0, this.outputStream, new NoSecurityHandler(), false);
			parsedArray.WriteTo(pdfTextArrayOperatorTokeziner, 0L);

			PdfTokenWriter.WriteAscii(this.outputStream, "TJ\n");
		}

		private PdfCosArray RedactTextString(
			PdfGraphicsState state, ProcessContext processContext, PdfCosString text, double startOffset)
		{
			// Stays null, meaning nothing to change, when the font has no decoder or metrics or
			// when no glyph falls in a text area.
			PdfCosArray parsedArray = null;
			byte[] pathBytes = text.BinaryValue;

			RedactionProcessContext mc = processContext as RedactionProcessContext;

			if (processContext.FontDecoders.ContainsKey(state.FontDictionary))
			{
				FontDecoder font = processContext.FontDecoders[state.FontDictionary];
				List<PdfTextGlyph> textGlyphList = font.Decode(pathBytes);

				for (int i = 0; i < textGlyphList.Count; i++)
				{
					// Each glyph's first corner X is set to the offset before LayoutGlyphs runs.
					textGlyphList[i].GlyphCorners[0].X = startOffset; // offset is at index 0
				}

				PdfTextFragment parsedFragment = new PdfTextFragment();
				parsedFragment.FontSize = state.FontSize;
				parsedFragment.Glyphs = new PdfTextGlyphCollection(textGlyphList);

				if (processContext.FontMetrics.ContainsKey(state.FontDictionary))
				{
					PdfFontMetrics fontMetrics = processContext.FontMetrics[state.FontDictionary];

					LayoutGlyphs(parsedFragment, state, fontMetrics, null);

					// Glyphs with code 0 whose text is a space are dropped from the fragment,
					// walking backwards so RemoveAt does not shift indices not yet visited.
					for (int i = parsedFragment.Glyphs.Count - 1; i >= 0; i--)
					{
						if (parsedFragment.Glyphs[i].Code == 0 && parsedFragment.Glyphs[i].Text == " ")
						{
							parsedFragment.Glyphs.RemoveAt(i);
						}
					}

					// indiceArray holds (start, count) pairs for runs of consecutive covered
					// glyphs, and a glyph counts once, at the first text area it overlaps.
					// Example: covered glyphs 2, 3, 4 and 7 give [2, 3, 7, 1].
					List<int> indiceArray = new List<int>();
					for (int i = 0; i < textGlyphList.Count; i++)
					{
						for (int j = 0; j < mc.RedactAreas.Count; j++)
						{
							if ((mc.RedactTypes[j] & PdfContentRedactType.Text) != 0)
							{
								if (PdfOperatorWriter.Overlaps(mc.RedactAreas[j], textGlyphList[i].GlyphCorners))
								{
									if (indiceArray.Count == 0)
									{
										indiceArray.Add(i);
										indiceArray.Add(1);
										break;
									}

									int index = indiceArray.Count;

									// The glyph directly follows the last run, so that run grows
									// instead of a new pair starting.
									if (indiceArray[index - 2] + indiceArray[index - 1] == i)
									{
										indiceArray[index - 1] = indiceArray[index - 1] + 1;
										break;
									}

									indiceArray.Add(i);
									indiceArray.Add(1);
									break;
								}
							}
						}
					}

					if (indiceArray.Count > 0)
					{
						parsedArray = new PdfCosArray();
						PdfCosString newStr = null;
						
						var bytes = new List<byte>();
						double newOffset = 0.0;

						int startPos = 0;
						// For each run, the uncovered glyphs before it become one string and the
						// run itself becomes one negative number, so the glyphs after it keep
						// their positions.
						for (int i = 0; i < indiceArray.Count; i += 2)
						{
							int index = indiceArray[i];
							int count = indiceArray[i + 1];
							
							bytes.Clear();
							for (int j = startPos; j < index; j++)
							{
								// Codes are written back big-endian in CodeLength bytes: code
								// 0x1234 with length 2 gives 0x12 then 0x34.
								int shift = (textGlyphList[j].CodeLength - 1) * 8;
								for (int k = 0; k < textGlyphList[j].CodeLength; k++)
								{
									bytes.Add((byte)((textGlyphList[j].Code >> shift) & 0xff));
									shift -= 8;
								}
							}

							if (bytes.Count > 0)
							{
								newStr = new PdfCosString();
								newStr.BinaryValue = bytes.ToArray();
								parsedArray.Add(newStr);
							}

							newOffset = 0;
							for (int j = index; j < index + count; j++)
							{
								newOffset += textGlyphList[j].Width;
							}

							if (newOffset > 0)
							{
								// A TJ number is in thousandths of text space, and a negative one
								// moves the next glyph right. A run width of 15 at font size 10
								// gives -1500, a shift of 1500 / 1000 * 10 = 15 with no horizontal
								// scaling.
								PdfCosNumber offset = new PdfCosNumber(
									-newOffset * 1000 / state.FontSize);
								parsedArray.Add(offset);
							}

							startPos = index + count;
						}

						// Glyphs after the last run become the final string.
						newOffset = 0;
						bytes.Clear();
						for (int i = startPos; i < textGlyphList.Count; i++)
						{
							int shift = (textGlyphList[i].CodeLength - 1) * 8;
							for (int j = 0; j < textGlyphList[i].CodeLength; j++)
							{
								bytes.Add((byte)((textGlyphList[i].Code >> shift) & 0xff));
								shift -= 8;
							}
						}

						if (bytes.Count > 0)
						{
							newStr = new PdfCosString();
							newStr.BinaryValue = bytes.ToArray();
							parsedArray.Add(newStr);
						}

					}
				}
			}

			return parsedArray;
		}

		private void RedactImage(
			PdfGraphicsState state, RedactionProcessContext redactionContext, PdfCosStream xObject)
		{
			// The unit square is image space. The CTM maps it onto the page so it can be clipped
			// against the areas.
			PdfPoint[] pdfPoints =
			{
				new PdfPoint(0d, 0d),
				new PdfPoint(1d, 0d),
				new PdfPoint(1d, 1d),
				new PdfPoint(0d, 1d),
			};
			state.CTM.TransformPoints(pdfPoints);

			PdfVisualImage visualImage = null;

			for (int i = 0; i < redactionContext.RedactAreas.Count; i++)
			{
				if ((redactionContext.RedactTypes[i] & PdfContentRedactType.Image) != 0)
				{
					// Only the part of the image inside this area is returned, and null or empty
					// means no overlap.
					PdfPoint[] cornerPoints = redactionContext.RedactAreas[i].ClipPolygon(pdfPoints);
					if (cornerPoints != null && cornerPoints.Length > 0)
					{
						// The points return to unit-square coordinates, 0 to 1 across the image.
						state.CTM.InverseTransformPoints(cornerPoints);

						if (visualImage == null)
						{
							// The image is decoded once, on the first area that overlaps it. If no
							// area overlaps, the stream is left untouched.
							visualImage = PdfImageDecoder.PublishFunction(xObject, true);
							if (visualImage.ImageFormat == PdfVisualImageFormat.Jpeg2000)
							{
								// Returning here leaves the stream unchanged, since no pixel has
								// been edited yet.
								return; // JPEG 2000 images are left unchanged
							}
						}

						// The start values are the opposite extremes, so the first point sets both
						// bounds.
						int minY = visualImage.Height - 1;
						int maxY = 0;
						int minX = visualImage.Width - 1;
						int maxX = 0;
						for (int j = 0; j < cornerPoints.Length; j++)
						{
							// Unit X maps to a pixel column, rounded and clamped: width 101 and X
							// 0.25 give 25.5, truncated to 25.
							cornerPoints[j].X = (int)(cornerPoints[j].X * (visualImage.Width - 1) + 0.5);
							cornerPoints[j].X = (cornerPoints[j].X < 0 ? 0 : cornerPoints[j].X > visualImage.Width - 1 ? visualImage.Width - 1 : cornerPoints[j].X);

							// Y is flipped because unit Y 0 is the bottom edge while pixel row 0
							// is the top: height 101 and Y 0.25 give 75.5, so row 75.
							cornerPoints[j].Y = (int)((1 - cornerPoints[j].Y) * (visualImage.Height - 1) + 0.5);
							cornerPoints[j].Y = (cornerPoints[j].Y < 0 ? 0: cornerPoints[j].Y > visualImage.Height - 1 ? visualImage.Height - 1 : cornerPoints[j].Y);

							if (cornerPoints[j].X < minX)
							{
								minX = (int)cornerPoints[j].X;
							}
							if (cornerPoints[j].X > maxX)
							{
								maxX = (int)cornerPoints[j].X;
							}
							if (cornerPoints[j].Y < minY)
							{
								minY = (int)cornerPoints[j].Y;
							}
							if (cornerPoints[j].Y > maxY)
							{
								maxY = (int)cornerPoints[j].Y;
							}
						}

						// Four points whose two diagonals have the same horizontal and vertical
						// extents are taken as a rectangle and filled by their bounding box.
						if (cornerPoints.Length == 4 &&
							(Math.Abs(cornerPoints[0].X - cornerPoints[2].X) == Math.Abs(cornerPoints[1].X - cornerPoints[3].X) &&
							Math.Abs(cornerPoints[0].Y - cornerPoints[2].Y) == Math.Abs(cornerPoints[1].Y - cornerPoints[3].Y)))
						{
							// A box covering the whole image clears all of its data instead of
							// filling it.
							if (minX == 0 && maxX == visualImage.Width - 1 && minY == 0 && maxY == visualImage.Height - 1)
							{
								visualImage.ClearImageData();
							}
							else
							{
								visualImage.RedactArea(minX, minY, maxX, maxY);
							}

							continue; //rectangle
						}

						// Other polygons are scan-filled. There is one slot per row from minY to
						// maxY, each later holding the X values where edges cross that row.
						int[][] arrays = new int[maxY - minY + 1][];

						for (int j = 0; j < cornerPoints.Length - 1; j++)
						{
							RasterizeEdge((int)cornerPoints[j].X, (int)cornerPoints[j].Y, (int)cornerPoints[j + 1].X, (int)cornerPoints[j + 1].Y, arrays, minY);
						}

						// This is the closing edge, from the last point back to the first.
						RasterizeEdge((int)cornerPoints[cornerPoints.Length - 1].X, (int)cornerPoints[cornerPoints.Length - 1].Y, (int)cornerPoints[0].X, (int)cornerPoints[0].Y, arrays, minY);

						for (int j = 0; j < arrays.Length; j++)
						{
							if (arrays[j] != null)
							{
								// Entry [1] is still -1 when only one edge touched the row.
								visualImage.RedactRow(arrays[j][0], arrays[j][1], j + minY);
							}
						}
					}
				}
			}

			if (visualImage != null)
			{
				// A one-bit, one-component image that was CCITT encoded is encoded back with
				// CCITT. Any other image is Flate compressed.
				if (visualImage.BitsPerComponent * visualImage.ColorSpace.ColorComponentCount == 1)
				{
					string filter = xObject.GetEntryAsString("/Filter", "");
					if (filter.IndexOf("CCITT") != -1 || filter.IndexOf("CCF") != -1)
					{
						CcittEncoder encoder = new CcittEncoder(visualImage.Width, visualImage.Height, visualImage.ImageStream);
						xObject.InternalStream = encoder.Encode();
						xObject[PdfNames.Filter] = PdfNames.CCITTFaxDecode; // proper filter name for CCITT in pdf is CCITTFaxDecode
						return;
					}
				}
				xObject.InternalStream = StreamFilters.FlateCompress(visualImage.ImageStream);
				xObject[PdfNames.Filter] = PdfNames.FlateDecode;
				// The old parameters belonged to the replaced filter, so they are cleared.
				xObject[PdfNames.DecodeParms] = null;
			}
		}

		/// <summary>
		/// For each row the edge crosses, the edge's X is recorded. The first edge to reach a row
		/// fills [0] and sets [1] to -1, and a later one overwrites [1]. Rows are indexed minus
		/// offset. minX, minY, maxX and maxY are two end points, not a box.
		/// </summary>
		private void RasterizeEdge(int minX, int minY, int maxX, int maxY, int[][] parsedArray, int offset)
		{
			// rasterizes the edge and records the x extent on each row
			if (minY > maxY)
			{
				// The end points are swapped so Y grows along the walk.
				int temp = minY;
				minY = maxY;
				maxY = temp;

				temp = minX;
				minX = maxX;
				maxX = temp;
			}

			int dx, dy, i1;
			int signX = (dx = maxX - minX) > 0 ? 1 : -1;
			// A horizontal edge records only its first X, on its single row.
			if ((dy = maxY - minY) <= 0)
			{
				if (parsedArray[maxY - offset] == null)
				{
					parsedArray[maxY - offset] = new int[2];
					parsedArray[maxY - offset][0] = minX;
					parsedArray[maxY - offset][1] = -1;
				}
				else
				{
					parsedArray[maxY - offset][1] = minX;
				}

				return;
			}

			int ax = System.Math.Abs(dx);
			int ay = System.Math.Abs(dy);

			if (ax == 0)
			{
				// Rows minY to maxY - 1 are written, and row maxY is not written by this edge.
				for (int i = dy; i > 0; i--)
				{
					if (parsedArray[minY - offset + dy - i] == null)
					{
						parsedArray[minY - offset + dy - i] = new int[2];
						parsedArray[minY - offset + dy - i][0] = minX;
						parsedArray[minY - offset + dy - i][1] = -1;
					}
					else
					{
						parsedArray[minY - offset + dy - i][1] = minX;
					}
				}
			}
			else if (ax == ay)
			{
				// A 45 degree edge moves one column per row.
				for (int i = dy; i > 0; i--)
				{
					if (parsedArray[minY - offset + dy - i] == null)
					{
						parsedArray[minY - offset + dy - i] = new int[2];
						parsedArray[minY - offset + dy - i][0] = minX;
						parsedArray[minY - offset + dy - i][1] = -1;
					}
					else
					{
						parsedArray[minY - offset + dy - i][1] = minX;
					}

					minX += signX;
				}
			}

			else if (dy > ax)
			{
				// In a steep edge, X moves at most one column per row, stepping when the error i1
				// passes zero. Starting i1 at -dy + 1 for leftward edges changes the rounding
				// direction.
				if (dx >= 0)
				{
					i1 = 0;
				}
				else
				{
					i1 = -dy + 1;
				}
				for (int i = dy; i > 0; i--)
				{
					if (parsedArray[minY - offset + dy - i] == null)
					{
						parsedArray[minY - offset + dy - i] = new int[2];
						parsedArray[minY - offset + dy - i][0] = minX;
						parsedArray[minY - offset + dy - i][1] = -1;
					}
					else
					{
						parsedArray[minY - offset + dy - i][1] = minX;
					}

					if ((i1 += ax) > 0)
					{
						minX += signX;
						i1 -= dy;
					}
				}
			}

			else
			{
				// In a shallow edge, X moves ax / dy columns per row, plus one more when the
				// remainder error passes zero. Example from (0, 0) to (10, 3): k is 3 and e1 is 1,
				// so rows 0, 1 and 2 get X 0, 4 and 7.
				int k = ax / dy * signX;
				int e1 = ax % dy;
				if (dx >= 0)
				{
					i1 = 0;
				}
				else
				{
					i1 = -dy + 1;
				}
				for (int i = dy; i > 0; i--)
				{
					if (parsedArray[minY - offset + dy - i] == null)
					{
						parsedArray[minY - offset + dy - i] = new int[2];
						parsedArray[minY - offset + dy - i][0] = minX;
						parsedArray[minY - offset + dy - i][1] = -1;
					}
					else
					{
						parsedArray[minY - offset + dy - i][1] = minX;
					}

					minX += k;
					if ((i1 += e1) > 0)
					{
						minX += signX;
						i1 -= dy;
					}
				}
			}
		}

		private void RedactForm(PdfGraphicsState state, RedactionProcessContext redactionContext, PdfCosStream xObject)
		{
			// A form already in the active chain draws itself, directly or through another form.
			// It is skipped to stop endless recursion.
			for (int i = 0; i < activeForms.Count; i++)
			{
				if (object.ReferenceEquals(activeForms[i], xObject))
				{
					return; // form is already being processed further up
				}
			}

			// The form's /Matrix is combined into the CTM, so the form's content is tested against
			// the areas in page coordinates.
			PdfCosArray matrixArray = xObject[PdfNames.Matrix] as PdfCosArray;
			if (matrixArray != null)
			{
				PdfMatrix matrix = new PdfMatrix(matrixArray.LoadIcon());
				state = new PdfGraphicsState(state);
				state.CTM.Multiply(matrix);
			}

			RedactionContentRewriter formRewriter = new RedactionContentRewriter(state);
			// The context is built on the form stream rather than on the page, and it receives
			// copies of the same areas and flags.
			RedactionProcessContext formContext = new RedactionProcessContext(xObject);

			formContext.RedactAreas.AddRange(redactionContext.RedactAreas);
			formContext.RedactTypes.AddRange(redactionContext.RedactTypes);
			formRewriter.Context = formContext;
			formRewriter.OutputStream = new PdfBlockStream();
			formRewriter.activeForms = this.activeForms;

			// The form is pushed before parsing and popped in finally, so the chain is correct
			// again even if parsing throws.
			activeForms.Add(xObject);
			try
			{
				formRewriter.ParseContent(xObject.DecodedStream, true, true);
			}
			finally
			{
				activeForms.RemoveAt(activeForms.Count - 1);
			}

			// The rewritten content replaces the form's stream in place, so every use of this
			// XObject draws the redacted version.
			formRewriter.OutputStream.Position = 0;
			xObject[PdfNames.Filter] = PdfNames.FlateDecode;
			xObject[PdfNames.DecodeParms] = null;
			xObject.InternalStream = StreamFilters.FlateCompress(formRewriter.OutputStream);
		}

		#endregion
	}

	/// <summary>
	/// A context carrying the redaction areas. RedactAreas and RedactTypes are parallel lists: the
	/// flags at index j tell whether area j applies to text, to images or to both.
	/// </summary>
	internal class RedactionProcessContext : ProcessContext
	{
		#region Private Fields

		private List<PdfStandardRectangle> redactAreas;
		private List<PdfContentRedactType> redactTypes;
		#endregion

		#region Constructors and Destructor

		internal RedactionProcessContext(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			redactAreas = new List<PdfStandardRectangle>();
			Encodings = new PdfEncodingCollection();
			redactTypes = new List<PdfContentRedactType>();
		}

		#endregion

		#region Internal Properties

		internal List<PdfStandardRectangle> RedactAreas
		{
			get { return redactAreas; }
		}

		internal List<PdfContentRedactType> RedactTypes
		{
			get { return redactTypes; }
		}

		#endregion
	}
}
