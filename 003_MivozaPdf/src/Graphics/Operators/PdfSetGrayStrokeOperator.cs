using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;G&quot; color operator.
    /// </summary>
    public class PdfSetGrayStrokeOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGrayStrokeOperator" /> class.
        /// </summary>
        public PdfSetGrayStrokeOperator() : base(PdfContentStreamOperatorType.SetGrayStroke)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGrayStrokeOperator" /> class.
        /// </summary>
        /// <param name="g"></param>
        public PdfSetGrayStrokeOperator(double g) : base(PdfContentStreamOperatorType.SetGrayStroke)
        {
            // Routed through the property so the clamp to 0..1 also applies here.
            G = g;
        }

        double _g;
        /// <summary>
        /// Gets or sets the g.
        /// </summary>
        public double G
        {
            get { return _g; }
            // Clamped to 0..1, for example -1 becomes 0.
            set { _g = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        internal override void Write(Stream cosStream)
        {
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _g });
            base.Write(cosStream);
        }
    }
}
