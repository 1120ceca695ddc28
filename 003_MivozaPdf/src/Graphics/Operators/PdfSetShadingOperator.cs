using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// sh operator.
	/// Paint the shape and color shading described by given shading dictionary, subject to the current clipping path.
	/// </summary>
	public class PdfSetShadingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Holds the container handed over when an existing stream is read; Shading loads from it
		/// lazily and caches the result in the shading field.
		/// </summary>
		PdfCosDictionaryContainer shadingContainer;
		PdfCosName shadingName;
		PdfShading shading;

		/// <summary>
		/// Initializes a new instance of the PdfSetShadingOperator class.
		/// </summary>
		public PdfSetShadingOperator() : base(PdfContentStreamOperatorType.SetShading) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetShadingOperator class with the specified shading ID name.
		/// </summary>
		/// <param name="shadingID">The ID name of an entry in the Shading subdictionary of the current resource dictionary.</param>
		public PdfSetShadingOperator(PdfCosName shadingID) : this(shadingID, null)
		{
		}

		/// <summary>
		/// The container may be null, as it is from the public constructor; Shading then stays
		/// null.
		/// </summary>
		internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer shadingDictionary) : base(PdfContentStreamOperatorType.SetShading)
		{
			shadingName = shadingID;
			shadingContainer = shadingDictionary;
		}

		/// <summary>
		/// Gets or sets the ID name of an entry in the Shading subdictionary of the current resource dictionary.
		/// </summary>
		public PdfCosName ShadingID { get { return shadingName; } set { if (value == null) { throw new System.ArgumentNullException(nameof(ShadingID)); } shadingName = value; } }

		/// <summary>
		/// Gets a shading dictionary object with specified ShadingID, or null.
		/// </summary>
		public PdfShading Shading { get { if (shading == null && shadingContainer != null) { shading = PdfShading.Create(shadingContainer); } return shading; } }

		internal override void Write(Stream stream)
		{
			// Nothing is written while no name is set, so a half-built operator does not produce
			// an operator keyword without its operand.
			if (shadingName != null)
			{
				// The name operand, then a space separator, then the keyword from the base call.
				PdfTokenWriter.WriteAscii(stream, shadingName.Value);
				stream.WriteByte((byte)' ');
				base.Write(stream);
			}
		}
	}
}
