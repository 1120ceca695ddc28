using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an ordered pair of x and y coordinates that define a point in a two-dimensional plane.
    /// </summary>
    public class PdfPoint
    {
        /// <summary>
        /// Initializes a new instance of the PdfPoint class with both coordinates set to zero. 
        /// </summary>
        public PdfPoint()
        {
            // The default point is the origin.
            m_x = 0;
            m_y = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPoint class with the specified coordinates. 
        /// </summary>
        /// <param name="x">The horizontal position of the point.</param>
        /// <param name="y">The vertical position of the point.</param>
        public PdfPoint(double x, double y)
        {
            m_x = x;
            m_y = y;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPoint class from another PdfPoint. 
        /// </summary>
        /// <param name="point">Another PdfPoint.</param>
        public PdfPoint(PdfPoint point)
        {
            // Unlike the PdfMatrix copy constructor, a null source throws here.
            if (point == null)
                throw new ArgumentNullException("point");

            m_x = point.m_x;
            m_y = point.m_y;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the X-coordinate of this PdfPoint.
        /// </summary>
        public double X
        {
            get
            {
                return m_x;
            }
            set
            {
                m_x = value;
            }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of this PdfPoint.
        /// </summary>
        public double Y
        {
            get
            {
                return m_y;
            }
            set
            {
                m_y = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Converts this PdfPoint to a human-readable string.
        /// </summary>
        public override string ToString()
        {
            // The invariant culture keeps '.' as the decimal separator. Up to eight decimals are
            // shown and trailing zeros dropped: (1.5, 2) gives "X: 1.5; Y: 2".
            return String.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", m_x, m_y);
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// These fields are internal so PdfMatrix can read and write coordinates directly.
        /// </summary>
        internal double m_x;
        internal double m_y;

        #endregion Fields
    }
}
