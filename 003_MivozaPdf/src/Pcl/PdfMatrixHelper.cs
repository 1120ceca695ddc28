namespace Mivoza.Pdf.Pcl
{
    internal static class PdfMatrixHelper
    {
        /// <summary>
        /// The form matrix that turns a box by the given rotation (see ConditionService.ToggleControl).
        /// </summary>
        internal static double[] CreateRotationMatrix(double[] box, int rotation)
        {
            return ConditionService.ToggleControl(box, rotation);
        }
    }
}
