using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents PdfFlowDocument default settings for PdfPage an PdfFlowPage respectively.
    /// </summary>
    /// <remarks>
    /// When a PdfFlowDocument object is created a PdfFlowPageDefaults object is created by default. <br/>
    /// It can be overriden with user-defined PdfFlowPageDefaults object. <br/>
    /// As well event PdfFlowPageCreated is available and the event args contain a reference to PdfFlowPageDefaults, that can be modified manually. <br/>
    /// PdfFlowPageDefaults members are applied after the event is raised. <br/>
    /// </remarks>
    public class PdfFlowPageDefaults
    {
        #region Members

        private double m_width;
        private double m_height;
        private int m_rotation;
        private PdfFlowContentMargins m_margins;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new PdfFlowPageDefaults instance.
        /// </summary>
        /// <remarks>
        /// PdfFlowPageDefaults instance is initialied with default Letter format (612 x 792 points)
        /// <see cref="Width" />
        /// <see cref="Height" />
        /// and 36 points for each of margins.
        /// </remarks>
        public PdfFlowPageDefaults() : this(612, 792) {  }

        /// <summary>
        /// Initializes a new PdfFlowPageDefaults instance.
        /// </summary>
        /// <param name="width">Width to use for PdfPage.</param>
        /// <param name="height">Height to use for PdfPage.</param>
        /// <remarks>
        /// <see cref="Width" />
        /// <see cref="Height" />
        /// 36 points for each of margins.
        /// </remarks>
        public PdfFlowPageDefaults(double width, double height)
        {
            m_width = width;
            m_height = height;
            m_rotation = 0;
            m_margins = new PdfFlowContentMargins(36);
        }

        /// <summary>
        ///  Initializes a new PdfFlowPageDefaults instance, that copies the original instance.
        /// </summary>
        /// <param name="source">Source PdfFlowPageDefaults to copy.</param>
        public PdfFlowPageDefaults(PdfFlowPageDefaults source)
        {
            m_width = source.m_width;
            m_height = source.m_height;
            m_rotation = source.m_rotation;
            // The margins are copied into a new object so the copy's margins are separate from the
            // source's.
            m_margins = new PdfFlowContentMargins(source.m_margins);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets <see cref="PdfPage"/> Width.
        /// </summary>
        public double Width 
        {
            get { return m_width; }
            set { m_width = value; }         
        }

        /// <summary>
        /// Gets or sets <see cref="PdfPage"/> Height.
        /// </summary>
        public double Height 
        {
            get { return m_height; }
            set { m_height = value; }         
        }

        /// <summary>
        /// Gets or sets <see cref="PdfPage"/> Rotation.
        /// </summary>    
        /// <exception cref="ArgumentOutOfRangeException">value is not 0 or 90 or 180 or 270.</exception>
        public int Rotation 
        {
            get { return m_rotation; }
            set
            {
                // Only right-angle rotations are accepted. Any other value throws and keeps the
                // old rotation.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        m_rotation = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Rotation");
                }
            }
        }

        /// <summary>
        /// Gets <see cref="PdfPage"/> inner margins.
        /// </summary>        
        public PdfFlowContentMargins Margins 
        {
            // There is no setter. Margins are changed through the returned object.
            get { return m_margins; }            
        }

        #endregion

    }
}
