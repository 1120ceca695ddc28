using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// JBIG2Decode filter as used by the filter chain.
    /// </summary>
    internal class MemoryInvoker : JbigDecodeStream
    {
        internal MemoryInvoker(PdfCosDictionary parameters)
            : base(parameters)
        {
        }

        internal void UpdateProject(Stream source, Stream destination)
        {
            Decode(source, destination);
        }
    }
}
