using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;cm&quot; content stream operator.
    /// </summary>
    public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfConcatenateMatrixOperator" /> class.
        /// </summary>
        public PdfConcatenateMatrixOperator() : base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfConcatenateMatrixOperator" /> class.
        /// </summary>
        /// <param name="m11"></param>
        /// <param name="m12"></param>
        /// <param name="m21"></param>
        /// <param name="m22"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public PdfConcatenateMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) :
            base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
            // The six values form the matrix [m11 m12 m21 m22 dx dy]; no check is made, so a
            // singular matrix such as all zeros is stored and written as given.
            _m11 = m11;
            _m12 = m12;
            _m21 = m21;
            _m22 = m22;
            _dx = dx;
            _dy = dy;
        }

        /// <summary>
        /// Defaults to 0, so the parameterless constructor yields an all-zero matrix until each
        /// property is set.
        /// </summary>
        double _m11;
        /// <summary>
        /// Gets or sets m11 of the PDF transformation matrix.
        /// </summary>
        public double M11
        {
            get { return _m11; }
            set { _m11 = value; }
        }

        double _m12;
        /// <summary>
        /// Gets or sets m12 of the PDF transformation matrix.
        /// </summary>
        public double M12
        {
            get { return _m12; }
            set { _m12 = value; }
        }

        double _m21;
        /// <summary>
        /// Gets or sets m21 of the PDF transformation matrix.
        /// </summary>
        public double M21
        {
            get { return _m21; }
            set { _m21 = value; }
        }

        double _m22;
        /// <summary>
        /// Gets or sets m22 of the PDF transformation matrix.
        /// </summary>
        public double M22
        {
            get { return _m22; }
            set { _m22 = value; }
        }

        double _dx;
        /// <summary>
        /// Gets or sets dx of the PDF transformation matrix.
        /// </summary>
        public double DX
        {
            get { return _dx; }
            set { _dx = value; }
        }

        double _dy;
        /// <summary>
        /// Gets or sets dy of the PDF transformation matrix.
        /// </summary>
        public double DY
        {
            get { return _dy; }
            set { _dy = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // Operands are written in this fixed order before the operator name, which the base
            // call appends; swapping the order changes the transform.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _m11, _m12, _m21, _m22, _dx, _dy });
            base.Write(cosStream);
        }
    }
}
