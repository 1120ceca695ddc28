using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;Td&quot; content stream operator.
    /// </summary>
    public class PdfMoveTextPositionOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfMoveTextPositionOperator" /> class.
        /// </summary>
        public PdfMoveTextPositionOperator() : base(PdfContentStreamOperatorType.MoveTextPosition)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfMoveTextPositionOperator" /> class.
        /// </summary>
        /// <param name="tx"></param>
        /// <param name="ty"></param>
        public PdfMoveTextPositionOperator(double tx, double ty) : base(PdfContentStreamOperatorType.MoveTextPosition)
        {
            // Offsets are relative and stored unchecked; zero leaves the position where it was.
            _tx = tx;
            _ty = ty;
        }

        double _tx;
        /// <summary>
        /// Gets or sets TX text position.
        /// </summary>
        public double TX
        {
            get { return _tx; }
            set { _tx = value; }
        }

        double _ty;
        /// <summary>
        /// Gets or sets TY text position.
        /// </summary>
        public double TY
        {
            get { return _ty; }
            set { _ty = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // Writes tx then ty before the operator name.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _tx, _ty });
            base.Write(cosStream);
        }
    }
}
