namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides access to font, pen and brush used to display a string. 
    /// If left null a suitable font, coresponding a stroke pen with black color, and solid brush
    /// with black color will be chosen.
    /// </summary>
    public class PdfStringAppearanceOptions
    {
        /// <summary>
        /// Initializes a new instance of PdfStringAppearanceOptions class.
        /// </summary>
        public PdfStringAppearanceOptions()
        {
            // The brush defaults to black. Font and pen stay null, which lets a suitable font and
            // pen be chosen.
            m_font = null;
            m_pen = null;
            m_brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
        }

        /// <summary>
        /// Initializes a new instance of PdfStringAppearanceOptions class.
        /// </summary>
        /// <param name="font">Font.</param>
        /// <param name="pen">Stroke pen.</param>
        /// <param name="brush">Brush used to fill shapes.</param>
        public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
        {
            // No null checks are made. Any argument may be null.
            m_font = font;
            m_pen = pen;
            m_brush = brush;
        }

        #region Properties

        /// <summary>
        /// Standard font to be used for the display of the text (optional).
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return m_font;
            }
            set
            {
                m_font = value;
            }
        }

        /// <summary>
        /// Pen used to stroke shapes (optional).
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return m_pen;
            }
            set
            {
                m_pen = value;
            }
        }

        /// <summary>
        /// Brush used to fill the shapes (optional).
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return m_brush;
            }
            set
            {
                m_brush = value;
            }
        }

        #endregion Properties

        #region Fields

        private PdfFont m_font;
        private PdfPen m_pen;
        private PdfBrush m_brush;

        #endregion Fields
    }
}
