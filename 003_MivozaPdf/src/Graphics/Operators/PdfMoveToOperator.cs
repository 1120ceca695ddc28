using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;m&quot; content stream operator.
    /// </summary>
    public class PdfMoveToOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfMoveToOperator" /> class.
        /// </summary>
        public PdfMoveToOperator() : base(PdfContentStreamOperatorType.MoveTo)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfMoveToOperator" /> class.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PdfMoveToOperator(double x, double y) : base(PdfContentStreamOperatorType.MoveTo)
        {
            // Coordinates are stored as given; there is no range check.
            _x = x;
            _y = y;
        }

        double _x;
        /// <summary>
        ///   Gets or sets the X.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        double _y;
        /// <summary>
        ///   Gets or sets the Y.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // Writes x then y before the operator name.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _x, _y });
            base.Write(cosStream);
        }
    }
}
