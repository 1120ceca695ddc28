using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a collection of the PdfViewport objects.
    /// </summary>
    public class PdfViewportCollection: Collection<PdfViewport>
    {
        /// <summary>
        /// Creates new instance of PdfViewportCollection class.
        /// </summary>
        public PdfViewportCollection()
        {
            this.cosViewports = new PdfCosArray();
        }

        /// <summary>
        /// Creates new PdfViewportCollection class.
        /// </summary>
        internal PdfViewportCollection(PdfCosArray viewportsArray)
        {
            // The array is shared with the document, and the collection mirrors its dictionary
            // entries.
            this.cosViewports = viewportsArray;

            for (int viewportIndex = 0; viewportIndex < viewportsArray.Length; viewportIndex++)
            {
                PdfCosDictionary viewportDict = viewportsArray[viewportIndex] as PdfCosDictionary;

                // Entries that are not dictionaries are skipped but stay in the array. After such
                // a skip, collection indices no longer line up with array indices.
                if (viewportDict != null)
                {
                    PdfViewport viewport = new PdfViewport(viewportDict);

                    // Calls base directly so the dictionary is not inserted into the array a
                    // second time.
                    base.InsertItem(this.Count, viewport);
                }
            }
        }

        /// <summary>
        /// Gets the object that actually contains items for this class.
        /// </summary>
        internal PdfCosArray CosArray
        {
            get { return this.cosViewports; }
        }

        /// <summary>
        /// Inserts element into the collection at the specified index.
        /// </summary>
        /// <param name="index">Zero-based index at which item should be inserted.</param>
        /// <param name="newViewport">PdfViewport item to insert into the collection.</param>
        protected override void InsertItem(int index, PdfViewport newViewport)
        {
            base.InsertItem(index, newViewport);

            // If the viewport dictionary is not yet in the backing array, insert it at the same index.
            if (this.cosViewports.IndexOf(newViewport.CosDictionary) == -1)
            {
                this.cosViewports.Insert(index, newViewport.CosDictionary);
            }
        }

        /// <summary>
        /// Sets the element at the specified index.
        /// </summary>
        /// <param name="index">Index of element.</param>
        /// <param name="viewport">PdfViewport item.</param>
        protected override void SetItem(int index, PdfViewport viewport)
        {
            // The old dictionary in the backing array is replaced by the new one at the same
            // position.
            PdfViewport oldViewport = this[index];
            int arrayIndex = this.cosViewports.IndexOf(oldViewport.CosDictionary);

            base.SetItem(index, viewport);

            if (arrayIndex != -1)
            {
                this.cosViewports.Remove(oldViewport.CosDictionary);
                this.cosViewports.Insert(arrayIndex, viewport.CosDictionary);
            }
        }

        /// <summary>
        /// Removes element at the specified index.
        /// </summary>
        /// <param name="index">Element index.</param>
        protected override void RemoveItem(int index)
        {
            // The item is captured before removal so its dictionary can then be removed from the
            // array.
            PdfViewport removedViewport = this[index];

            base.RemoveItem(index);

            this.cosViewports.Remove(removedViewport.CosDictionary);
        }

        /// <summary>
        /// Removes all elements in the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            this.cosViewports.Clear();
        }

        // Backing cos container.
        private PdfCosArray cosViewports;
    }
}
