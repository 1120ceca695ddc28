namespace Mivoza.Pdf.Pcl
{
    internal static class PdfMatrixHelper
    {
        /// <summary>
        /// The form matrix that turns a box by the given rotation (see PdfOperatorWriter.GetRotationMatrix).
        /// </summary>
        internal static double[] CreateRotationMatrix(double[] box, int rotation)
        {
            return PdfOperatorWriter.GetRotationMatrix(box, rotation);
        }
    }
}
