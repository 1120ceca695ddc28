using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;sc&quot; color operator.
    /// </summary>
    public class PdfSetFillColorOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorOperator" /> class.
        /// </summary>
        public PdfSetFillColorOperator() : base(PdfContentStreamOperatorType.SetFillColor)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorOperator" /> class.
        /// </summary>
        /// <param name="colorComponents"></param>
        public PdfSetFillColorOperator(double[] colorComponents) : base(PdfContentStreamOperatorType.SetFillColor)
        {
            // The constructor does not reject null, though the setter does.
            _colorComponents = colorComponents;
        }

        double[] _colorComponents;
        /// <summary>
        /// Gets or sets the array of color components.
        /// </summary>
        public double[] ColorComponents
        {
            get { return _colorComponents; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorComponents");
                }
                _colorComponents = value;
            }
        }

        internal override void Write(Stream cosStream)
        {
            // The array is passed straight through with no null check; the constructor may have
            // stored null.
            PdfTokenWriter.WriteNumber(cosStream, _colorComponents);
            base.Write(cosStream);
        }
    }
}
