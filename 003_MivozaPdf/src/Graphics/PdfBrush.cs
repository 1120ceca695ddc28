using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// A solid-color brush.
    /// </summary>
    public class PdfBrush
    {
        /// <summary>
        /// Brush color.
        /// </summary>
        protected PdfColor color;

        /// <summary>
        /// Initializes brush instance with black RGB color.
        /// </summary>
        public PdfBrush() : this(new PdfRgbColor(0, 0, 0))
        {

        }

        /// <summary>
        /// Initializes new instance of <see cref="Mivoza.Pdf.Graphics.PdfBrush"/> class with
        /// specified <see cref="Mivoza.Pdf.Graphics.PdfColor"/>.
        /// </summary>
        /// <param name="color">Brush color.</param>
        public PdfBrush(PdfColor color)
        {
            // Goes through the property so the constructor applies the same pattern-color check as
            // later assignments.
            Color = color;
        }

        /// <summary>
        /// Gets or sets brush color.
        /// </summary>
        public virtual PdfColor Color
        {
            get { return color; }

            set
            {
                // Pattern colors are rejected here because this brush only paints a solid color;
                // null passes the check and is stored.
                PdfPatternColor pattern = value as PdfPatternColor;
                if (pattern != null)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern brush.");
                }

                color = value;
            }
        }
    }
}
