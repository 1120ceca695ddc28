using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;re&quot; content stream operator.
    /// </summary>
    public class PdfRectangleOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfRectangleOperator" /> class.
        /// </summary>
        public PdfRectangleOperator() : base(PdfContentStreamOperatorType.Rectangle)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfRectangleOperator" /> class.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public PdfRectangleOperator(double x, double y, double width, double height) : base(PdfContentStreamOperatorType.Rectangle)
        {
            // Width and height are not checked, so a zero or negative size is kept and written as
            // is.
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        double _x;
        /// <summary>
        ///   Gets or sets the X.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        double _y;
        /// <summary>
        ///   Gets or sets the Y.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        double _width;
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        double _height;
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // The operand order x, y, width, height must match what readers expect for this
            // operator.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _x, _y, _width, _height });
            base.Write(cosStream);
        }
    }
}
