/*
 * Copies a page dictionary so that its top-level entries, its Annots array and its Contents array
 * can be changed without altering the source dictionary. CopyPage shallow-copies first, then swaps
 * in new Annots and Contents arrays on the copy, while the objects inside those arrays stay
 * shared.
 */
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    internal class PageDictionaryCopier
    {
        internal static PdfCosDictionary CopyPage(PdfCosDictionary dictionary)
        {
            // The shallow copy must come first, because the two calls below replace entries in the
            // dictionary they are given.
            dictionary = ShallowCopy(dictionary);
            CopyAnnots(dictionary);
            CopyContents(dictionary);
            return dictionary;
        }

        internal static PdfCosDictionary ShallowCopy(PdfCosDictionary dictionary)
        {
            // A PdfCosDictionaryContainer input yields a new PdfCosDictionaryContainer, and any
            // other input yields a plain PdfCosDictionary; values are assigned by reference, so
            // nested objects stay shared.
            PdfCosDictionary clone = dictionary is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();
            foreach (KeyValuePair<PdfCosName, PdfCosObject> item in dictionary.Items)
            {
                clone[item.Key] = item.Value;
            }
            return clone;
        }

        internal static void CopyAnnots(PdfCosDictionary dictionary)
        {
            // If Annots is absent or isn't an array object held directly in the dictionary, the
            // entry is left untouched.
            PdfCosArray anns = dictionary[PdfNames.Annots] as PdfCosArray;
            if (anns != null)
            {
                PdfCosArray annotsCopy = new PdfCosArray();
                for (int i = 0; i < anns.Length; i++)
                {
                    // Each annotation dictionary is shallow-cloned; IndirectReference entries
                    // are kept as is, and any other entry type is dropped from the new array.
                    PdfCosDictionary annDic = anns[i] as PdfCosDictionary;
                    if (annDic != null)
                    {
                        annDic = ShallowCopy(annDic);
                        annotsCopy.Add(annDic);
                        continue;
                    }

                    IndirectReference reference = anns[i] as IndirectReference;
                    if (reference != null)
                    {
                        annotsCopy.Add(reference);
                    }
                }
                dictionary[PdfNames.Annots] = annotsCopy;
            }
        }

        internal static void CopyContents(PdfCosDictionary dictionary)
        {
            // Only the array is new; each entry is the same object reference added in the same
            // order.
            PdfCosArray content = dictionary[PdfNames.Contents] as PdfCosArray;
            if (content != null)
            {
                PdfCosArray contentsCopy = new PdfCosArray();
                for (int i = 0; i < content.Length; i++)
                {
                    contentsCopy.Add(content[i]);
                }
                dictionary[PdfNames.Contents] = contentsCopy;
            }
        }
    }
}
