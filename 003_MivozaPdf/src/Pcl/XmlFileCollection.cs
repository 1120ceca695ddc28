/*
 * Groups ten static string-to-int dictionaries as fields of one class, shared by every caller in
 * the assembly that reads them.
 */
namespace Mivoza.Pdf.Pcl
{
    using System.Collections.Generic;

    internal class XmlFileCollection
    {
        /// <summary>
        /// None of these fields has an initializer, so each stays null until assigned, and reading
        /// through it before then throws NullReferenceException.
        /// </summary>
        internal static Dictionary<string, int> dataInstance;

        internal static Dictionary<string, int> captionToken;

        internal static Dictionary<string, int> sessionPosition;

        internal static Dictionary<string, int> versionDisposedAndpathID;

        internal static Dictionary<string, int> parentTimerAndpathID;

        internal static Dictionary<string, int> colorLengthAndpathID;

        internal static Dictionary<string, int> lockPositionAndpathID;

        internal static Dictionary<string, int> keywordsAvailableAndpathID;

        internal static Dictionary<string, int> syncObjectCollectionAndpathID;

        internal static Dictionary<string, int> nextLineAndpathID;
    }
}
