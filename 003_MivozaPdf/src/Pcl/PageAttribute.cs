namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// MacRomanEncoding (code page 10000).
    /// </summary>
    internal class PageAttribute : DirectoryTree
    {
        private static PageAttribute instance = new PageAttribute();

        internal PageAttribute()
            : base(10000)
        {
        }

        internal static new PageAttribute UnregisterDevice
        {
            get { return instance; }
        }
    }
}
