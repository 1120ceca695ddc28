using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Collection of Pdf3DView objects.
    /// </summary>
    public class Pdf3DViewCollection : Collection<Pdf3DView>
    {
        /// <summary>
        /// Holds array for this instance.
        /// </summary>
        private PdfCosArray activeArray;

        /// <summary>
        /// Internal constructor, for loading document objects from file.
        /// </summary>
        /// <param name="activeArray">Active array for the instance.</param>
        internal Pdf3DViewCollection(PdfCosArray activeArray)
        {
            this.activeArray = activeArray;

            // Entries that are not dictionaries are skipped, so collection indexes can drift from
            // array indexes when such entries exist.
            for (int i = 0; i < activeArray.Length; i++)
            {
                PdfCosDictionary dict = activeArray[i] as PdfCosDictionary;
                if (dict != null)
                {
                    Pdf3DView view = new Pdf3DView(dict);
                    base.Add(view);
                }
            }
        }

        /// <summary>
        /// Inserts item in collection.
        /// </summary>
        /// <param name="index">Index of item in collection.</param>
        /// <param name="newItem">Value to be inserted.</param>
        protected override void InsertItem(int index, Pdf3DView newItem)
        {
            // A view whose dictionary is already in the array is silently ignored, which prevents
            // duplicates.
            if (activeArray.IndexOf(newItem.ActiveDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                // Uses the collection index for the array, which assumes the two stay aligned.
                activeArray.Insert(index, newItem.ActiveDictionary);
            }
        }

        /// <summary>
        /// Sets item in collection.
        /// </summary>
        /// <param name="index">Index of item in collection.</param>
        /// <param name="newItem">Value to be set.</param>
        protected override void SetItem(int index, Pdf3DView newItem)
        {
            base.SetItem(index, newItem);
            // The array slot is replaced in place at the same index as the collection.
            activeArray[index] = newItem.ActiveDictionary;
        }

        /// <summary>
        /// Removes item in collection.
        /// </summary>
        /// <param name="index">Index of the item to be removed.</param>
        protected override void RemoveItem(int index)
        {
            // The dictionary is captured before removal and then removed by identity rather than
            // by index.
            PdfCosDictionary dict = base[index].ActiveDictionary;
            base.RemoveItem(index);
            activeArray.Remove(dict);
        }

        /// <summary>
        /// Removes all items in collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            activeArray.Clear();
        }
    }
}
