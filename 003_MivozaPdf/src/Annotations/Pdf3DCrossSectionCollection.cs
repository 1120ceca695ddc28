using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a collection of cross-sections.
    /// </summary>
    public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
    {
        /// <summary>
        /// This dictionary owns the section array; the collection and that array are kept in the
        /// same order, index for index.
        /// </summary>
        private PdfCosDictionary viewDictionary;

        internal Pdf3DCrossSectionCollection(PdfCosDictionary viewDictionary)
        {
            this.viewDictionary = viewDictionary;
            // Only dictionary entries are wrapped, so any other element is skipped and later
            // collection indexes may not match array indexes.
            PdfCosArray sectionArray = viewDictionary.GetEntryAsArray("/SA", null);
            if (sectionArray != null)
            {
                for (int i = 0; i < sectionArray.Length; i++)
                {
                    PdfCosDictionary sectionDict = sectionArray[i] as PdfCosDictionary;
                    if (sectionDict != null)
                    {
                        Pdf3DCrossSection section = new Pdf3DCrossSection(sectionDict);
                        base.InsertItem(this.Count, section);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts cross-section at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index at which cross-section should be inserted.</param>
        /// <param name="newItem">The cross-section to insert.</param>
        protected override void InsertItem(int index, Pdf3DCrossSection newItem)
        {
            // The array is created lazily on the first insert, so an empty collection leaves no
            // entry in the dictionary.
            PdfCosArray sectionArray = viewDictionary.GetEntryAsArray("/SA", null);
            if (sectionArray == null)
            {
                sectionArray = new PdfCosArray();
                this.viewDictionary[PdfNames.SA] = sectionArray;
            }

            // items already present in the array are not inserted again.
            if (sectionArray.IndexOf(newItem.CosDictionary) == -1)
            {
                // The collection and the array are updated together so their indexes stay aligned;
                // a duplicate is ignored silently instead of throwing.
                base.InsertItem(index, newItem);
                sectionArray.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified position in the cross-section collection with the specified element.
        /// </summary>
        /// <param name="index">Index of cross-section element ot replace.</param>
        /// <param name="newItem">The cross-section replacing an existing one.</param>
        protected override void SetItem(int index, Pdf3DCrossSection newItem)
        {
            PdfCosArray sectionArray = viewDictionary.GetEntryAsArray("/SA", null);
            if (sectionArray == null)
            {
                sectionArray = new PdfCosArray();
                this.viewDictionary[PdfNames.SA] = sectionArray;
            }

            // The old dictionary at this index is overwritten in the array, not removed by
            // reference.
            base.SetItem(index, newItem);
            sectionArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes element at the specified index
        /// </summary>
        /// <param name="index">Zero-based index</param>
        protected override void RemoveItem(int index)
        {
            // The dictionary is captured before the base call, because after removal this[index]
            // no longer points at it.
            PdfCosDictionary removedSection = this[index].CosDictionary;
            base.RemoveItem(index);
            PdfCosArray sectionArray = this.viewDictionary[PdfNames.SA] as PdfCosArray;
            if (sectionArray != null)
            {
                sectionArray.Remove(removedSection);
                // An empty array is dropped so that no empty entry is left in the dictionary.
                if (sectionArray.Length == 0) { this.viewDictionary[PdfNames.SA] = null; }
            }
        }

        /// <summary>
        /// Clears the Cross-section collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            // Clearing removes the whole array entry instead of emptying it.
            this.viewDictionary[PdfNames.SA] = null;
        }
    }
}
