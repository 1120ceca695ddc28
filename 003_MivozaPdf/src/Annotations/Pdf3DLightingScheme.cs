/*
 * Wraps a PDF dictionary holding a 3D lighting scheme and maps its Subtype name to and from the
 * Pdf3DLightingStyle enumeration. The public constructor creates a fresh dictionary and stores the
 * Artwork style through the Style setter. The internal constructor adopts an existing dictionary
 * as is, and both getter and setter work directly on whichever dictionary is current.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Specifies a lighting scheme.
    /// </summary>
    public class Pdf3DLightingScheme
    {
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Initializes a new instance of the Pdf3DLightingScheme class.
        /// </summary>
        public Pdf3DLightingScheme()
        {
            this.activeDictionary = new PdfCosDictionary();
            this.Style = Pdf3DLightingStyle.Artwork;
        }

        internal Pdf3DLightingScheme(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
        }

        /// <summary>
        /// Setting this swaps the dictionary that Style reads and writes; later reads see only the
        /// new dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.activeDictionary;
            }
            set
            {
                this.activeDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets the lighting style.
        /// </summary>
        public Pdf3DLightingStyle Style
        {
            get
            {
                Pdf3DLightingStyle result = Pdf3DLightingStyle.Artwork;
                // A missing Subtype is read as /Artwork, and a name matching none of the branches
                // below also leaves the result at Artwork.
                string value = this.activeDictionary.GetEntryAsString("/Subtype", "/Artwork");
                if (value == "/Artwork") { result = Pdf3DLightingStyle.Artwork; }
                else if (value == "/None") { result = Pdf3DLightingStyle.None; }
                else if (value == "/White") { result = Pdf3DLightingStyle.White; }
                else if (value == "/Day") { result = Pdf3DLightingStyle.Day; }
                else if (value == "/Night") { result = Pdf3DLightingStyle.Night; }
                else if (value == "/Hard") { result = Pdf3DLightingStyle.Hard; }
                else if (value == "/Primary") { result = Pdf3DLightingStyle.Primary; }
                else if (value == "/Blue") { result = Pdf3DLightingStyle.Blue; }
                else if (value == "/Red") { result = Pdf3DLightingStyle.Red; }
                else if (value == "/Cube") { result = Pdf3DLightingStyle.Cube; }
                else if (value == "/CAD") { result = Pdf3DLightingStyle.CAD; }
                else if (value == "/Headlamp") { result = Pdf3DLightingStyle.Headlamp; }

                return result;
            }
            set
            {
                // The enum member's name is prefixed with a slash, so Pdf3DLightingStyle.CAD is
                // written as /CAD, which the getter maps back to CAD.
                this.activeDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
            }
        }
    }
}
