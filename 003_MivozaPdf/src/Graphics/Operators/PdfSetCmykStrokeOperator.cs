using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;K&quot; color operator.
    /// </summary>
    public class PdfSetCmykStrokeOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCmykStrokeOperator" /> class.
        /// </summary>
        public PdfSetCmykStrokeOperator() : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCmykStrokeOperator" /> class.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="m"></param>
        /// <param name="y"></param>
        /// <param name="k"></param>
        public PdfSetCmykStrokeOperator(double c, double m, double y, double k) : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
            // Routed through the properties so constructor values are clamped to 0..1 as well.
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        double _c;
        /// <summary>
        /// Gets or sets the c.
        /// </summary>
        public double C
        {
            get { return _c; }
            // Clamped to 0..1; NaN passes through both comparisons unchanged.
            set { _c = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        double _m;
        /// <summary>
        /// Gets or sets the m.
        /// </summary>
        public double M
        {
            get { return _m; }
            set { _m = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        double _y;
        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        double _k;
        /// <summary>
        /// Gets or sets the k.
        /// </summary>
        public double K
        {
            get { return _k; }
            set { _k = value < 0d ? 0d : (value > 1d ? 1d : value); }
        }

        internal override void Write(Stream cosStream)
        {
            // Writes c, m, y, k in that order before the operator name.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _c, _m, _y, _k });
            base.Write(cosStream);
        }
    }
}
