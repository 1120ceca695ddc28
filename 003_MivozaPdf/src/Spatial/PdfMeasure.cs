using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents a base class that encapsulates the measure dictionary features.
	/// </summary>
	public abstract class PdfMeasure
	{
		/// <summary>
		/// New measures get a fresh dictionary typed /Measure.
		/// </summary>
		public PdfMeasure() { cosMeasure = new PdfCosDictionaryContainer(); cosMeasure[PdfNames.Type] = PdfNames.Measure; }

		/// <summary>
		/// Gets or sets the backing COS dictionary.
		/// </summary>
		internal PdfCosDictionary CosDictionary { get => cosMeasure; set => cosMeasure = value; }

		/// <summary>
		/// Only the /GEO subtype is recognized. Any other or missing subtype returns null.
		/// </summary>
		internal static PdfMeasure FromCosDictionary(PdfCosDictionary dictionary)
		{
			PdfMeasure measure = null;

			PdfCosName subtype = dictionary[PdfNames.Subtype] as PdfCosName;

			if (subtype != null && subtype.Value == "/GEO")
			{
				measure = new PdfGeospatialMeasure(dictionary);
			}

			return measure;
		}

		protected PdfCosDictionary cosMeasure;
	}
}
