using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represent the collection of glyphs for the Type 3 font.
    /// </summary>
    public class PdfType3GlyphCollection : Collection<PdfType3Glyph>
    {
        /// <summary>
        /// Keeps CharProcs in step with the list: each glyph is stored under the hex name of its
        /// code, and the names match the font's encoding.
        /// </summary>
        private PdfType3Font _font;
        private PdfCosDictionary _charProcs;

        internal PdfType3GlyphCollection(PdfType3Font font)
        {
            _font = font;
            _charProcs = _font.CosDictionary[PdfNames.CharProcs] as PdfCosDictionary;
        }

        /// <summary>
        /// Add the item to collection.
        /// </summary>
        /// <param name="index">item index.</param>
        /// <param name="newItem">item value.</param>
        protected override void InsertItem(int index, PdfType3Glyph newItem)
        {
            base.InsertItem(index, newItem);
            // Two glyphs with the same code share one name, so the one added later replaces the
            // earlier entry in CharProcs.
            string glyphName = "/" + string.Format("{0:x02}", newItem.Code);
            _charProcs[glyphName] = newItem.ContentStreamContainer;
        }

        /// <summary>
        /// Replace the item in the collection.
        /// </summary>
        /// <param name="index">item index.</param>
        /// <param name="newItem">new item value.</param>
        protected override void SetItem(int index, PdfType3Glyph newItem)
        {
            base.SetItem(index, newItem);
            string glyphName = "/" + string.Format("{0:x02}", newItem.Code);
            _charProcs[glyphName] = newItem.ContentStreamContainer;
        }

        /// <summary>
        /// Removes item from the collection.
        /// </summary>
        /// <param name="index">Item index.</param>
        protected override void RemoveItem(int index)
        {
            // The item is read before removal so its name can be removed from CharProcs
            // afterwards.
            PdfType3Glyph item = base[index];
            // remove item.
            base.RemoveItem(index);
            string glyphName = "/" + string.Format("{0:x02}", item.Code);
            _charProcs.RemoveEntry(glyphName);
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            // Empties every CharProcs entry, including entries not added through this collection.
            _charProcs.Items.Clear();
        }
    }
}
