/*
 * Keeps the catalog's page-label number tree and a list of labeling ranges in step. The
 * constructor walks the tree depth-first and appends one range for each page-number and dictionary
 * pair it finds. Every later insert, set, remove or clear first rewrites a tree that has Kids into
 * one flat Nums array, then changes the list and the array together. After that, list item i
 * always sits at array elements 2i (page number) and 2i+1 (range dictionary).
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>
    {
        /// <summary>
        /// Catalog whose PageLabels entry is read here; FlattenKids and GetNumsArray may replace or
        /// create that entry.
        /// </summary>
        private PdfCosDictionary catalog;

        internal PdfPageLabelingRangeCollection(PdfCosDictionary catalog)
        {
            this.catalog = catalog;
            // Without a PageLabels dictionary the list starts empty, and nothing is written until
            // the first insert or set.
            var pageLabelDictionary = catalog[PdfNames.PageLabels] as PdfCosDictionary;
            if (pageLabelDictionary != null)
                LoadNumberTree(pageLabelDictionary);
        }

        /// <summary>
        /// Kids are loaded before the node's own Nums, so ranges are appended in the order a
        /// depth-first walk meets them.
        /// </summary>
        private void LoadNumberTree(PdfCosDictionary node)
        {
            var kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    var child = kids[i] as PdfCosDictionary;
                    if (child != null)
                        LoadNumberTree(child);
                }
            }
            var nums = node[PdfNames.Nums] as PdfCosArray;
            if (nums != null)
            {
                // The bound Length - 1 skips an unpaired trailing element: with 5 elements, pairs
                // start at 0 and 2, and element 4 is ignored.
                for (int i = 0; i < nums.Length - 1; i += 2)
                {
                    var documentPageNumber = nums.GetElementAsInt(i);
                    var rangeDictionary = nums[i + 1] as PdfCosDictionary;
                    var pageLabelingRange = new PdfPageLabelingRange(rangeDictionary);
                    pageLabelingRange.DocumentPageNumber = documentPageNumber;
                    // Calls base.InsertItem directly so loading does not run the override, which
                    // would write each pair back into the Nums array a second time.
                    base.InsertItem(Count, pageLabelingRange);
                }
            }
        }

        // Returns nums array if such exists or creates a new one.
        // If create is false does not create a new element and
        // can return null.
        private PdfCosArray GetNumsArray(bool create)
        {
            PdfCosArray nums = null;
            var pageLabels = this.catalog[PdfNames.PageLabels] as PdfCosDictionary;

            if (pageLabels == null)
            {
                if (create)
                {
                    // Page labels does not exist and need to create new one.
                    pageLabels = new PdfCosDictionaryContainer();
                    // Stored in the catalog so later calls find the same dictionary instead of
                    // creating another.
                    this.catalog[PdfNames.PageLabels] = pageLabels;
                }
            }
            if (pageLabels != null) {
                nums = pageLabels[PdfNames.Nums] as PdfCosArray;
                if (nums == null) {
                    if (create) {
                        // Nums object is not exists and need to create one.
                        nums = new PdfCosArray();
                        pageLabels[PdfNames.Nums] = nums;
                    }  
                }
            }

            return nums;
        }

        // A tree with Kids is rewritten as a single Nums array holding the list's pairs, so that
        // list indices match the array.
        private void FlattenKids()
        {
            var pageLabels = catalog[PdfNames.PageLabels] as PdfCosDictionary;
            // A tree that is already flat is left alone, so its existing Nums array keeps being
            // edited in place.
            if (pageLabels == null || !(pageLabels[PdfNames.Kids] is PdfCosArray))
                return;
            var nums = new PdfCosArray();
            // Built from the list before the pending change, so the new array matches the list
            // exactly at this point.
            for (int i = 0; i < Count; i++)
            {
                nums.Insert(2 * i, new PdfCosNumber(this[i].DocumentPageNumber));
                nums.Insert(2 * i + 1, this[i].CosDictionary);
            }
            pageLabels = new PdfCosDictionaryContainer();
            pageLabels[PdfNames.Nums] = nums;
            // Replaces the whole PageLabels dictionary, so the old Kids and any other entries it
            // held are dropped.
            catalog[PdfNames.PageLabels] = pageLabels;
        }

        protected override void InsertItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
                throw new ArgumentNullException("PageLabelingRange");
            // Flattening must come before the list changes, because it copies the list; run
            // afterwards, the new item would be copied and then inserted a second time.
            FlattenKids();
            base.InsertItem(index, newItem);
            var nums = GetNumsArray(true);
            // Inserting at index 1 puts the number at element 2 and the dictionary at element 3,
            // moving every later pair up by two.
            nums.Insert(2 * index, new PdfCosNumber(newItem.DocumentPageNumber));
            nums.Insert(2 * index + 1, newItem.CosDictionary);
        }

        protected override void SetItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
                throw new ArgumentNullException("PageLabelingRange");
            FlattenKids();
            base.SetItem(index, newItem);
            var nums = GetNumsArray(true);
            nums[2 * index] = new PdfCosNumber(newItem.DocumentPageNumber);
            nums[2 * index + 1] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            FlattenKids();
            base.RemoveItem(index);
            // Passing false keeps a removal from creating an empty PageLabels dictionary or Nums
            // array.
            var nums = GetNumsArray(false);
            if (nums != null) {
                // The same position is removed twice: once the number is gone, the dictionary
                // moves into its slot, so for index 1 elements 2 and then the old 3 go.
                nums.RemoveAt(2*index);
                nums.RemoveAt(2*index);
            }
        }

        protected override void ClearItems()
        {
            FlattenKids();
            base.ClearItems();
            var nums = GetNumsArray(false);
            if (nums != null)
            {
                // Clears only the Nums array and leaves the page-labels dictionary in place.
                nums.Clear();
            }
        }
    }
}
