using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a shading pattern.
    /// </summary>
    public class PdfShadingPattern : PdfPattern
    {
        PdfCosDictionaryContainer dictionaryContainer;
        PdfShading shading;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfShadingPattern"/> class.
        /// </summary>
        public PdfShadingPattern()
        {
            // Unlike tiling patterns, a shading pattern has no content stream, so a plain
            // dictionary is enough.
            dictionaryContainer = new PdfCosDictionaryContainer();

            dictionaryContainer[PdfNames.Type] = PdfNames.Pattern;
            // PatternType 2 marks a shading pattern; it paints nothing until Shading is set.
            dictionaryContainer[PdfNames.PatternType] = new PdfCosNumber(2);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfShadingPattern"/> class.
        /// </summary>
        /// <param name="shading">The shading for pattern.</param>
        public PdfShadingPattern(PdfShading shading)
            : this()
        {
            Shading = shading;
        }

        /// <summary>
        /// Gets the container to toggle active container, to and from annotations or resources.
        /// </summary>
        internal override PdfCosDictionaryContainer CosDictionary
        {
            get
            {
                return this.dictionaryContainer;
            }
        }

        /// <summary>
        /// Gets or sets the shading that defines the color gradient for pattern.
        /// </summary>
        public PdfShading Shading
        {
            get
            {
                return this.shading;
            }

            set
            {
                this.shading = value;
                if (this.shading != null)
                {
                    // The dictionary stores the shading's DictionaryContainer object, while the field
                    // keeps the wrapper so the getter returns the same instance that was assigned.
                    this.dictionaryContainer[PdfNames.Shading] = this.shading.DictionaryContainer;
                }
                else
                {
                    // Assigning null stores null under the Shading key, keeping the dictionary in
                    // step with the field.
                    this.dictionaryContainer[PdfNames.Shading] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets pattern&#39;s transformation matrix.
        /// </summary>
        public PdfMatrix Matrix
        {
            get
            {
                PdfMatrix matrix = null;
                // A missing entry, or one that is not an array, yields null rather than an
                // identity matrix.
                PdfCosArray matrixArray = this.dictionaryContainer[PdfNames.Matrix] as PdfCosArray;
                if (matrixArray != null)
                {
                    double[] valueArray = matrixArray.LoadIcon();
                    matrix = new PdfMatrix(valueArray);
                }

                return matrix;
            }

            set
            {
                PdfCosArray matrixArray = null;
                if (value != null)
                {
                    // Stored in the six-number order a, b, c, d, e, f, so identity is [1 0 0 1 0
                    // 0].
                    double[] valueArray = new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY };
                    matrixArray = new PdfCosArray(valueArray);
                }

                this.dictionaryContainer[PdfNames.Matrix] = matrixArray;
            }
        }
    }
}
