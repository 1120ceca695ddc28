using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// CS operator.
	/// Set the current color space for stroking operations.
	/// </summary>
	public class PdfSetStrokeColorSpaceOperator : PdfContentStreamOperator
	{
		PdfCosName colorSpaceName;
		/// <summary>
		/// Set only through the ColorSpace setter, so a color space passed to the internal
		/// constructor is taken as already registered and is not written to the resources.
		/// </summary>
		bool colorSpaceChanged;
		PdfColorSpace currentColorSpace;

		/// <summary>
		/// Initializes a new instance of the PdfSetStrokeColorSpaceOperator class.
		/// </summary>
		public PdfSetStrokeColorSpaceOperator() : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSetStrokeColorSpaceOperator class.
		/// </summary>
		/// <param name="colorSpaceID">The ID name of color space of the current resource ColorSpace dictionary that specify what color space to use.</param>
		public PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
			colorSpaceName = colorSpaceID;
		}

		/// <summary>
		/// Used when the color space already exists in the resources; colorSpaceChanged stays
		/// false.
		/// </summary>
		internal PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
		{
			currentColorSpace = colorSpace;
		}

		/// <summary>
		/// Gets or sets the ID name of color space of the current resource ColorSpace dictionary that specify what color space to use.
		/// </summary>
		public PdfCosName ColorSpaceID { get { return colorSpaceName; } set { if (value == null) { throw new System.ArgumentNullException(nameof(ColorSpaceID)); } colorSpaceName = value; } }

		/// <summary>
		/// Gets or sets the color space for stroking operations that follow.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return currentColorSpace;
			}
			set
			{
				// Reference comparison: assigning the same instance again leaves the flag
				// unchanged, and a null space is never written.
				colorSpaceChanged |= !(value == currentColorSpace);
				currentColorSpace = value;
			}
		}

		internal override void Write(Stream stream)
		{
			if (colorSpaceName != null)
			{
				PdfTokenWriter.WriteAscii(stream, colorSpaceName.Value);
				stream.WriteByte((byte)' ');
				base.Write(stream);
				// Registering the color space needs a changed, non-null space and a context; if
				// any of these is missing, only the operator text is written.
				if (colorSpaceChanged && currentColorSpace != null && Context != null)
				{
					PdfCosDictionary resourcesRoot = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resourcesRoot == null)
					{
						// The Resources and ColorSpace dictionaries are created on demand, so the
						// first registration works on a container without resources.
						resourcesRoot = new PdfCosDictionary();
						Context.ContentStreamContainer[PdfNames.Resources] = resourcesRoot;
					}
					PdfCosDictionary collectionRoot = resourcesRoot[PdfNames.ColorSpace] as PdfCosDictionary;
					if (collectionRoot == null)
					{
						collectionRoot = new PdfCosDictionary();
						resourcesRoot[PdfNames.ColorSpace] = collectionRoot;
					}
					// An existing entry under the same name is replaced.
					collectionRoot[colorSpaceName] = currentColorSpace.CosColorSpaceObject;
				}
			}
		}
	}
}
