using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;M&quot; content stream operator.
    /// </summary>
    public class PdfSetMiterLimitOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetMiterLimitOperator" /> class.
        /// </summary>
        public PdfSetMiterLimitOperator() : base(PdfContentStreamOperatorType.SetMiterLimit)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetMiterLimitOperator" /> class.
        /// </summary>
        /// <param name="m"></param>
        public PdfSetMiterLimitOperator(double m) : base(PdfContentStreamOperatorType.SetMiterLimit)
        {
            // Stored unchecked; any value, including zero or negative, is written as is.
            _m = m;
        }

        double _m;
        /// <summary>
        /// Gets or sets the miter limit.
        /// </summary>
        public double M
        {
            get { return _m; }
            set { _m = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // One operand followed by the operator name.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _m });
            base.Write(cosStream);
        }
    }
}
