using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;BDC&quot; content stream operator: a tag and a property list, written like &quot;DP&quot;.
    /// </summary>
    public class PdfBeginMarkedContentPropertyListOperator : PdfDefineMarkedContentPropertyListOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentPropertyListOperator" /> class.
        /// </summary>
        public PdfBeginMarkedContentPropertyListOperator() : base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList, null, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentPropertyListOperator" /> class.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="properties"></param>
        public PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties) :
            base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList, tag, properties)
        {
        }
    }
}
