using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;i&quot; content stream operator.
    /// </summary>
    public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator" /> class.
        /// </summary>
        public PdfSetFlatnessToleranceOperator() : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator" /> class.
        /// </summary>
        /// <param name="i"></param>
        public PdfSetFlatnessToleranceOperator(double i) : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
            _i = i;
        }

        double _i;
        /// <summary>
        /// Gets or sets the flatness tolerance.
        /// </summary>
        public double I
        {
            get { return _i; }
            // Clamped to 0..100, for example 150 becomes 100 and -5 becomes 0; the constructor
            // writes the field directly and skips this clamp.
            set { _i = value < 0d ? 0d : (value > 100d ? 100d : value); }
        }

        internal override void Write(Stream cosStream)
        {
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _i });
            base.Write(cosStream);
        }
    }
}
