using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;BMC&quot; content stream operator: a tag operand, written like &quot;MP&quot;.
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfDefineMarkedContentOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentOperator" /> class.
        /// </summary>
        public PdfBeginMarkedContentOperator() : base(PdfContentStreamOperatorType.BeginMarkedContent, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentOperator" /> class.
        /// </summary>
        /// <param name="tag"></param>
        public PdfBeginMarkedContentOperator(PdfCosName tag) : base(PdfContentStreamOperatorType.BeginMarkedContent, tag)
        {
        }
    }
}
