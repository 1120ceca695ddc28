/*
 * Exposes a document's pages as an ordered list and keeps the PDF page tree under the catalog's
 * /Pages node in step with it. The constructor fills the list from the parser's page objects
 * through the base insert, so loaded pages are not linked into the tree a second time. Later
 * inserts, replacements and removals go through the overrides. These edit the Kids arrays and
 * Count entries, attach the page to the document, and merge its form fields and optional content
 * groups with the document's own. Removing a page also prunes page-tree nodes left empty and
 * unhooks outline destinations that point at it.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf
{
    public class PdfPageCollection : Collection<PdfPage>
    {
        internal PdfPageCollection(PdfFixedDocument document, bool readParts, bool strictParsing, bool suppressExceptions)
        {
            m_Document = document;
            m_Node = document.ListGroup.Catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            // /Count is only a fallback: when a parser is attached, the number of its page objects
            // decides how many pages are loaded.
            int count = m_Node.GetEntryAsInt("/Count", 0);

            PdfCosArray kids = m_Node[PdfNames.Kids] as PdfCosArray;
            // A /Pages node without Kids gets an empty array and a Count of 0, so later inserts
            // always find both entries.
            if (kids == null)
            {
                kids = new PdfCosArray();
                m_Node[PdfNames.Kids] = kids;
                m_Node[PdfNames.Count] = new PdfCosNumber(0);
            }

            if (document.ListGroup.Parser != null)
            {
                count = document.ListGroup.Parser.PageObjects.Count;
            }

            for (int i = 0; i < count; ++i)
            {
                PdfPage page = new PdfPage(document.ListGroup.Parser.PageObjects[i] as PdfCosDictionaryContainer, readParts, strictParsing, suppressExceptions);
                page.Document = document;
                // Loaded pages start unmodified, so only later edits mark their content as
                // changed.
                page.ContentStreamContainer.IsModified = false;
                // The base insert is used because the page is already in the tree and must not be
                // inserted again by the override.
                base.InsertItem(i, page);
            }
        }

        protected override void InsertItem(int index, PdfPage newItem)
        {
            PdfCosArray kids = m_Node[PdfNames.Kids] as PdfCosArray;

            // A page whose dictionary is already among the root's Kids is ignored entirely, and it
            // is not added to the list either.
            if (kids.IndexOf(newItem.ContentStreamContainer) == -1)
            {
                base.InsertItem(index, newItem);

                // if layout empty insert it there
                if (kids.Length == 0)
                {
                    kids.Insert(index, newItem.ContentStreamContainer);
                    newItem.ContentStreamContainer[PdfNames.Parent] =
                        m_Node;
                    m_Node[PdfNames.Count] =
                        new PdfCosNumber(kids.Length);
                }
                else
                {
                    // Otherwise the page is placed next to a neighbouring page in whichever node
                    // holds that neighbour, which may sit below the root.
                    InsertIntoPageTree(index, newItem.CosDictionary);
                }

                newItem.Document = m_Document;

                // For each form field on the page, a document field with the same name is looked
                // up before the page's field is registered. When one exists, the page's entry is
                // swapped for it, so the page and the form share one object.
                for (var i = 0; i < newItem.Fields.Count; i++)
                {
                    var field = m_Document.Form.Fields[newItem.Fields[i].Name];
                    m_Document.Form.Fields.AddToDocument(newItem.Fields[i]);
                    if (field != null)
                    {
                        newItem.Fields.RemoveDirect(newItem.Fields[i]);
                        newItem.Fields.InsertDirect(i, field);
                    }
                }

                // Optional content groups follow the same rule, matched by COS dictionary: a group
                // the document does not know is added to it, and a known one replaces the page's
                // copy. The document's properties object is created on first need, and
                // AllowChanges is opened only around the swap.
                if (newItem.OptionalContentGroups.Count > 0)
                {
                    if (m_Document.OptionalContentProperties == null)
                    {
                        m_Document.OptionalContentProperties = new Graphics.OptionalContent.PdfOptionalContentProperties();
                    }

                    for (var i = 0; i < newItem.OptionalContentGroups.Count; i++)
                    {
                        var group = m_Document.OptionalContentProperties.Groups.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[i].CosDictionary);

                        if (group == null)
                        {
                            m_Document.OptionalContentProperties.Groups.Add(newItem.OptionalContentGroups[i]);
                        }
                        else
                        {
                            newItem.OptionalContentGroups.AllowChanges = true;
                            newItem.OptionalContentGroups[i] = group;
                            newItem.OptionalContentGroups.AllowChanges = false;
                        }
                    }
                }
            }
        }

        protected override void SetItem(int index, PdfPage newItem)
        {
            // This is read before base.SetItem, since afterwards this[index] returns the new page.
            PdfCosDictionary oldPage = this[index].ContentStreamContainer;
            base.SetItem(index, newItem);
            // The new page takes the old page's place in its own parent node, which in a nested
            // tree need not be the root; a replacement changes no Count.
            PdfCosDictionary parent = oldPage[PdfNames.Parent] as PdfCosDictionary;
            PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;
            kids[kids.IndexOf(oldPage)] = newItem.ContentStreamContainer;
            newItem.ContentStreamContainer[PdfNames.Parent] = parent;
            newItem.Document = m_Document;
        }

        protected override void RemoveItem(int index)
        {
            // The page's fields are cleared and its document detached while it can still be
            // reached by index.
            this[index].Fields.Clear();
            this[index].Document = null;
            // The reference is kept because, after base.RemoveItem, this index names the next
            // page.
            PdfPage page = this[index];

            base.RemoveItem(index);

            RemoveFromPageTree(page);

            ClearOutlineDestinations(m_Document.Outline, page);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            // Only the root's Kids and Count are reset; any intermediate nodes drop out together
            // with the root's array.
            PdfCosArray kids = m_Node[PdfNames.Kids] as PdfCosArray;
            kids.Clear();
            m_Node[PdfNames.Count] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Finds a page by reference identity of its container, scanning from the start, and
        /// returns -1 when no page matches.
        /// </summary>
        internal int ToggleControl(PdfCosDictionary cosDictionary)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].ContentStreamContainer == cosDictionary)
                {
                    return i;
                }
            }
            return -1;
        }

        internal int IndexOf(PdfCosDictionary cosDictionary)
        {
            return ToggleControl(cosDictionary);
        }

        /// <summary>
        /// Creates a blank page and appends it through the InsertItem override, so it is linked
        /// into the tree before being returned.
        /// </summary>
        public PdfPage Add()
        {
            var page = new PdfPage();
            Add(page);
            return page;
        }

        /// <summary>
        /// Called after base.InsertItem, so this[index] is already the new page. The neighbour is
        /// the previous page, or, for index 0, the page that used to be first. Example: with pages
        /// A, B, C, inserting X at 2 gives the list A, B, X, C; the neighbour is B at child
        /// position 1, so X goes in at position 2 of B's parent.
        /// </summary>
        private void InsertIntoPageTree(int index, PdfCosDictionary node)
        {
            PdfPage page;
            int addIndex;

            if (index > 0)
            {
                page = this[index - 1];
                addIndex = 1;
            }
            else
            {
                page = this[index + 1];
                addIndex = -1;
            }

            PdfCosDictionary cosNode = page.CosDictionary[PdfNames.Parent] as PdfCosDictionary;

            if (cosNode != null)
            {
                PdfCosArray cosChildren = cosNode[PdfNames.Kids] as PdfCosArray;

                if (cosChildren != null)
                {
                    int childIndex = cosChildren.IndexOf(page.CosDictionary);

                    // The neighbour is the first child: insert the new page in front of it.
                    if (childIndex == 0 && addIndex == -1)
                    {
                        addIndex = 0;
                    }

                    cosChildren.Insert(childIndex + addIndex, node);
                    node[PdfNames.Parent] = cosNode;
                }

                // Every ancestor with a numeric Count, up to the root, then gains one.
                while (cosNode != null)
                {
                    PdfCosNumber count = cosNode[PdfNames.Count] as PdfCosNumber;

                    if (count != null)
                    {
                        cosNode[PdfNames.Count] = new PdfCosNumber(count.Value + 1);
                    }

                    cosNode = cosNode[PdfNames.Parent] as PdfCosDictionary;
                }
            }
        }

        /// <summary>
        /// Walks up from the page's parent, decrementing each Count. A node whose Count reaches 0
        /// becomes the child to drop from the next node up, so empty branches are pruned. Example:
        /// page P alone in node N (Count 1) under root R (Count 5): N drops to 0 and loses P, then
        /// R drops to 4 and loses N. Once a node stays non-empty, higher levels are only
        /// decremented.
        /// </summary>
        private void RemoveFromPageTree(PdfPage page)
        {
            PdfCosDictionary cosEmpty = null;
            PdfCosDictionary cosPage = page.CosDictionary;
            PdfCosDictionary cosNode = cosPage[PdfNames.Parent] as PdfCosDictionary;

            while (cosNode != null)
            {
                cosEmpty = null;
                PdfCosNumber count = cosNode[PdfNames.Count] as PdfCosNumber;

                if (count != null)
                {
                    double nextCount = count.Value - 1;
                    cosNode[PdfNames.Count] = new PdfCosNumber(nextCount);
                    cosEmpty = nextCount == 0 ? cosNode : null;
                }

                PdfCosArray cosChildren = cosNode[PdfNames.Kids] as PdfCosArray;

                if (cosChildren != null && cosPage != null)
                {
                    cosChildren.Remove(cosPage);

                    // The removed child is detached from its parent as well.
                    cosPage[PdfNames.Parent] = null;
                }

                cosPage = cosEmpty;
                cosNode = cosNode[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Only the collection's own items are checked, not their children. A GoTo action's
        /// destination is preferred; any other action, or no action, falls back to the item's
        /// Destination. Matching is by page reference, and a matching destination's page is set to
        /// null.
        /// </summary>
        private void ClearOutlineDestinations(PdfOutlineItemCollection outlines, PdfPage page)
        {
            for (int i = 0; i < outlines.Count; ++i)
            {
                PdfPageDirectDestination destination = null;

                var action = outlines[i].Action as Actions.PdfGoToAction;
                if (action != null)
                {
                    destination = action.Destination as PdfPageDirectDestination;
                }
                else
                {
                    destination = outlines[i].Destination as PdfPageDirectDestination;
                }

                if (destination != null && destination.Page == page)
                {
                    destination.Page = null;
                }
            }
        }

        private PdfFixedDocument m_Document;
        /// <summary>
        /// The root /Pages dictionary read from the catalog; all root-level Kids and Count edits go
        /// through it.
        /// </summary>
        private PdfCosDictionaryContainer m_Node;
    }
}
