using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;d&quot; content stream operator.
    /// </summary>
    public class PdfSetLineDashPatternOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator" /> class.
        /// </summary>
        public PdfSetLineDashPatternOperator() : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator" /> class.
        /// </summary>
        /// <param name="dashArray"></param>
        /// <param name="dashPhase"></param>
        public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase) : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
            _dashArray = dashArray;
            _dashPhase = dashPhase;
        }

        double[] _dashArray;
        /// <summary>
        /// Gets or sets the dash array.
        /// </summary>
        public double[] DashArray
        {
            get { return _dashArray; }
            set { _dashArray = value; }
        }

        double _dashPhase;
        /// <summary>
        /// Gets or sets the dash phase.
        /// </summary>
        public double DashPhase
        {
            get { return _dashPhase; }
            set { _dashPhase = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // The brackets are always written, so a null or empty array gives an empty dash array,
            // meaning a solid line.
            cosStream.WriteByte((byte)'[');
            if (_dashArray != null)
            {
                PdfTokenWriter.WriteNumber(cosStream, _dashArray);
            }
            cosStream.WriteByte((byte)']');
            cosStream.WriteByte((byte)' ');
            // The phase follows the array and is written even when the array is empty.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _dashPhase });
            base.Write(cosStream);
        }
    }
}
