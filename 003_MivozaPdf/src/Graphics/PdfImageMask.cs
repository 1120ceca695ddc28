using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes image mask.
	/// </summary>
	public abstract class PdfImageMask
	{
		#region Constructors

		/// <summary>
		/// Creates instance of image mask.
		/// </summary>
		public PdfImageMask()
		{
		}

		#endregion

		#region Methods

        #region ToCosObject()

        /// <summary>
		/// Converts image mask to pdf primitive.
		/// </summary>
		/// <returns>Pdf primitive that describes the image clipping mask.</returns>
		internal abstract PdfCosObject ToCosObject();

		#endregion

		#endregion
	}
}
