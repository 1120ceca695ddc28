/*
 * Interpolation modes valued 1 and 3, so default value 0 names no member.
 */
namespace Mivoza.Pdf.PdfFunctions
{
    public enum PdfFunctionInterpolationMode
    {
        Linear = 1,
        CubicSpline = 3
    }
}
