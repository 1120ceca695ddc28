using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a nodes collection.
    /// </summary>
    public class Pdf3DNodeCollection : Collection<Pdf3DNode>
    {
        /// <summary>
        /// This dictionary owns the node array; the collection and that array are kept in the same
        /// order, index for index.
        /// </summary>
        private PdfCosDictionary viewDictionary;

        internal Pdf3DNodeCollection(PdfCosDictionary viewDictionary)
        {
            this.viewDictionary = viewDictionary;
            PdfCosArray nodeArray = viewDictionary.GetEntryAsArray("/NA", null);
            if (nodeArray != null)
            {
                for (int i = 0; i < nodeArray.Length; i++)
                {
                    // Only dictionary entries are wrapped, so any other element is skipped and
                    // later indexes may not line up.
                    PdfCosDictionary nodeDict = nodeArray[i] as PdfCosDictionary;
                    if (nodeDict != null)
                    {
                        Pdf3DNode node = new Pdf3DNode(nodeDict);
                        this.Items.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts node at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index at which node should be inserted.</param>
        /// <param name="newItem">The node to insert.</param>
        protected override void InsertItem(int index, Pdf3DNode newItem)
        {
            // The array is created lazily on the first insert, so an empty collection leaves no
            // entry.
            PdfCosArray nodeArray = viewDictionary.GetEntryAsArray("/NA", null);
            if (nodeArray == null)
            {
                nodeArray = new PdfCosArray();
                this.viewDictionary[PdfNames.NA] = nodeArray;
            }

            // items already present in the array are not inserted again.
            if (nodeArray.IndexOf(newItem.CosDictionary) == -1)
            {
                // Both lists are updated together; a node whose dictionary is already in the array
                // is ignored silently.
                base.InsertItem(index, newItem);
                nodeArray.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified position in the nodes collection with the specified element.
        /// </summary>
        /// <param name="index">Index of node element ot replace.</param>
        /// <param name="newItem">The node replacing an existing one.</param>
        protected override void SetItem(int index, Pdf3DNode newItem)
        {
            PdfCosArray nodeArray = viewDictionary.GetEntryAsArray("/NA", null);
            if (nodeArray == null)
            {
                nodeArray = new PdfCosArray();
                this.viewDictionary[PdfNames.NA] = nodeArray;
            }

            base.SetItem(index, newItem);
            nodeArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes element at the specified index
        /// </summary>
        /// <param name="index">Zero-based index</param>
        protected override void RemoveItem(int index)
        {
            // The dictionary is captured before the base removal shifts the indexes.
            PdfCosDictionary removedNode = this[index].CosDictionary;
            base.RemoveItem(index);
            PdfCosArray nodelArray = this.viewDictionary.GetEntryAsArray("/NA", null);
            if (nodelArray != null)
            {
                nodelArray.Remove(removedNode);
                // An empty array is dropped rather than left in the dictionary.
                if (nodelArray.Length == 0) { this.viewDictionary[PdfNames.NA] = null; }
            }
        }

        /// <summary>
        /// Clears the node collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            // Clearing removes the whole array entry instead of emptying it.
            this.viewDictionary[PdfNames.NA] = null;
        }
    }
}
