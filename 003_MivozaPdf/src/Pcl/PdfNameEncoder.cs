namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Name body escaping (#xx), through AspectStream.
    /// </summary>
    internal static class PdfNameEncoder
    {
        internal static string Encode(string name)
        {
            return AspectStream.OrderActivity(name);
        }

        internal static string Decode(string name)
        {
            return AspectStream.ReplaceEditor(name);
        }
    }
}
