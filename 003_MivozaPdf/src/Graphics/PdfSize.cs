using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Stores an ordered pair of floating-point numbers, typically the width and height of a rectangle.
    /// </summary>
    public class PdfSize
    {
        /// <summary>
        /// Initializes a new instance of the PdfSize class.
        /// </summary>
        public PdfSize()
        {
            // The default size is zero by zero.
            m_width = (double)0;
            m_height = (double)0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfSize class from the specified dimensions.
        /// </summary>
        /// <param name="width">The width component of this PdfSize.</param>
        /// <param name="height">The height component of this PdfSize.</param>
        public PdfSize(double width, double height)
        {
            m_width = width;
            m_height = height;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the horizontal component of this PdfSize.
        /// </summary>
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
        /// Gets or sets the vertical component of this PdfSize.
        /// </summary>
        public double Height
        {
            get
            {
                return m_height;
            }
            set
            {
                m_height = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Converts this PdfSize to a human-readable string.
        /// </summary>
        /// <returns>A string that represents this PdfSize.</returns>
        public override string ToString()
        {
            // No culture is passed, so the decimal separator follows the current culture. (2.5, 3)
            // gives "[2.5, 3]" only where '.' is the separator.
            return String.Format("[{0:0.########}, {1:0.########}]", m_width, m_height);
        }

        #endregion Methods

        #region Fields

        double m_width;
        double m_height;

        #endregion Fields
    }
}
