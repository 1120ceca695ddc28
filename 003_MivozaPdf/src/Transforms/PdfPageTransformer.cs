using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents the PDF page transformer that enables applying the transformation over the page.
	/// </summary>
	public class PdfPageTransformer
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPageTransformer"/> class using the specifed page.
		/// </summary>
		/// <param name="page">The page to transform.</param>
		public PdfPageTransformer(PdfPage page)
		{
			if (page == null)
			{
				throw new ArgumentNullException("page");
			}

			m_page = page;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Applies specified transformation over the page.
		/// </summary>
		/// <param name="pageTransform">The PDF page transform to apply over the PDF page.</param>
		public void ApplyTransform(PdfPageTransform pageTransform)
		{
			// The context must be set before PrintCondition, because the transform reads resources
			// and contents from it.
			pageTransform.Context = m_page;
			pageTransform.TransformContent();
		}
		#endregion

		#region Fields

		PdfPage m_page;

		#endregion
	}
}
