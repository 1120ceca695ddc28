using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents a dictionary of objects inside PDF file.
    /// </summary>
    internal class CatalogDictionary : PdfCosDictionaryContainer
    {
        internal CatalogDictionary()
        {

        }

        internal CatalogDictionary(PdfCosDictionary dictionary)
            : base(dictionary)
        {

        }

        /// <summary>
        /// Collects every dictionary container and stream reachable from this one through
        /// dictionaries and arrays, using an explicit stack instead of recursion. The result is the
        /// set of keys; the values are always true.
        /// </summary>
        internal Dictionary<IIndirectObject, bool> CollectReachableObjects()
        {
            Stack<PdfCosObject> nextQuery = new Stack<PdfCosObject>();

            nextQuery.Push(this);

            Dictionary<IIndirectObject, bool> showOutputSymbol = new Dictionary<IIndirectObject, bool>();

            while (nextQuery.Count > 0)
            {
                PdfCosObject activeObject = nextQuery.Pop();

                switch (activeObject.Type)
                {
                    case PdfCosObjectType.CosContainer:
                        {
                            PdfCosObjectContainer ActiveContainer = activeObject as PdfCosObjectContainer;
                            // Streams are recorded but never looked into.
                            if (!showOutputSymbol.ContainsKey(ActiveContainer))
                            {
                                showOutputSymbol[ActiveContainer] = true;
                            }
                        }
                        break;

                    case PdfCosObjectType.Cos:
                        {
                            PdfCosDictionaryContainer ActiveContainer = activeObject as PdfCosDictionaryContainer;
                            // The visited check stops cycles: a container already seen is not
                            // expanded again.
                            if (!showOutputSymbol.ContainsKey(ActiveContainer))
                            {
                                showOutputSymbol[ActiveContainer] = true;

                                string[] activeCollection = ActiveContainer.Keys;

                                for (int i = 0; i < activeCollection.Length; ++i)
                                {
              activeObject = ActiveContainer[activeCollection[i]];

                                    switch (activeObject.Type)
                                    {
                                        // Arrays and direct dictionaries have no identity in the
                                        // visited set, so they are always pushed; a direct cycle
                                        // among them would not end.
                                        case PdfCosObjectType.Array:
                                        case PdfCosObjectType.CosContainer:
                                        case PdfCosObjectType.Dictionary:
                                            {
                                                nextQuery.Push(activeObject);
                                            }
                                            break;

                                        // Containers already visited are skipped when pushing, so
                                        // fewer duplicates go on the stack.
                                        case PdfCosObjectType.Cos:
                                            {
                                                if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                                {
                                                    nextQuery.Push(activeObject);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Dictionary:
                        {
                            PdfCosDictionary ActiveObject = activeObject as PdfCosDictionary;
                            string[] activeCollection = ActiveObject.Keys;

                            for (int i = 0; i < activeCollection.Length; ++i)
                            {
                                activeObject = ActiveObject[activeCollection[i]];

                                switch (activeObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        {
                                            nextQuery.Push(activeObject);
                                        }
                                        break;

                                    case PdfCosObjectType.Cos:
                                        {
                                            if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                            {
                                                nextQuery.Push(activeObject);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Array:
                        {
                            PdfCosArray activeContainer = activeObject as PdfCosArray;

                            for (int i = 0; i < activeContainer.Length; ++i)
                            {
                                activeObject = activeContainer[i];

                                switch (activeObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        {
                                            nextQuery.Push(activeObject);
                                        }
                                        break;
                                    case PdfCosObjectType.Cos:
                                        {
                                            if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                            {
                                                nextQuery.Push(activeObject);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            return showOutputSymbol;
        }

        /// <summary>
        /// Same walk as CollectReachableObjects, starting from the given page dictionary, but it stops at
        /// any container whose /Type is /Page or /Pages so that parent and sibling pages are not
        /// collected.
        /// </summary>
        internal Dictionary<IIndirectObject, bool> CollectPageObjects(PdfCosDictionary page)
        {
            Stack<PdfCosObject> nextQuery = new Stack<PdfCosObject>();

            nextQuery.Push(page);

            // Type is cleared during the walk and restored at the end; an exception in between
            // leaves it cleared.
            page[PdfNames.Type] = null;

            Dictionary<IIndirectObject, bool> showOutputSymbol = new Dictionary<IIndirectObject, bool>();

            while (nextQuery.Count > 0)
            {
                PdfCosObject activeObject = nextQuery.Pop();
                switch (activeObject.Type)
                {
                    case PdfCosObjectType.CosContainer:
                        {
                            PdfCosObjectContainer ActiveContainer = activeObject as PdfCosObjectContainer;
                            if (!showOutputSymbol.ContainsKey(ActiveContainer))
                            {
                                showOutputSymbol[ActiveContainer] = true;
                            }
                        }
                        break;

                    case PdfCosObjectType.Cos:
                        {
                            PdfCosDictionaryContainer ActiveContainer = activeObject as PdfCosDictionaryContainer;
                            // A missing /Type reads as "", so such containers are expanded.
                            string resource = ActiveContainer.GetEntryAsString("/Type", "");
                            if (resource != "/Page" && resource != "/Pages")
                            {
                                if (!showOutputSymbol.ContainsKey(ActiveContainer))
                                {
                                    showOutputSymbol[ActiveContainer] = true;
                                    string[] activeCollection = ActiveContainer.Keys;
                                    for (int i = 0; i < activeCollection.Length; ++i)
                                    {
                    activeObject = ActiveContainer[activeCollection[i]];

                                        switch (activeObject.Type)
                                        {
                                            case PdfCosObjectType.Array:
                                            case PdfCosObjectType.CosContainer:
                                            case PdfCosObjectType.Dictionary:
                                                {
                                                    nextQuery.Push(activeObject);
                                                }
                                                break;
                                            case PdfCosObjectType.Cos:
                                                {
                                                    if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                                    {
                                                        nextQuery.Push(activeObject);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Dictionary:
                        {
                            PdfCosDictionary ActiveObject = activeObject as PdfCosDictionary;

                            string[] activeCollection = ActiveObject.Keys;

                            for (int i = 0; i < activeCollection.Length; ++i)
                            {
                                activeObject = ActiveObject[activeCollection[i]];
                                switch (activeObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        {
                                            nextQuery.Push(activeObject);
                                        }
                                        break;

                                    case PdfCosObjectType.Cos:
                                        {
                                            if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                            {
                                                nextQuery.Push(activeObject);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Array:
                        {
                            PdfCosArray activeArray = activeObject as PdfCosArray;

                            for (int i = 0; i < activeArray.Length; ++i)
                            {
                                activeObject = activeArray[i];
                                switch (activeObject.Type)
                                {
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        {
                                            nextQuery.Push(activeObject);
                                        }
                                        break;

                                    case PdfCosObjectType.Cos:
                                       {
                                            if (!showOutputSymbol.ContainsKey(activeObject as PdfCosDictionaryContainer))
                                            {
                                                nextQuery.Push(activeObject);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            // Type is always set to /Page afterwards, even if it held another value before.
            page[PdfNames.Type] = PdfNames.Page;

            return showOutputSymbol;
        }
    }
}
