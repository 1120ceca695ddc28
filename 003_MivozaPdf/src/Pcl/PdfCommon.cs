using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    internal static class PdfCommon
    {
        /// <summary>
        /// Adds the entries of source that target lacks; nested dictionaries are merged the same
        /// way. A null target gives source.
        /// </summary>
        internal static PdfCosDictionary MergeDictionaries(PdfCosDictionary target, PdfCosDictionary source)
        {
            if (target == null)
                return source;

            foreach (string key in source.Keys)
            {
                PdfCosDictionary targetChild = target[key] as PdfCosDictionary;
                PdfCosDictionary sourceChild = source[key] as PdfCosDictionary;
                if (target[key] == null)
                {
                    target[key] = source[key];
                }
                else if (targetChild != null && sourceChild != null && targetChild != sourceChild)
                {
                    target[key] = MergeDictionaries(targetChild, sourceChild);
                }
            }

            return target;
        }
    }
}
