using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Wraps an embedded-files dictionary whose "/F" entry holds the file stream.
    /// </summary>
    internal class AspectList
    {
        private PdfCosDictionary dictionary;
        private AssemblyInvoker fileStream;
        internal AspectList()
        {
            dictionary = new PdfCosDictionary();
        }

        internal AspectList(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            // The "/F" value is used only when it is a stream; otherwise FileStream stays null.
            PdfCosStream stream = dictionary[PdfNames.F] as PdfCosStream;
            if (stream != null)
            {
                fileStream = new AssemblyInvoker(stream);
            }
        }

        internal PdfCosDictionary Dictionary
        {
            get
            {
                return dictionary;
            }
        }

        internal AssemblyInvoker FileStream
        {
            get
            {
                return fileStream;
            }
            // Keeps the wrapper and the "/F" entry in step; null removes the entry.
            set
            {
                fileStream = value;
                if (fileStream != null)
                {
                    dictionary[PdfNames.F] = fileStream.Stream;
                    return;
                }
                dictionary[PdfNames.F] = null;
            }
        }
    
        internal AssemblyInvoker InsertServer { get { return FileStream; } set { FileStream = value; } }
        internal AssemblyInvoker File { get { return FileStream; } set { FileStream = value; } }
        internal AssemblyInvoker CosFStream { get { return FileStream; } set { FileStream = value; } }
    }
}
