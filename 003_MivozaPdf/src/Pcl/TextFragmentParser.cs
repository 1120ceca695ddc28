/*
 * Extracts text from a content stream. HandleOperator keeps a stack of graphics states. Each
 * show-text operator decodes its bytes into glyphs with the decoder cached for the current font,
 * then wraps them in a PdfTextFragment. LayoutGlyphs gives every glyph a four-corner box from font
 * widths, spacing and the line matrix, then advances that matrix. It can also drop glyphs outside
 * an extraction rectangle, and it builds the fragment's text with spaces inserted at large gaps.
 * Form XObjects are parsed by a nested parser that shares the same ProcessContext, and its
 * fragments are appended here.
 */
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Walks a content stream and turns each text-showing operator into a PdfTextFragment collected
	/// in textFragments; colour and line state are left to subclasses.
	/// </summary>
	internal class TextFragmentParser : PdfContentParser
	{
		/// <summary>
		/// Grows with every show operator and nested form parse; nothing in this class clears it.
		/// </summary>
		protected List<PdfTextFragment> textFragments;

		PdfContentStreamOperatorType lastOperator;

		public TextFragmentParser()
		{
			this.textFragments = new List<PdfTextFragment>();

			this.lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal TextFragmentParser(PdfGraphicsState initialState) : base(initialState)
		{
			this.textFragments = new List<PdfTextFragment>();

			this.lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal List<PdfTextFragment> TextFragments
		{
			get
			{
				return textFragments;
			}
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (!IsValidOperator(op, doubleOperands, objectOperands))
			{
				return;
			}

			// context is cast without a check, so Context must hold a ProcessContext before
			// parsing for the operators below that use it.
			ProcessContext processContext = context as ProcessContext;
			PdfGraphicsState pdfGraphicsState = graphicsState.Peek();

			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The new top is a copy of the current state, so anything changed before the
				// matching restore is discarded when it is popped.
				graphicsState.Push(new PdfGraphicsState(pdfGraphicsState));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				HandleBeginText(pdfGraphicsState);
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				HandleSetTextMatrix(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				HandleMoveTextPosition(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				HandleMoveTextPositionSetLeading(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				HandleMoveStartNextTextLine(pdfGraphicsState);
			}
			else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
			{
				HandleSetCharacterSpacing(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetWordSpacing)
			{
				HandleSetWordSpacing(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
			{
				HandleSetTextHorizontalScaling(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextLeading)
			{
				HandleSetTextLeading(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				HandleSetTextRendering(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRise)
			{
				HandleSetTextRise(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				HandleInlineImage(new PdfContentStreamContainer(processContext.Resources as PdfCosDictionaryContainer), null, false);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				// find stream in resources

				processContext = context as ProcessContext;

				PdfCosDictionary resources = processContext.Resources;

				PdfCosName resourceName = objectOperands[0] as PdfCosName;
				PdfCosStream pdfCosStream = FindXObjectInResources(resources, resourceName);

				if (pdfCosStream != null)
				{
					string subType = pdfCosStream.GetEntryAsString("/Subtype", "");
					// Add returns false for a form already on the parse path, so a form that draws
					// itself, directly or through another form, is skipped; non-form XObjects are
					// ignored.
					if (subType == "/Form" && processContext.ActiveForms.Add(pdfCosStream))
					{
						PdfCosArray matrixArray = pdfCosStream[PdfNames.Matrix] as PdfCosArray;
						PdfMatrix streamMatrix;
						// The state is copied before the form matrix is multiplied in only when
						// /Matrix is present; otherwise the nested parser receives the current
						// state object.
						if (matrixArray != null)
						{
							streamMatrix = new PdfMatrix(matrixArray.LoadIcon());
							pdfGraphicsState = new PdfGraphicsState(pdfGraphicsState);
							pdfGraphicsState.CTM.Multiply(streamMatrix);
						}

						// The nested parser is always the coloured variant, so form text gets
						// brushes and pens even when this parser is the base class.
						ColoredTextFragmentParser formParser = new ColoredTextFragmentParser(pdfGraphicsState);
						// The form's own resources are searched first and Parent links back to the
						// caller's; both the link and Resources are put back afterwards so
						// later lookups see the outer resources again.
						pdfCosStream[PdfNames.Parent] = resources;
						processContext.Resources = pdfCosStream;
						formParser.Context = processContext;
						formParser.ParseContent(pdfCosStream.DecodedStream, true, true);
						pdfCosStream[PdfNames.Parent] = null;
						processContext.Resources = resources;
						// Leaving the set once the form is done lets a later Do draw the same form
						// again.
						processContext.ActiveForms.Remove(pdfCosStream);

						// Form fragments go after everything already collected, in the order the
						// form produced them.
						for (int i = 0; i < formParser.TextFragments.Count; i++)
						{
							textFragments.Add(formParser.TextFragments[i]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				processContext = context as ProcessContext;

				pdfGraphicsState.FontSize = doubleOperands[1];

				PdfCosName key = objectOperands[0] as PdfCosName;

				// A non-name operand leaves an empty ID and a null lookup key.
				pdfGraphicsState.FontDictionaryID = (key != null) ? key.Value : "";

				pdfGraphicsState.FontDictionary = FindFontInResources(processContext.Resources, key);

				if (pdfGraphicsState.FontDictionary != null)
				{
					// Decoders and metrics are cached per font dictionary in the shared context,
					// so nested forms and repeated font changes reuse them.
					if (!processContext.FontDecoders.ContainsKey(pdfGraphicsState.FontDictionary))
					{
						processContext.FontDecoders[pdfGraphicsState.FontDictionary] = new FontDecoder(pdfGraphicsState.FontDictionary, processContext.Encodings);
					}

					if (!processContext.FontMetrics.ContainsKey(pdfGraphicsState.FontDictionary))
					{
						PdfFontMetrics metrics = PdfFontMetrics.FromFontDictionary(pdfGraphicsState.FontDictionary, processContext.FontDecoders[pdfGraphicsState.FontDictionary].Encoding);
						// A font without metrics still gets text decoded, but its glyphs keep no
						// positions because LayoutGlyphs is skipped.
						if (metrics != null)
						{
							processContext.FontMetrics[pdfGraphicsState.FontDictionary] = metrics;
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.ShowText)
			{
				PdfCosString pdfCosString = objectOperands[0] as PdfCosString;
				HandleShowText(pdfGraphicsState, context as ProcessContext, pdfCosString, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText3)
			{
				// This operator moves to the start of the next line before it shows the string.
				HandleMoveStartNextTextLine(pdfGraphicsState);
				PdfCosString pdfCosString = objectOperands[0] as PdfCosString;
				HandleShowText(pdfGraphicsState, context as ProcessContext, pdfCosString, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText4)
			{
				// Word and character spacing are set before the line move, so the new values
				// already apply to this string.
				pdfGraphicsState.WordSpacing = doubleOperands[0];
				pdfGraphicsState.CharacterSpacing = doubleOperands[1];
				HandleMoveStartNextTextLine(pdfGraphicsState);

				PdfCosString pdfCosString = objectOperands[0] as PdfCosString;
				HandleShowText(pdfGraphicsState, context as ProcessContext, pdfCosString, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				PdfCosArray array = objectOperands[0] as PdfCosArray;

				processContext = context as ProcessContext;

				// Without a decoder for the current font, the whole array is ignored: no fragment
				// is made and the line matrix does not move.
				if ((pdfGraphicsState.FontDictionary != null) && processContext.FontDecoders.ContainsKey(pdfGraphicsState.FontDictionary))
				{
					List<PdfTextGlyph> the_glyphs = new List<PdfTextGlyph>();
					FontDecoder decoder = processContext.FontDecoders[pdfGraphicsState.FontDictionary];

					double position = 0; // track for word boundaries
					double spacingOffset = 0; // account for spacing offsets

					// Numbers add to position, which each glyph of a later string records; for
					// [(A) -200 (B)], A carries 0 and B carries -200, so LayoutGlyphs shifts B 200
					// thousandths to the right.
					for (int i = 0; i < array.Length; i++)
					{
						PdfCosString arrayString = array[i] as PdfCosString;
						if (arrayString != null)
						{
							List<PdfTextGlyph> glyphList = decoder.Decode(arrayString.BinaryValue);
							for (int j = 0; j < glyphList.Count; j++)
							{
								// Each glyph's first corner X carries the running adjustment into
								// LayoutGlyphs, which subtracts it from the advance.
								glyphList[j].GlyphCorners[0].X = position;
							}

							// Resetting here leaves spacingOffset holding only the numbers after
							// the last string, which no glyph carries.
							spacingOffset = 0;
							the_glyphs.AddRange(glyphList);
						}
						else
						{
							PdfCosNumber arrayNumber = array[i] as PdfCosNumber;
							if (arrayNumber != null)
							{
								position += arrayNumber.Value;
								spacingOffset += arrayNumber.Value;
							}
						}
					}

					PdfMatrix pdfMatrix = new PdfMatrix(pdfGraphicsState.CTM);
					pdfMatrix.Multiply(pdfGraphicsState.Tm);
					PdfPoint scale = pdfMatrix.GetAxisScales();
					PdfTextFragment fragment = new PdfTextFragment();
					fragment.FontSize = pdfGraphicsState.FontSize;
					// Scaled by the Y axis of CTM times Tm: size 10 with a Y scale of 2 gives 20.
					fragment.TransformedFontSize = pdfGraphicsState.FontSize * scale.Y;
					fragment.PostScriptFontName = pdfGraphicsState.GetFontBaseName();
					fragment.FontDictionary = pdfGraphicsState.FontDictionary;

					fragment.Glyphs = new PdfTextGlyphCollection(the_glyphs);
					textFragments.Add(fragment);

					SetBrushAndPen(fragment, pdfGraphicsState);

					if (processContext.FontMetrics.ContainsKey(pdfGraphicsState.FontDictionary))
					{
						PdfFontMetrics fontMetrics = processContext.FontMetrics[pdfGraphicsState.FontDictionary];
						LayoutGlyphs(fragment, pdfGraphicsState, fontMetrics, processContext.ExtractionOptions);
					}

					// Trailing numbers move the line matrix after the glyphs' own advance; a
					// trailing 500 at size 12 moves it by -500 * 12 / 1000 = -6.
					if (spacingOffset != 0d)
					{
						pdfGraphicsState.Tlm.Translate(-spacingOffset * pdfGraphicsState.FontSize / 1000, 0);
					}
				}
			}

			lastOperator = op;
		}

		protected internal virtual void HandleShowText(PdfGraphicsState state, ProcessContext processContext, PdfCosString text, PdfContentStreamOperatorType op)
		{
			// Same pipeline as the array case but for one string, with no array adjustment: each
			// glyph's first-corner X is used as the decoder left it.
			byte[] textBytes = text.BinaryValue;

			// With no font or no cached decoder, nothing is produced and the line matrix does not
			// move.
			if ((state.FontDictionary != null) && processContext.FontDecoders.ContainsKey(state.FontDictionary))
			{
				FontDecoder decoder = processContext.FontDecoders[state.FontDictionary];
				List<PdfTextGlyph> glyphList = decoder.Decode(textBytes);

				PdfMatrix pdfMatrix = new PdfMatrix(state.CTM);
				pdfMatrix.Multiply(state.Tm);
				PdfPoint scale = pdfMatrix.GetAxisScales();
				PdfTextFragment fragment = new PdfTextFragment();
				fragment.FontSize = state.FontSize;
				fragment.TransformedFontSize = state.FontSize * scale.Y;
				fragment.PostScriptFontName = state.GetFontBaseName();
				fragment.FontDictionary = state.FontDictionary;

				fragment.Glyphs = new PdfTextGlyphCollection(glyphList);

				textFragments.Add(fragment);

				SetBrushAndPen(fragment, state);

				if (processContext.FontMetrics.ContainsKey(state.FontDictionary))
				{
					PdfFontMetrics fontMetrics = processContext.FontMetrics[state.FontDictionary];
					LayoutGlyphs(fragment, state, fontMetrics, processContext.ExtractionOptions);
				}
			}
		}

		protected virtual void SetBrushAndPen(PdfTextFragment fragment, PdfGraphicsState state)
		{
		}

		protected void LayoutGlyphs(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics metrics, PdfTextExtractionOptions options)
		{
			PdfTextGlyphCollection theGlyphs = fragment.Glyphs;

			double advance = 0;

			// An ascent of 1 or less counts as absent, and 750 thousandths are used for the box
			// height instead.
			double ascent = metrics.Ascent > 1d ? metrics.Ascent : 750d;

			// Widths are in thousandths of the font size; size 12 gives a factor of 0.012.
			double metric = state.FontSize / 1000;

			// Two entries per glyph, its start and its advance in thousandths, kept because the
			// corners are overwritten with page coordinates.
			double[] offsets = new double[theGlyphs.Count * 2];


			// Boxes are placed with the line matrix Tlm, not Tm; the running advance is added per
			// glyph, and Tlm itself moves once after the loop.
			PdfMatrix pdfMatrix = new PdfMatrix(state.CTM);
			pdfMatrix.Multiply(state.Tlm);
			pdfMatrix.Translate(0, state.TextRise);

			for (int i = 0; i < theGlyphs.Count; i++)
			{
				PdfPoint[] corners = theGlyphs[i].GlyphCorners;

				// Advance in thousandths is the font width plus character spacing converted from
				// text units; width 500, spacing 0.6 and size 12 give 500 + 50 = 550.
				double charSpacing = metrics.GetWidth(theGlyphs[i].Code) + ((state.CharacterSpacing * 1000) / state.FontSize);

				// Word spacing is added only for code 32 when it decodes to a space.
				if (theGlyphs[i].Code == 32 && theGlyphs[i].Text == " ")
				{
					charSpacing += ((state.WordSpacing * 1000) / state.FontSize);
				}

				// For widths 500 and 600 with the second glyph carrying -200, offsets become [0,
				// 500, 700, 600]; the gap of 700 - (0 + 500) = 200 later exceeds 170 and yields a
				// space.
				offsets[2 * i] = advance - corners[0].X;
				offsets[2 * i + 1] = charSpacing;

				// Before transform the corners run baseline left, baseline right, top right, top
				// left; HorizontalScaling stretches only X.
				corners[0].X = (advance - corners[0].X) * metric * state.HorizontalScaling;
				corners[0].Y = 0;

				corners[1].X = corners[0].X + charSpacing * metric * state.HorizontalScaling;
				corners[1].Y = 0;

				corners[2].X = corners[1].X;
				corners[2].Y = ascent * metric;

				corners[3].X = corners[0].X;
				corners[3].Y = ascent * metric;

				advance += charSpacing;

				// Each box is mapped through CTM times Tlm, raised by the text rise, and written
				// back over the local corners.
				pdfMatrix.TransformPoints(corners);
			}

			double totalAdvance = 0;
			if (theGlyphs.Count > 0)
			{
				// Total advance is the last glyph's start plus its width: 700 + 600 = 1300 in the
				// example, moving Tlm by 1300 * 0.012 = 15.6.
				totalAdvance = offsets[offsets.Length - 2] + offsets[offsets.Length - 1];
			}

			state.Tlm.Translate(totalAdvance * metric, 0);

			// Clipping runs after the advance, so the line moves by the full string even when
			// glyphs are dropped.
			if (options != null && options.StandardExtractionBounds != null)
			{
				offsets = ClipGlyphs(theGlyphs, options.StandardExtractionBounds, options.IncludePartialMatches, offsets);
			}

			StringBuilder text = new StringBuilder();
			List<int> spaceIndices = new List<int>();
			for (int i = 0; i < offsets.Length; i += 2)
			{
				// A space goes in where a glyph starts more than 170 thousandths after the
				// previous one ends, unless either neighbour is a space; glyph k sits at offsets
				// 2k and 2k+1.
				if ((i != 0) && ((offsets[i] - (offsets[i - 2] + offsets[i - 1])) > 170) && (theGlyphs[i / 2].Text != " ") && (theGlyphs[(i - 2) / 2].Text != " "))
				{
					text.Append(" ");
					spaceIndices.Add(i / 2);
				}

				text.Append(theGlyphs[i / 2].Text);
			}

			// Indices refer to the list before insertion; adding i counts the spaces already
			// inserted, so gaps before glyphs 2 and 5 insert at 2 and then at 6.
			for (int i = 0; i < spaceIndices.Count; i++)
			{
				InsertSpaceGlyph(theGlyphs, spaceIndices[i] + i);
			}

			fragment.Text = text.ToString();
		}

		/// <summary>
		/// The synthetic space, with code 0, fills the gap from the previous glyph's right edge to
		/// the next glyph's left edge, reusing their page-space corners.
		/// </summary>
		private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
		{
			var spaceGlyph = new PdfTextGlyph { Text = " ", Code = 0, CodeLength = 1, GlyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() } };

			if (index == 0)
			{
				spaceGlyph.GlyphCorners[0].X = 0;
				spaceGlyph.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;
				spaceGlyph.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
				spaceGlyph.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;
				spaceGlyph.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
				spaceGlyph.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;
				spaceGlyph.GlyphCorners[3].X = 0;
				spaceGlyph.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
			}
			else
			{
				spaceGlyph.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
				spaceGlyph.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;
				spaceGlyph.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
				spaceGlyph.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;
				spaceGlyph.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
				spaceGlyph.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;
				spaceGlyph.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
				spaceGlyph.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
			}

			glyphs.Insert(index, spaceGlyph);
		}

		private double[] ClipGlyphs(PdfTextGlyphCollection glyphs, PdfStandardRectangle rect, bool includePartial, double[] offsets)
		{
			int i, j;
			int cornersInside = 0;

			List<double> keptOffsets = new List<double>(offsets.Length);

			// Walking backwards lets RemoveAt drop glyph i without shifting the indices still to
			// visit, while inserting kept pairs at the front keeps them in forward order.
			for (i = glyphs.Count - 1; i >= 0; i--)
			{
				cornersInside = 0;

				for (j = 0; j < glyphs[i].GlyphCorners.Length; j++)
				{
					if (rect.IsPointInRectangle(glyphs[i].GlyphCorners[j]))
					{
						cornersInside++;

						// With partial matches, one inside corner is enough and the scan stops;
						// otherwise all four corners must be inside.
						if (includePartial)
						{
							break; // one corner is enough if we don't need full word
						}
					}
				}

				if (cornersInside == 4 || (cornersInside > 0 && includePartial != false))
				{
					keptOffsets.Insert(0, offsets[2 * i]);
					keptOffsets.Insert(1, offsets[2 * i + 1]);
				}
				else
				{
					glyphs.RemoveAt(i); // remove character
				}
			}

			offsets = keptOffsets.ToArray();

			if (offsets.Length > 0)
			{
				// Starts are rebased so the first kept glyph begins at 0, and widths stay as they
				// are; a glyph dropped between two kept ones widens their gap, which can then
				// yield a space.
				double offsetToSubtract = offsets[0];

				for (i = 0; i < offsets.Length; i += 2)
				{
					offsets[i] = offsets[i] - offsetToSubtract; // offset should be 0
				}
			}

			return offsets;
		}
	}
}
