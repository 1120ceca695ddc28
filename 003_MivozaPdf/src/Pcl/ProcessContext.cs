/*
 * Holds the state that a content-stream parser shares with every nested form parser it creates:
 * the resources being searched, font decoders and metrics cached per font dictionary, and the
 * forms being parsed. Resources is swapped while a form is parsed and put back afterwards.
 * Encodings and ExtractionOptions start null unless a caller assigns them.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
	internal class ProcessContext
	{
		PdfCosDictionary resources;
		Dictionary<PdfCosDictionary, FontDecoder> fontDecoders;
		Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;
		PdfEncodingCollection encodings;
		PdfTextExtractionOptions extractionOptions;
		/// <summary>
		/// Forms on the current parse path; a form already in the set is not parsed again inside
		/// itself.
		/// </summary>
		HashSet<PdfCosStream> activeForms;

		internal ProcessContext(PdfCosDictionary resources)
		{
			this.resources = resources;
			fontDecoders = new Dictionary<PdfCosDictionary, FontDecoder>();
			fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
			activeForms = new HashSet<PdfCosStream>();
		}

		internal HashSet<PdfCosStream> ActiveForms
		{
			get
			{
				return activeForms;
			}
		}

		internal PdfCosDictionary Resources
		{
			get
			{
				return resources;
			}

			set
			{
				resources = value;
			}
		}

		internal Dictionary<PdfCosDictionary, FontDecoder> FontDecoders
		{
			get
			{
				return fontDecoders;
			}
		}

		internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetrics
		{
			get
			{
				return fontMetrics;
			}
		}

		internal PdfEncodingCollection Encodings
		{
			get
			{
				return encodings;
			}

			set
			{
				encodings = value;
			}
		}

		internal PdfTextExtractionOptions ExtractionOptions
		{
			get
			{
				return extractionOptions;
			}

			set
			{
				extractionOptions = value;
			}
		}
	}
}
