using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a base class for tiling patterns.
    /// </summary>
    public abstract class PdfTilingPattern : PdfPattern
    {
        /// <summary>
        /// Form container for tiling pattern.
        /// </summary>
        protected PdfFormXObject patternContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfTilingPattern"/> class with specified width and height.
        /// </summary>
        /// <param name="width">The tiling cell width.</param>
        /// <param name="height">The tiling cell height.</param>
        public PdfTilingPattern(double width, double height)
        {
            // The tile is built as a form XObject and then its dictionary is turned into a
            // pattern, so the form's drawing graphics can be reused to paint one cell.
            patternContainer = new PdfFormXObject(width, height);
            patternContainer.ContentStreamContainer[PdfNames.Type] = PdfNames.Pattern;
            // Clearing the Subtype is needed because a pattern dictionary is not a form; leaving
            // the form subtype would describe the object as both.
            patternContainer.ContentStreamContainer[PdfNames.Subtype] = null;
            // PatternType 1 marks a tiling pattern; subclasses set PaintType afterwards to choose
            // colored or uncolored.
            patternContainer.ContentStreamContainer[PdfNames.PatternType] = new PdfCosNumber(1);
            patternContainer.ContentStreamContainer[PdfNames.TilingType] = new PdfCosNumber(1);
            // The steps start equal to the cell size, so for a 20 x 10 cell, tiles repeat every 20
            // units across and 10 up, with no gap or overlap.
            patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(width);
            patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(height);
        }

        /// <summary>
        /// Gets or sets pattern container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFormXObject PatternContainer
        {
            get
            {
                return patternContainer;
            }

            set
            {
                patternContainer = value;
            }
        }

        /// <summary>
        /// Gets the container to toggle active container, to and from annotations or resources.
        /// </summary>
        internal override PdfCosDictionaryContainer CosDictionary
        {
            get
            {
                return patternContainer.ContentStreamContainer;
            }
        }

        /// <summary>
        /// Gets the graphics that contains drawing instructions for pattern.
        /// </summary>
        public PdfGraphics Graphics
        {
            get
            {
                return patternContainer.Graphics;
            }
        }

        /// <summary>
        /// Gets the pattern width.
        /// </summary>
        public double Width
        {
            get
            {
                return patternContainer.Width;
            }
        }

        /// <summary>
        /// Gets the pattern height.
        /// </summary>
        public double Height
        {
            get
            {
                return patternContainer.Height;
            }
        }

        /// <summary>
        /// Gets or sets a distance in the x direction between origins of horizontally adjacent cells.
        /// </summary>
        public double XStep
        {
            get
            {
                // Reads back the stored number, falling back to 0 when the entry is absent.
                return patternContainer.ContentStreamContainer.GetEntryAsNumber("/XStep", 0);
            }

            set
            {
                // Changing the step does not resize the cell; a step larger than Width leaves
                // gaps, a smaller one makes tiles overlap.
                patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets a distance in the y direction between origins of vertically adjacent cells.
        /// </summary>
        public double YStep
        {
            get
            {
                return patternContainer.ContentStreamContainer.GetEntryAsNumber("/YStep", 0);
            }

            set
            {
                patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(value);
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
                PdfCosArray matrixArray = patternContainer.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;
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

                // Assigning null stores null under the Matrix key, so setting the property to null
                // clears the transformation.
                patternContainer.ContentStreamContainer[PdfNames.Matrix] = matrixArray;
            }
        }
    }
}
