namespace Mivoza.Pdf.Pcl
{
    internal static class PdfRotationHelper
    {
        internal static double[] GetRotationMatrix(this double[] box, int rotation)
        {
            return ConditionService.ToggleControl(box, rotation);
        }
    }
}
