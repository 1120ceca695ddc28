using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents the page transformation that collects the content stream operators of a page.
	/// </summary>
	internal class CollectOperatorsTransform : PdfPageTransform
	{
		#region Constructors

		internal CollectOperatorsTransform()
		{
			m_operators = new PdfContentStreamOperatorCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the collected content stream operators.
		/// </summary>
		internal PdfContentStreamOperatorCollection Operators
		{
			get
			{
				return m_operators;
			}
		}

		#endregion

		#region Methods

		internal override void TransformContent()
		{
			// A fresh output stream and operator list are prepared before Setup, as the parser
			// writes into them.
			transformedStreams.Push(new PdfBlockStream());
			outputOperators = new List<PdfContentStreamOperator>();
			Setup();

			// Contents may be an array of streams or a single stream; both are parsed.
			PdfCosArray contents = context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			PdfCosStream singleStream = context.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
			if (contents != null)
			{
				ContentStreamOperatorParser parser = new ContentStreamOperatorParser(this);
				parser.Context = context;
				for (int i = 0; i < contents.Length; ++i)
				{
					PdfCosStream stream = contents[i] as PdfCosStream;
					if (stream != null)
					{
						parser.ParseContent(stream.DecodedStream, false, false);
					}
				}
				// Parsing ends once after all content streams, so operators that span stream
				// boundaries are handled as one sequence.
				parser.HandleEndParsing();
			}
			else if (singleStream != null)
			{
				ContentStreamOperatorParser parser = new ContentStreamOperatorParser(this);
				parser.Context = context;
				parser.ParseContent(singleStream.DecodedStream, false, false);
				parser.HandleEndParsing();
			}

			CleanUp();
		}

		/// <summary>
		/// Applies the specified content stream operator transformation on the content stream and does not redirect the output to the output collection by default. The transformed operator must be added to the output collection.
		/// </summary>
		/// <param name="input">The input content stream operator.</param>
		/// <param name="output">The transformed output content stream operator collection.</param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Every operator is recorded, but only form XObject displays are passed on to the
			// output.
			m_operators.Add(input);

			PdfDisplayFormXObjectOperator op1 = input as PdfDisplayFormXObjectOperator;
			if (op1 != null)
			{
				output.Add(op1);
			}
		}
		#endregion

		#region Fields

		PdfContentStreamOperatorCollection m_operators;

		#endregion
	}
}
