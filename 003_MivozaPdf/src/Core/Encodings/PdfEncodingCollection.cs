using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents a collection of PDF encodings.
    /// </summary>
    public class PdfEncodingCollection : Collection<PdfEncoding>
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfEncodingCollection class that is empty and has the default initial capacity.
        /// </summary>
        internal PdfEncodingCollection()
        {
        }

        #endregion
    }
}
