using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;J&quot; content stream operator.
    /// </summary>
    public class PdfSetLineCapOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineCapOperator" /> class.
        /// </summary>
        public PdfSetLineCapOperator() : base(PdfContentStreamOperatorType.SetLineCap)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetLineCapOperator" /> class.
        /// </summary>
        /// <param name="lineCap"></param>
        public PdfSetLineCapOperator(PdfLineCap lineCap) : base(PdfContentStreamOperatorType.SetLineCap)
        {
            _lineCap = lineCap;
        }

        PdfLineCap _lineCap;
        /// <summary>
        /// Gets or sets the line cap.
        /// </summary>
        public PdfLineCap LineCap
        {
            get { return _lineCap; }
            set { _lineCap = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // The enum is written as its integer value; values outside the defined members are not
            // checked.
            PdfTokenWriter.WriteInteger(cosStream, new long[] { (int)_lineCap });
            base.Write(cosStream);
        }
    }
}
