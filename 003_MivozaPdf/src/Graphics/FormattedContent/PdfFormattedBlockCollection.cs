using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents the collection of PdfFormattedBlock objects.
    /// </summary>
    public class PdfFormattedBlockCollection : Collection<PdfFormattedBlock>
    {
        /// <summary>
        /// Internal constructor, so only the library creates these collections.
        /// </summary>
        internal PdfFormattedBlockCollection()
        {
        }
    }
}
