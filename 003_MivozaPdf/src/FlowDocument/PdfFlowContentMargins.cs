using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Defines content margins.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfFlowContentMargins
    {
        private double m_left;
        private double m_right;
        private double m_top;
        private double m_bottom;

        /// <summary>
        /// Creates instance of PdfFlowContentMargins class.
        /// </summary>
        public PdfFlowContentMargins()
            : this(0)
        {
        }

        /// <summary>
        /// Creates instance of PdfFlowContentMargins class.
        /// </summary>
        /// <param name="margins">All margin sides size.</param>
        public PdfFlowContentMargins(double margins)
            : this(margins, margins, margins, margins)
        {
        }

        /// <summary>
        /// Creates instance of PdfFlowContentMargins class.
        /// </summary>
        /// <param name="left">Left margin size.</param>
        /// <param name="right">Right margin size.</param>
        /// <param name="top">Top margin size.</param>
        /// <param name="bottom">Bottom margin size.</param>
        public PdfFlowContentMargins(double left, double right, double top, double bottom)
        {
            // Values are stored as given; negative sizes are not rejected.
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
        }

        /// <summary>
        /// Creates instance of PdfFlowContentMargins class.
        /// </summary>
        /// <param name="margins">Content margins to use.</param>
        public PdfFlowContentMargins(PdfFlowContentMargins margins)
        {
            // Copies the four values, so later changes to the source do not affect this instance.
            if (margins == null)
            {
                throw new ArgumentNullException("margins");
            }

            m_left = margins.m_left;
            m_right = margins.m_right;
            m_top = margins.m_top;
            m_bottom = margins.m_bottom;
        }

        /// <summary>
        /// Left margin size.
        /// </summary>
        public double Left
        {
            get { return m_left; }
            set { m_left = value; }
        }

        /// <summary>
        /// Right margin size.
        /// </summary>
        public double Right
        {
            get { return m_right; }
            set { m_right = value; }
        }

        /// <summary>
        /// Top margin size.
        /// </summary>
        public double Top
        {
            get { return m_top; }
            set { m_top = value; }
        }

        /// <summary>
        /// Bottom margin size.
        /// </summary>
        public double Bottom
        {
            get { return m_bottom; }
            set { m_bottom = value; }
        }
    }
}
