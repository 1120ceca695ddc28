namespace Mivoza.Pdf.Pcl
{
    internal static class PdfNameHelper
    {
        internal static string EncodeName(string name)
        {
            return AspectStream.OrderActivity(name);
        }

        internal static string DecodeName(string name)
        {
            return AspectStream.ReplaceEditor(name);
        }
    }
}
