using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;k&quot; color operator.
    /// </summary>
    public class PdfSetCmykFillOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCmykFillOperator" /> class.
        /// </summary>
        public PdfSetCmykFillOperator() : base(PdfContentStreamOperatorType.SetCmykFill)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCmykFillOperator" /> class.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="m"></param>
        /// <param name="y"></param>
        /// <param name="k"></param>
        public PdfSetCmykFillOperator(double c, double m, double y, double k) :
            base(PdfContentStreamOperatorType.SetCmykFill)
        {
            // Set through the properties so the constructor's values are clamped too; for example
            // 1.5 becomes 1 and -0.2 becomes 0.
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
            // Each component is clamped to 0..1, for example 1.5 is stored as 1; NaN fails both
            // tests and is stored unchanged.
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
