using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Save context kept between BeginSave and EndSave; OutputStream is the stream being written.
    /// </summary>
    internal class PdfDocumentSteamExtension : SaveContext
    {
        internal PdfDocumentSteamExtension(int saveId, Stream stream, PdfSecurityHandler securityHandler, bool incrementalUpdate)
            : base(saveId, stream, securityHandler, incrementalUpdate)
        {
        }

        internal Stream OutputStream
        {
            get { return Stream; }
        }
    }
}
