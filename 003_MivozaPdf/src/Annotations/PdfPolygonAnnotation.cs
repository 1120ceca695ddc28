using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a polygon annotation.
    /// </summary>
    public class PdfPolygonAnnotation : PdfPolylineAnnotation
    {
        /// <overloads>
        /// Initializes a new instance of the <see cref="PdfPolygonAnnotation" /> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolygonAnnotation" /> class.
        /// </summary>
        public PdfPolygonAnnotation()
        {
            // This mirrors the polyline constructor with the Polygon subtype, so the appearance
            // closes the path.
            CosDictionary[PdfNames.Subtype] = PdfNames.Polygon;
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            CosDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });

            annotationType = PdfAnnotationType.Polygon;
            RefreshAppearance();
        }

        /// <summary>
        /// As in the base class, wrapping an existing dictionary leaves its appearance untouched.
        /// Only the annotation type is set to Polygon.
        /// </summary>
        internal PdfPolygonAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            annotationType = PdfAnnotationType.Polygon;
        }
    }
}
