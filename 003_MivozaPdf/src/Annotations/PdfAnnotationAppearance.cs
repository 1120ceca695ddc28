namespace Mivoza.Pdf.Annotations
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents an appearance for PDF annotation.
	/// </summary>
	public class PdfAnnotationAppearance : PdfFormXObject
	{
		/// <summary>
		/// Initializes a new instance of the PdfAnnotationAppearance class.
		/// </summary>
		/// <param name="width">A value of the appearance width in default user space units.</param>
		/// <param name="height">A value of the appearance height in default user space units.</param>
		public PdfAnnotationAppearance(double width, double height) : base(width, height)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfAnnotationAppearance class from an existing COS stream object.
		/// </summary>
		/// <param name="cosAppearanceStream">A PdfCosStream that represents annotation appearance object read from document.</param>
		internal PdfAnnotationAppearance(PdfCosStream cosAppearanceStream) : base(cosAppearanceStream)
		{
		}

		internal virtual int Rotation
		{
			get
			{
				return 0;
			}
			set
			{
				// Builds a matrix that turns the box by the given angle and moves it back to the
				// origin.
				double[] bbox = (this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray).LoadIcon();
				double[] matrix = null;

				switch (value)
				{
					case 0:
						// For a box 10, 20, 110, 70 and angle 0 this is a plain shift by -10, -20.
						matrix = new double[] { 1, 0, 0, 1, -bbox[0], -bbox[1] };
						break;
					case 90:
					case -270:
						// Turning 90 degrees puts the box's top at x = 0, so the shift uses
						// bbox[3] and -bbox[0].
						matrix = new double[] { 0, 1, -1, 0, bbox[3], -bbox[0] };
						break;
					case 180:
					case -180:
						matrix = new double[] { -1, 0, 0, -1, bbox[2], bbox[3] };
						break;
					case -90:
					case 270:
						matrix = new double[] { 0, -1, 1, 0, -bbox[1], bbox[2] };
						break;
				}

				// Any other angle leaves the matrix null when it is passed here.
				this.ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
			}
		}
	}
}
