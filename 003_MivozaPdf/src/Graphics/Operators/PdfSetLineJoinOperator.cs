using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;j&quot; content stream operator.
    /// </summary>
    public class PdfSetLineJoinOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineJoinOperator" /> class.
        /// </summary>
        public PdfSetLineJoinOperator() : base(PdfContentStreamOperatorType.SetLineJoin)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineJoinOperator" /> class.
        /// </summary>
        /// <param name="lineJoin"></param>
        public PdfSetLineJoinOperator(PdfLineJoin lineJoin) : base(PdfContentStreamOperatorType.SetLineJoin)
        {
            _lineJoin = lineJoin;
        }

        PdfLineJoin _lineJoin;
        /// <summary>
        /// Gets or sets the line join.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get { return _lineJoin; }
            set { _lineJoin = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // Written as the enum's integer value, with no range check.
            PdfTokenWriter.WriteInteger(cosStream, new long[] { (int)_lineJoin });
            base.Write(cosStream);
        }
    }
}
