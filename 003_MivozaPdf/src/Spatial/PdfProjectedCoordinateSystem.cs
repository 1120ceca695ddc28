using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// A projected coordinate system references a geographic coordinate system and also specifies a process by which latitudes and longitudes are converted to a planar xy-coordinate systems.
    /// </summary>
    public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
    {
        /// <summary>
        /// Initializes a new instance of the PdfProjectedCoordinateSystem class.
        /// </summary>
        public PdfProjectedCoordinateSystem()
            : base()
        {
            cosCoodinateSystem[PdfNames.Type] = PdfNames.PROJCS;
        }

        /// <summary>
        /// Wraps an existing dictionary without adding or checking its Type entry.
        /// </summary>
        internal PdfProjectedCoordinateSystem(PdfCosDictionary dictionary)
        {
            cosCoodinateSystem = dictionary;
        }
    }
}
