using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;scn&quot; color operator.
    /// </summary>
    public class PdfSetFillColorNOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorNOperator" /> class.
        /// </summary>
        public PdfSetFillColorNOperator() : base(PdfContentStreamOperatorType.SetFillColorN)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorNOperator" /> class.
        /// </summary>
        /// <param name="colorComponents"></param>
        /// <param name="patternID"></param>
        public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID) :
            base(PdfContentStreamOperatorType.SetFillColorN)
        {
            // Both values may be null; whichever is null is omitted from the output.
            _colorComponents = colorComponents;
            _patternID = patternID;
        }

        double[] _colorComponents;
        /// <summary>
        /// Gets or sets the array of color components.
        /// </summary>
        public double[] ColorComponents
        {
            get { return _colorComponents; }
            // The array is held by reference, not copied, and may be set to null here, unlike the
            // plain fill-color operator.
            set { _colorComponents = value; }
        }

        PdfCosName _patternID;
        /// <summary>
        /// Gets or sets the pattern ID.
        /// </summary>
        public PdfCosName PatternID
        {
            get { return _patternID; }
            set { _patternID = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // Components are written first and the pattern name last, the order this operator's
            // operands take.
            if (_colorComponents != null)
            {
                PdfTokenWriter.WriteNumber(cosStream, _colorComponents);
            }
            if (_patternID != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _patternID.Value);
                cosStream.WriteByte((byte)' ');
            }
            base.Write(cosStream);
        }
    }
}
