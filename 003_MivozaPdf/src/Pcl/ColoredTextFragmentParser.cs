/*
 * Extends the text-fragment parser so each fragment also carries the fill brush and stroke pen in
 * force when it was shown. HandleOperator catches colour-space, colour, matrix and line-style
 * operators and writes them into the graphics state on top of the stack. Every other operator,
 * including save and restore, goes to the base parser. When the base parser builds a fragment it
 * calls SetBrushAndPen, which reads that state back and chooses a brush, a pen or both from the
 * text rendering mode.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Pcl
{
	internal class ColoredTextFragmentParser : TextFragmentParser
	{
		public ColoredTextFragmentParser()
		{
		}

		/// <summary>
		/// Nested form parsers are built with this constructor, so they start from the caller's
		/// colours, line style and CTM.
		/// </summary>
		internal ColoredTextFragmentParser(PdfGraphicsState initialState) : base(initialState) { }

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (!IsValidOperator(op, doubleOperands, objectOperands))
			{
				return;
			}

			// The colour handlers write into the top of the graphics-state stack, so a later
			// restore in the base parser drops whatever they set.
			ProcessContext processContext = context as ProcessContext;
			PdfGraphicsState pdfGraphicsState = graphicsState.Peek();

			if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				HandleSetStrokeColorSpace(pdfGraphicsState, processContext.Resources, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				HandleSetFillColorSpace(pdfGraphicsState, processContext.Resources, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColor || op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				HandleSetStrokeColor(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColor || op == PdfContentStreamOperatorType.SetFillColorN)
			{
				HandleSetFillColor(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				HandleSetRgbStroke(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				HandleSetRgbFill(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				HandleSetCmykStroke(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				HandleSetCmykFill(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				HandleSetGrayStroke(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				HandleSetGrayFill(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				HandleSetLineWidth(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				HandleSetLineCap(pdfGraphicsState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				HandleSetLineJoin(pdfGraphicsState, doubleOperands);
			}
			else
			{
				base.HandleOperator(op, doubleOperands, objectOperands);
			}
		}

		protected override void SetBrushAndPen(PdfTextFragment fragment, PdfGraphicsState state)
		{
			// Fill modes and the combined fill-and-stroke modes set a brush; a mode listed in
			// neither check leaves the fragment with no brush and no pen.
			if (state.TextRenderingMode == PdfTextRenderingMode.Fill ||
				state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText ||
				state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText ||
				state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
			{
				// Both values are needed because MakeColor turns the stored components into a
				// colour of that space; if either is missing, the brush is not touched.
				if (state.FillColorSpace != null && state.FillColor != null)
				{
					// A pattern space yields a pattern colour, which needs the pattern brush type
					// rather than a plain PdfBrush.
					if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						fragment.Brush = new PdfPatternBrush(state.FillColorSpace.MakeColor(state.FillColor) as PdfPatternColor);
					}
					else
					{
						fragment.Brush = new PdfBrush(state.FillColorSpace.MakeColor(state.FillColor));
					}
				}
			}

			if (state.TextRenderingMode == PdfTextRenderingMode.StrokeText ||
				state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText ||
				state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText ||
				state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
			{
				// As with the brush, a missing stroke space or stroke colour leaves the pen unset,
				// and the pen width comes from the state's LineWidth.
				if (state.StrokeColorSpace != null && state.StrokeColor != null)
				{
					if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.MakeColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
					}
					else
					{
						fragment.Pen = new PdfPen(state.StrokeColorSpace.MakeColor(state.StrokeColor), state.LineWidth);
					}

					// Cap and join are copied for both pen kinds, so they must follow the
					// construction of whichever pen was chosen.
					fragment.Pen.LineCap = state.LineCap;
					fragment.Pen.LineJoin = state.LineJoin;
				}
			}
		}
	}
}
