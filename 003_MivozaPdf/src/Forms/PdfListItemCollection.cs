using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents list of items of list field.
    /// </summary>
    public class PdfListItemCollection : System.Collections.ObjectModel.Collection<PdfListItem>
    {
        private PdfListField _field;
        private bool _registered;

        /// <summary>
        /// Each change is mirrored into the field's Opt array so the stored options stay
        /// index-aligned with this collection.
        /// </summary>
        internal PdfListItemCollection(PdfListField field)
        {
            this._field = field;
        }

        /// <summary>
        /// While true, changes touch only this collection, which lets entries already present in
        /// Opt be loaded without being written twice.
        /// </summary>
        internal bool IsLoading
        {
            get
            {
                return _registered;
            }
            set
            {
                _registered = value;
            }
        }

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">New item.</param>
        protected override void InsertItem(int index, PdfListItem newItem)
        {
            // Opt must already exist as an array; each entry is stored as a two-element pair of
            // export value, then display name.
            if (!_registered)
            {
                var Opt = _field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
                var item = new PdfCosArray();
                item.Add(new PdfCosString(newItem.Value));
                item.Add(new PdfCosString(newItem.Name));
                // Opt is changed before the base insert, so an out-of-range index fails while both
                // lists are still the same length.
                Opt.Insert(index, item);
            }
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfListItem newItem)
        {
            if (!_registered)
            {
                var Opt = _field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
                var item = new PdfCosArray();
                item.Add(new PdfCosString(newItem.Value));
                item.Add(new PdfCosString(newItem.Name));
                Opt[index] = item;
            }
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            if (!_registered)
            {
                var Opt = _field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
                Opt.RemoveAt(index);
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Unlike the other overrides, clearing always empties Opt, even while ToggleControl is
            // true.
            var Opt = _field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
            Opt.Clear();
            base.ClearItems();
        }
    }
}
