using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a pen used to draw lines and curves.
    /// </summary>
    public class PdfPen
    {
        /// <summary>
        /// Initializes a new instance of the PdfPen class that has the specified color and width.
        /// </summary>
        /// <param name="color">The PdfColor of this pen.</param>
        /// <param name="width">The width of this pen.</param>
        public PdfPen(PdfColor color, double width)
        {
            // Assigning through the properties runs the Color setter, so a pattern color is
            // rejected here. In a subclass, the override's rules apply.
            this.Color = color;
            this.Width = width;
            this.LineJoin = PdfLineJoin.Miter;
            this.LineCap = PdfLineCap.Flat;
            this.DashOffset = (double)0;
            this.DashPattern = null;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPen class with default settings.
        /// </summary>
        public PdfPen()
            : this(new PdfRgbColor(), (double)1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfPen class from the specified existing PdfPen and copies the properties of the specified PdfPen.
        /// </summary>
        /// <param name="pen">The pen to clone.</param>
        public PdfPen(PdfPen pen)
        {
            if (pen == null)
                throw new System.ArgumentNullException("pen");

            // Pattern pens are rejected before any field is copied.
            if (pen is PdfPatternPen)
                throw new System.ArgumentException("A pen cannot created from a pattern pen.");

            // The color is copied and the dash array cloned, so the new pen shares no mutable
            // state with the source. A null color stays null.
            if (pen.Color != null)
                color = pen.Color.Copy();

            m_width = pen.Width;
            m_lineJoin = pen.LineJoin;
            m_lineCap = pen.LineCap;

            if (pen.DashPattern != null)
                m_dashPattern = (double[])pen.DashPattern.Clone();

            m_dashOffset = pen.DashOffset;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the color of this PdfPen.
        /// </summary>
        /// <returns>The Color of this pen.</returns>
        public virtual PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // Null is accepted here. Only pattern colors are refused.
                if (value is PdfPatternColor)
                    throw new System.ArgumentException("A pattern color can be used only with a pattern pen.");

                color = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of this PdfPen.
        /// </summary>
        /// <returns>The width of this pen.</returns>
        public double Width
        {
            get
            {
                return m_width;
            }
            set
            {
                m_width = value;
            }
        }

        /// <summary>
        /// Gets or sets the join style for the ends of the two overlapping lines.
        /// </summary>
        /// <returns>The PdfLineJoin style for this pen.</returns>
        public PdfLineJoin LineJoin
        {
            get
            {
                return m_lineJoin;
            }
            set
            {
                m_lineJoin = value;
            }
        }

        /// <summary>
        /// Gets or sets the cap style used at the end of the lines.
        /// </summary>
        /// <returns>The PdfLineCap style used at the end of lines.</returns>
        public PdfLineCap LineCap
        {
            get
            {
                return m_lineCap;
            }
            set
            {
                m_lineCap = value;
            }
        }

        /// <summary>
        /// Gets or sets phase where the dash pattern starts.
        /// </summary>
        public double DashOffset
        {
            get
            {
                return m_dashOffset;
            }
            set
            {
                m_dashOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets evenly spaced dash lengths.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return m_dashPattern;
            }
            set
            {
                // Clearing the pattern also resets the offset to 0, because an offset has no
                // meaning without dashes.
                m_dashPattern = value;

                if (m_dashPattern == null)
                    m_dashOffset = 0.0f;
            }
        }

        #endregion Properties

        #region Fields

        protected PdfColor color;
        private double m_width;
        private PdfLineJoin m_lineJoin;
        private PdfLineCap m_lineCap;
        private double m_dashOffset;
        private double[] m_dashPattern;

        #endregion Fields
    }
}
