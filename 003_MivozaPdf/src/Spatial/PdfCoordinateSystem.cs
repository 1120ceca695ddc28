using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies the base class for coordinate systems.
	/// </summary>
	public abstract class PdfCoordinateSystem
    {
		/// <summary>
		/// Gets or sets the EPSG reference number for coordinate system.
		/// </summary>
		public int EPSG

			{ get => cosCoodinateSystem.GetEntryAsInt("/EPSG", 0);
			// Setting this replaces the stored /EPSG. A missing entry reads as 0.
			set => cosCoodinateSystem[PdfNames.EPSG] = new PdfCosNumber(value);
		}

		/// <summary>
		/// Gets or sets the Well-Known Text (WKT) for coordinate system.
		/// </summary>
		public string WellKnownText

			{ get => cosCoodinateSystem.GetEntryAsString("/WKT", null); set { if (value != null) { cosCoodinateSystem[PdfNames.WKT] = new PdfCosString(value); } else { cosCoodinateSystem[PdfNames.WKT] = null; } } }
		
		internal PdfCosDictionary CosDictionary => cosCoodinateSystem;

		/// <summary>
		/// Wraps the dictionary according to its /Type. It returns null when /Type is missing or is
		/// neither GEOGCS nor PROJCS.
		/// </summary>
		internal static PdfCoordinateSystem FromCosDictionary(PdfCosDictionary dictionary)
		{
			PdfCoordinateSystem system = null;

			PdfCosName type = dictionary[PdfNames.Type] as PdfCosName;

			if (type != null)
			{
				if (type.Value == "/GEOGCS")
				{
					system = new PdfGeographicCoordinateSystem(dictionary);
				}
				else if (type.Value == "/PROJCS")
				{
					system = new PdfProjectedCoordinateSystem(dictionary);
				}
			}

			return system;
		}

		protected PdfCosDictionary cosCoodinateSystem;

		public PdfCoordinateSystem()
		{
			cosCoodinateSystem = new PdfCosDictionary();
		}
	}

	/// <summary>
	/// Represents geographic coordinate system.
	/// </summary>
	public class PdfGeographicCoordinateSystem : PdfCoordinateSystem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfGeographicCoordinateSystem"/> class.
		/// </summary>
		public PdfGeographicCoordinateSystem() : base()
		{
			cosCoodinateSystem[PdfNames.Type] = PdfNames.GEOGCS;
		}

		#region _NonPublic_methods_

		internal PdfGeographicCoordinateSystem(PdfCosDictionary dictionary) : base()
		{
			// The given dictionary is wrapped directly, not copied, so changes write through to
			// it. /Type is not reset.
			cosCoodinateSystem = dictionary;
		}

		#endregion
	}
}
