/*
 * Read-only glyph list that internal code can still edit: Insert and RemoveAt change the wrapped
 * list itself, so other holders of that list see the change too.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextGlyphCollection : ReadOnlyCollection<PdfTextGlyph>
    {
        internal PdfTextGlyphCollection(IList<PdfTextGlyph> fragments)
            : base(fragments)
        {
        }

        internal void Insert(int index, PdfTextGlyph item)
        {
            this.Items.Insert(index, item);
        }

        internal void RemoveAt(int index)
        {
            this.Items.RemoveAt(index);
        }
    }
}
