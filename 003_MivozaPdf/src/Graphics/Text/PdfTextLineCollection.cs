using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// A read only collection of PdfTextLine objects.
    /// </summary>
    public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
    {
        internal PdfTextLineCollection(IList<PdfTextLine> source)
            : base(source)
        {

        }
    }
}
