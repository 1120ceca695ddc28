using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;w&quot; content stream operator.
    /// </summary>
    public class PdfSetLineWidthOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineWidthOperator" /> class.
        /// </summary>
        public PdfSetLineWidthOperator() : base(PdfContentStreamOperatorType.SetLineWidth)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineWidthOperator" /> class.
        /// </summary>
        /// <param name="w"></param>
        public PdfSetLineWidthOperator(double w) : base(PdfContentStreamOperatorType.SetLineWidth)
        {
            // No clamp is applied; zero or negative widths are stored as given.
            W = w;
        }

        double _w;
        /// <summary>
        /// Gets or sets the line width.
        /// </summary>
        public double W
        {
            get { return _w; }
            set { _w = value; }
        }

        internal override void Write(Stream cosStream)
        {
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _w });
            base.Write(cosStream);
        }
    }
}
