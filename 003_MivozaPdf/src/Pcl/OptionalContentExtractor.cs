/*
 * Copies out of a content stream only the part inside marked content tagged /OC whose property
 * dictionary /Name equals GroupName, together with the resources that part names. The base parser
 * calls HandleOperator once per operator; each call keeps a stack of graphics states up to date,
 * and while depth is above zero it writes the operator back to Content with its operands. On
 * entering the group, the saved stack of states is replayed as state operators, with one q per
 * saved level, so the copied operators draw under the same state. On leaving it, ET, EMC and the
 * matching Q operators close what was opened. Named fonts, color spaces, patterns, ExtGStates,
 * shadings, XObjects and properties are copied from the parser's context into the sub-dictionaries
 * of Resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
	internal class OptionalContentExtractor : PdfContentParser
	{
		/// <summary>
		/// Compared with the /Name entry of each /OC property dictionary met at a BDC; only an
		/// equal name opens the region to copy.
		/// </summary>
		string groupName;
		PdfBlockStream content;
		/// <summary>
		/// Zero outside the group. The matching BDC sets it to 1, each BDC or BMC nested inside
		/// raises it, and each EMC lowers it, so copying stops at the EMC that balances the opening
		/// BDC.
		/// </summary>
		int depth;
		/// <summary>
		/// Writes COS operands and inline image dictionaries into content; it is built on the
		/// stream that content holds at construction.
		/// </summary>
		SaveContext saveContext;
		/// <summary>
		/// True between BT and ET; decides whether entering the group must reopen a text object and
		/// leaving it must close one.
		/// </summary>
		bool inText;
		PdfCosDictionary resources;
		PdfCosDictionary xObjects;
		PdfCosDictionary fonts;
		PdfCosDictionary colorSpaces;
		PdfCosDictionary extGStates;
		PdfCosDictionary shadings;
		PdfCosDictionary patterns;
		PdfCosDictionary properties;

		internal OptionalContentExtractor()
			: this(new PdfGraphicsState())
		{
		}

		internal OptionalContentExtractor(PdfGraphicsState initialGraphicsState)
			: base(initialGraphicsState)
		{
			content = new PdfBlockStream();
			saveContext		 = new SaveContext(0, content, new NoSecurityHandler(), false);
			depth = 0;
			inText = false;

			xObjects = new PdfCosDictionary();
			fonts = new PdfCosDictionary();
			colorSpaces = new PdfCosDictionary();
			extGStates = new PdfCosDictionary();
			shadings = new PdfCosDictionary();
			patterns = new PdfCosDictionary();
			properties = new PdfCosDictionary();

			// Holds the seven sub-dictionaries by reference, so an entry added to fonts, for
			// example, shows up under /Font here.
			resources = new PdfCosDictionary();
			resources[PdfNames.XObject] = xObjects;
			resources[PdfNames.Font] = fonts;
			resources[PdfNames.ColorSpace] = colorSpaces;
			resources[PdfNames.ExtGState] = extGStates;
			resources[PdfNames.Shading] = shadings;
			resources[PdfNames.Pattern] = patterns;
			resources[PdfNames.Properties] = properties;
		}
		internal string GroupName
		{
			get { return groupName; }
			set { groupName = value; }
		}

		internal PdfBlockStream Content
		{
			get { return content; }
			set { content = value; }
		}

		internal PdfCosDictionary Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// gs is the top state as it was before this operator; the handlers below change it in
			// place.
			PdfGraphicsState gs = graphicsState.Peek();

			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The new top is a copy of gs, so later changes affect only the inner level until
				// Q pops it.
				graphicsState.Push(new PdfGraphicsState(gs));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// The bottom state is never popped, so an unbalanced Q in the input still leaves a
				// state for the next Peek.
				if (graphicsState.Count > 1)
				{
					graphicsState.Pop();
				}
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				HandleSetLineWidth(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				HandleSetLineCap(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				HandleSetLineJoin(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				// XObjects are recorded only inside the group, where the Do operator is also
				// copied.
				if (depth > 0)
				{
					PdfCosName name = objectOperands[0] as PdfCosName;

					PdfCosStream xObject = FindXObjectInResources(this.context as PdfCosDictionary, name);

					if (xObject != null)
					{
						xObjects[name] = xObject;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				inText = true;
				// BT resets the text and line matrices to identity, so Tm is tracked in user
				// space and is written after the cm that restores the CTM.
				HandleBeginText(gs);
			}
			else if (op == PdfContentStreamOperatorType.EndText)
			{
				inText = false;
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				HandleSetTextRendering(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				HandleSetTextMatrix(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				HandleMoveStartNextTextLine(gs);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				HandleMoveTextPosition(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				HandleMoveTextPositionSetLeading(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				// Fonts are recorded at any depth because the state written on entering the group
				// can name gs.FontDictionaryID in a Tf, and that name must resolve in fonts.
				PdfCosName name = objectOperands[0] as PdfCosName;

				PdfCosDictionary dictionary = FindFontInResources(this.context as PdfCosDictionary, name);

				if (dictionary != null)
				{
					fonts[name] = dictionary;
				}

				// doubleOperands[0] holds the count of numeric operands, so the size in '/F1 12
				// Tf' sits at index 1.
				gs.FontSize = doubleOperands[1];
				gs.FontDictionaryID = name.Value;
			}
			else if (op == PdfContentStreamOperatorType.SetGraphicsState)
			{
				PdfCosName name = objectOperands[0] as PdfCosName;

				PdfCosDictionary dictionary = FindExtGStateInResources(this.context as PdfCosDictionary, name);

				if (dictionary != null)
				{
					extGStates[name] = dictionary;
				}
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				HandleSetStrokeColorSpace(gs, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

				PdfCosName cs = objectOperands[0] as PdfCosName;
				gs.StrokeColorSpaceID = cs.Value;

				// Device color spaces need no resource entry; any other name is looked up and
				// recorded at any depth, since the entry prologue writes StrokeColorSpaceID.
				if (cs.Value != "/DeviceRGB" &&
					cs.Value != "/DeviceCMYK" &&
					cs.Value != "/DeviceGray")
				{
					PdfCosObject dictionary = FindColorSpaceInResources(this.context as PdfCosDictionary, cs);

					if (dictionary != null)
					{
						colorSpaces[cs] = dictionary;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				HandleSetFillColorSpace(gs, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

				PdfCosName cs = objectOperands[0] as PdfCosName;
				gs.FillColorSpaceID = cs.Value;

				if (cs.Value != "/DeviceRGB" &&
					cs.Value != "/DeviceCMYK" &&
					cs.Value != "/DeviceGray")
				{
					PdfCosObject dictionary = FindColorSpaceInResources(this.context as PdfCosDictionary, cs);

					if (dictionary != null)
					{
						colorSpaces[cs] = dictionary;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetShading)
			{
				// Shadings, like XObjects, are recorded only inside the group, where sh is copied.
				if (depth > 0)
				{
					PdfCosName name = objectOperands[0] as PdfCosName;

					PdfCosDictionary dictionary = FindShadingInResources(this.context as PdfCosDictionary, name);

					if (dictionary != null)
					{
						shadings[name] = dictionary;
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// The inline image is read at every depth so the parser moves past its data; bytes
				// are copied to content only inside the group.
				PdfCosDictionary imageDictionary = objectParser.UncheckDisk(workBuffer, 0L, 0);

				if (depth > 0)
				{
					PdfTokenWriter.WriteAscii(content, "\nBI\n");

					imageDictionary.WriteEntries(saveContext, 0L);

					PdfTokenWriter.WriteAscii(content, "\nID");
				}

				// Reads the byte that ends ID; a CR followed by LF counts as one separator, and
				// both bytes are consumed.
				Int32 v = objectParser.InsertServer.ReadByte();

				if (depth > 0)
				{
					content.WriteByte((byte)v);
				}

				if (v == 0x0D && objectParser.InsertServer.Peek() == 0x0A)
				{
					v = objectParser.InsertServer.ReadByte();

					if (depth > 0)
					{
						content.WriteByte((byte)v);
					}
				}

				Int32 dataLength = 0;

				Int32 width = imageDictionary.GetEntryAsInt(PdfNames.W, 0);
				Int32 height = imageDictionary.GetEntryAsInt(PdfNames.H, 0);
				Int32 bitsPerComponent = imageDictionary.GetEntryAsInt("/BPC", 0);
				// A missing /CS reads as /Mask, which the 1-bit case below treats like /Gray.
				String colorSpace = imageDictionary.GetEntryAsString("/CS", "/Mask");

				// A data length is computed only for unfiltered images with positive size and
				// nonzero bits per component; otherwise dataLength stays zero and the end is found
				// by scanning for EI.
				if (width > 0 && height > 0 && bitsPerComponent != 0 &&
					String.IsNullOrEmpty(imageDictionary.GetEntryAsString("/F", String.Empty)) &&
					String.IsNullOrEmpty(imageDictionary.GetEntryAsString("/Filter", String.Empty)))
				{
					// Example: W 4, H 3, BPC 8, CS /RGB gives 12 pixels times 3, or 36 bytes. A
					// 1-bit image rounds each row up to whole bytes, so W 10, H 2 gives ((10 + 7)
					// / 8) * 2 = 4 bytes.
					long pixelCount = (long)width * height;
					long byteCount = 0;

					if (bitsPerComponent == 8)
					{
						switch (colorSpace)
						{
							case "/RGB":
								byteCount = pixelCount * 3;
								break;
							case "/CMYK":
								byteCount = pixelCount * 4;
								break;
							case "/Gray":
								byteCount = pixelCount;
								break;
						}
					}

					if (bitsPerComponent == 1)
					{
						if (colorSpace == "/Gray" || colorSpace == "/Mask")
						{
							byteCount = (((long)width + 7) / 8) * height;
						}
					}

					// A length that does not fit an Int32, or an unknown color space, leaves
					// dataLength at zero, so the EI scan is used instead.
					if (byteCount > 0 && byteCount <= Int32.MaxValue)
					{
						dataLength = (Int32)byteCount;
					}
				}

				//	Read inline image data.

				if (dataLength > 0)
				{
					// Reads the known data length in chunks of at most 4096 bytes and copies each
					// chunk inside the group.
					byte[] imageData = new byte[Math.Min(dataLength, 4096)];
					Int32 remaining = dataLength;

					while (remaining > 0)
					{
						Int32 count = Math.Min(remaining, imageData.Length);

						objectParser.InsertServer.Read(imageData, 0, count);

						if (depth > 0)
						{
							content.Write(imageData, 0, count);
						}

						remaining -= count;
					}
				}
				else
				{
					//	Try to find inline image end.
					//	Skip white space character after ID operator.

					v = objectParser.InsertServer.ReadByte();

					if (depth > 0)
					{
						content.WriteByte((byte)v);
					}
				}

				//	NOTE: EI operator must be preceeded by single white space character that
				//	is not part of image binary data.

				int previous = 0;

				// Scans for E, then I, then white space; previous holds the byte before E, and the
				// match counts only when that byte is white space, '>' or '~'. Bytes read here are
				// copied inside the group, so the copy ends with EI and a newline.
				while (v != -1)
				{
					if (v == 0x45)
					{
						v = objectParser.InsertServer.ReadByte();

						if (depth > 0)
						{
							content.WriteByte((byte)v);
						}

						if (v == 0x49 && PdfLexerUtils.IsWhiteSpace(objectParser.InsertServer.Peek()))
						{
							if (PdfLexerUtils.IsWhiteSpace(previous) || previous == 0x3E || previous == 0x7E)
							{
								//	NOTE: Sometimes EI tag is not preceeded by white-space, so just detect unambigous case ('>' or '~').

								if (depth > 0)
								{
									content.WriteByte((byte)'\n');
								}

								break;
							}
						}
					}

					previous = v;

					v = objectParser.InsertServer.ReadByte();

					if (depth > 0)
					{
						content.WriteByte((byte)v);
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColor)
			{
				HandleSetStrokeColor(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				// SCN carries a pattern name as an object operand; the pattern is recorded, and
				// its name is kept in the state so a later entry prologue can write it again.
				HandleSetStrokeColor(gs, doubleOperands);

				if (objectOperands.Count > 0)
				{
					PdfCosName name = objectOperands[0] as PdfCosName;

					PdfCosDictionary dictionary = FindPatternInResources(this.context as PdfCosDictionary, name);

					if (dictionary != null)
					{
						patterns[name] = dictionary;
					}

					gs.StrokePatternColorID = name.Value;
				}
			}
			else if (op == PdfContentStreamOperatorType.SetFillColor)
			{
				HandleSetFillColor(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorN)
			{
				HandleSetFillColor(gs, doubleOperands);

				if (objectOperands.Count > 0)
				{
					PdfCosName name = objectOperands[0] as PdfCosName;

					PdfCosDictionary dictionary = FindPatternInResources(this.context as PdfCosDictionary, name);

					if (dictionary != null)
					{
						patterns[name] = dictionary;
					}

					gs.FillPatternColorID = name.Value;
				}
			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				HandleSetRgbStroke(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				HandleSetRgbFill(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				HandleSetCmykStroke(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				HandleSetCmykFill(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				HandleSetGrayStroke(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				HandleSetGrayFill(gs, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
			{
				// A BDC inside the group only deepens nesting. A BDC outside it opens the group
				// when its tag is /OC and its property dictionary's /Name equals groupName.
				Boolean optionalRegion = depth > 0;
				PdfCosDictionary propertyDictionary = null;

				PdfCosName tag = objectOperands[0] as PdfCosName;
				PdfCosName propertyName = objectOperands[1] as PdfCosName;

				if (propertyName != null)
				{
					propertyDictionary = FindPropertyInResources(this.context as PdfCosDictionary, propertyName);
				}

				if (tag.Value == "/OC" && propertyDictionary != null)
				{
					String name = propertyDictionary.GetEntryAsString("/Name", String.Empty);

					if (name == groupName)
					{
						optionalRegion = true;

						if (depth == 0)
						{
							PdfTokenWriter.WriteAscii(content, "\n");

							int graphicsStateCount;
							List<PdfGraphicsState> graphicsStateStack;

							graphicsStateCount = this.graphicsState.Count;
							graphicsStateStack = new List<PdfGraphicsState>();

							// Popping into index 0 each time orders graphicsStateStack from bottom
							// to top, so index 0 is the base state.
							while (this.graphicsState.Count > 0)
							{
								graphicsStateStack.Insert(0, this.graphicsState.Pop());
							}

							// Each saved level except the top is written, then q. Stored CTMs are
							// cumulative, so the inverse of level i - 1 comes first: with CTMs C0,
							// C1, C2 the output is C0 state, q, inverse C0, C1 state, q, and the
							// second level's net matrix is C1.
							for (int i = 0; i < graphicsStateCount - 1; i++)
							{
								if (i > 0)
								{
									WriteInverseMatrix(content, graphicsStateStack[i - 1].CTM);
								}

								this.WriteGraphicsState(content, graphicsStateStack[i]);

								PdfTokenWriter.WriteAscii(content, "q\n");
							}

							// Pushes the states back bottom first, restoring the stack the parser
							// keeps using.
							for (int i = 0; i < graphicsStateStack.Count; i++)
							{
								this.graphicsState.Push(graphicsStateStack[i]);
							}

							// Cancels the CTM of the level below the top before gs is written;
							// with a single state there is nothing to cancel.
							if (graphicsStateCount > 1)
							{
								WriteInverseMatrix(content, graphicsStateStack[graphicsStateCount - 2].CTM);
							}

							this.WriteGraphicsState(content, gs);

							// When the group opens between BT and ET, a new text object is started
							// with font, rendering mode and text matrix.
							if (inText)
							{
								PdfTokenWriter.WriteAscii(content, "BT\n");

								if (!String.IsNullOrEmpty(gs.FontDictionaryID))
								{
									PdfTokenWriter.WriteAscii(content, gs.FontDictionaryID + " ");
									PdfTokenWriter.WriteNumber(content, new double[] { gs.FontSize });
									PdfTokenWriter.WriteAscii(content, "Tf\n");
								}

								PdfTokenWriter.WriteInteger(content, new long[] { (int)gs.TextRenderingMode });
								PdfTokenWriter.WriteAscii(content, "Tr\n");

								PdfTokenWriter.WriteNumber(content, new double[] { gs.Tm.M11, gs.Tm.M12, gs.Tm.M21, gs.Tm.M22, gs.Tm.TX, gs.Tm.TY });
								PdfTokenWriter.WriteAscii(content, "Tm\n");
							}
						}
					}
				}

				// For the matching BDC depth becomes 1, and through the generic copy below that
				// BDC is the first operator written.
				if (optionalRegion)
				{
					++depth;
				}

				// The property dictionary is recorded only when this BDC opens the group or lies
				// inside it.
				if (depth > 0 && propertyDictionary != null)
				{
					properties[propertyName] = propertyDictionary;
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
			{
				// BMC counts toward nesting only inside the group, so its EMC does not end the
				// copy early.
				if (depth > 0)
				{
					++depth;
				}
			}
			else if (op == PdfContentStreamOperatorType.EndMarkedContent)
			{
				// depth 1 means this EMC closes the group. EMC is written here because depth
				// reaches zero before the generic copy, which then skips it. The Q count matches
				// the q operators written on entry when q and Q balance inside the group.
				if (depth == 1)
				{
					if (inText)
					{
						PdfTokenWriter.WriteAscii(content, "ET\n");
					}

					PdfTokenWriter.WriteAscii(content, "\nEMC\n");

					for (int i = 0; i < graphicsState.Count - 1; i++)
					{
						PdfTokenWriter.WriteAscii(content, "Q\n");
					}
				}

				if (depth > 0)
				{
					--depth;
				}
			}

			// BI is left out because its dictionary, data and EI were already copied above.
			if (depth > 0 &&
				op != PdfContentStreamOperatorType.BeginImage
				)
			{
				// SCN and scn put their numbers before the pattern name; other operators are
				// written objects first, then numbers, as in '/F1 12 Tf'. The numbers are indices
				// 1 to doubleOperands[0].
				if (op == PdfContentStreamOperatorType.SetStrokeColorN ||
					op == PdfContentStreamOperatorType.SetFillColorN)
				{
					if (doubleOperands[0] > 0)
					{
						PdfTokenWriter.WriteNumber(content, doubleOperands, 1, (int)doubleOperands[0]);
					}

					for (int i = 0; i < objectOperands.Count; ++i)
					{
						objectOperands[i].WriteTo(saveContext, 0L);

						content.WriteByte(0x20);
					}
				}
				else
				{
					for (int i = 0; i < objectOperands.Count; ++i)
					{
						objectOperands[i].WriteTo(saveContext, 0L);

						content.WriteByte(0x20);
					}

					if (doubleOperands[0] > 0)
					{
						PdfTokenWriter.WriteNumber(content, doubleOperands, 1, (int)doubleOperands[0]);
					}
				}

				String operatorName = PdfContentStreamOperator.GetKeyword(op);

				PdfTokenWriter.WriteAscii(content, operatorName + "\n");
			}
		}

		/// <summary>
		/// Returns the matrix m multiplied by the inverse of basis.
		/// </summary>
		static double[] RelativeMatrix(double[] m, PdfMatrix basis)
		{
			// Inverts the affine basis [M11 M12 M21 M22 TX TY] through its determinant, then
			// multiplies m by it. Example: basis 2 0 0 2 10 20 has det 4 and inverse 0.5 0 0 0.5
			// -5 -10, which maps (10, 20) back to (0, 0).
			double det = basis.M11 * basis.M22 - basis.M12 * basis.M21;
			double a = basis.M22 / det;
			double b = -basis.M12 / det;
			double c = -basis.M21 / det;
			double d = basis.M11 / det;
			double e = (basis.M21 * basis.TY - basis.M22 * basis.TX) / det;
			double f = (basis.M12 * basis.TX - basis.M11 * basis.TY) / det;
			return new double[] { m[0] * a + m[1] * c, m[0] * b + m[1] * d, m[2] * a + m[3] * c, m[2] * b + m[3] * d, m[4] * a + m[5] * c + e, m[4] * b + m[5] * d + f };
		}

		/// <summary>
		/// Writes a cm operator that undoes the given matrix.
		/// </summary>
		static void WriteInverseMatrix(Stream output, PdfMatrix matrix)
		{
			// With the identity as m, the result is the inverse of matrix itself.
			double[] inverse = RelativeMatrix(new double[] { 1, 0, 0, 1, 0, 0 }, matrix);
			PdfOperatorWriter.WriteConcatMatrix(output, inverse[0], inverse[1], inverse[2], inverse[3], inverse[4], inverse[5]);
		}

		void WriteGraphicsState(Stream output, PdfGraphicsState state)
		{
			// Writes the CTM as stored, so callers replaying nested levels first cancel the level
			// below with WriteInverseMatrix.
			PdfOperatorWriter.WriteConcatMatrix(output, state.CTM.M11, state.CTM.M12, state.CTM.M21, state.CTM.M22, state.CTM.TX, state.CTM.TY);
			PdfOperatorWriter.WriteLineCap(output, (Int32)state.LineCap);
			PdfOperatorWriter.WriteLineJoin(output, (Int32)state.LineJoin);
			PdfOperatorWriter.WriteLineWidth(output, state.LineWidth);
			PdfOperatorWriter.WriteMiterLimit(output, state.MiterLimit);

			PdfOperatorWriter.WriteStrokeColorSpace(output, state.StrokeColorSpaceID);

			// A pattern color space, known by name or by parsed type, is written with its pattern
			// name; any other space gets plain numeric components.
			if (state.StrokeColorSpaceID == "/Pattern" ||
				state.StrokeColorSpace != null && state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				PdfOperatorWriter.WriteStrokeColorN(output, state.StrokeColorSpace, state.StrokePatternColorID, state.StrokeColor, 0, state.StrokeColor.Length);
			}
			else
			{
				PdfOperatorWriter.WriteStrokeColor(output, state.StrokeColorSpace, state.StrokeColor, 0, state.StrokeColor.Length);
			}

			PdfOperatorWriter.WriteFillColorSpace(output, state.FillColorSpaceID);

			if (state.FillColorSpaceID == "/Pattern" ||
				state.FillColorSpace != null && state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				PdfOperatorWriter.WriteFillColorN(output, state.FillColorSpace, state.FillPatternColorID, state.FillColor, 0, state.FillColor.Length);
			}
			else
			{
				PdfOperatorWriter.WriteFillColor(output, state.FillColorSpace, state.FillColor, 0, state.FillColor.Length);
			}

			PdfOperatorWriter.WriteDashPattern(output, state.DashPattern, state.DashPhase);

			// Font, rendering mode and text matrix go inside their own BT and ET pair, so the
			// caller is left outside a text object.
			PdfTokenWriter.WriteAscii(output, "BT\n");

			if (!String.IsNullOrEmpty(state.FontDictionaryID))
			{
				PdfTokenWriter.WriteAscii(output, state.FontDictionaryID + " ");
				PdfTokenWriter.WriteNumber(output, new double[] { state.FontSize });
				PdfTokenWriter.WriteAscii(output, "Tf\n");
			}

			PdfTokenWriter.WriteInteger(output, new long[] { (Int32)state.TextRenderingMode });
			PdfTokenWriter.WriteAscii(output, "Tr\n");

			PdfTokenWriter.WriteNumber(output, new double[] { state.Tm.M11, state.Tm.M12, state.Tm.M21, state.Tm.M22, state.Tm.TX, state.Tm.TY });
			PdfTokenWriter.WriteAscii(output, "Tm\n");

			PdfTokenWriter.WriteAscii(output, "ET\n");
		}
	}
}
