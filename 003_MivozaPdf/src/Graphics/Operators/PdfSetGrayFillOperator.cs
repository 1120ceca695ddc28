using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;g&quot; color operator.
    /// </summary>
    public class PdfSetGrayFillOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGrayFillOperator" /> class.
        /// </summary>
        public PdfSetGrayFillOperator() : base(PdfContentStreamOperatorType.SetGrayFill)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGrayFillOperator" /> class.
        /// </summary>
        /// <param name="g"></param>
        public PdfSetGrayFillOperator(double g) : base(PdfContentStreamOperatorType.SetGrayFill)
        {
            // Set through the property so the value is clamped to 0..1, for example 2 becomes 1.
            G = g;
        }

        double _g;
        /// <summary>
        /// Gets or sets the g.
        /// </summary>
        public double G
        {
            get { return _g; }
            // Clamped to 0..1; NaN fails both tests and is kept.
            set { _g = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        internal override void Write(Stream cosStream)
        {
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _g });
            base.Write(cosStream);
        }
    }
}
