/*
 * Wraps a version-extension dictionary and exposes its extension level and base version as typed
 * properties. The public constructors run the internal one on a new dictionary, which writes level
 * 3 and version 1.7 into it. The two-argument-plus form then overwrites those defaults. The
 * developer id is kept in a separate name object and is not read from or written to the
 * dictionary.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
/// <summary>
    /// Represents PDF extension level information.
    /// </summary>
    public class PdfVersionExtension
    {
        /// <summary>
        /// Holds the ExtensionLevel and BaseVersion entries that the Level and PdfVersion
        /// properties read and write.
        /// </summary>
        private PdfCosDictionary dictionary;
        private PdfCosName developerId;

        /// <summary>
        /// Creates new instance of PdfVersionExtension class with default extension level (3).
        /// </summary>
        public PdfVersionExtension()
            : this(new PdfCosDictionary())
        {
            // Written straight into the new dictionary, so a default instance already has both
            // entries set.
            this.Level = 3;
            this.PdfVersion = PdfVersion.Version17;
        }

        /// <summary>
        /// Creates new instance of PdfVersionExtension class with values, specified by parameters
        /// </summary>
        /// <param name="extensionDeveloperID">Extension developer ID.</param>
        /// <param name="level">Extension level.</param>
        /// <param name="version">PDF version in wich extension declared  .</param>
        public PdfVersionExtension(string extensionDeveloperID, int level, PdfVersion version)
            : this()
        {
            // this() has already written level 3 and version 1.7, so these assignments replace
            // them; for example, level -2 with Version15 stores 0 and "/1.5".
            this.ExtensionDeveloperID = extensionDeveloperID;
            this.Level = level;
            this.PdfVersion = version;
        }

        internal PdfVersionExtension(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            // Set the same way for every instance, including one that wraps an existing
            // dictionary; the getter and setter below only touch this object.
            this.developerId = new PdfCosName("/ADBE");
        }

        internal PdfCosDictionary ExtensionDictionary
        {
            // Returns the same dictionary as CosDictionary.
            get { return CosDictionary; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        /// <summary>
        /// Gets or sets extension developer id.
        /// </summary>
        public string ExtensionDeveloperID
        {
            get { return developerId.Value; }
            set { developerId.Value = value;}
        }

        /// <summary>
        /// Gets or sets extension level.
        /// </summary>
        public int Level
        {
            get
            {
                // Returns 0 when the entry is missing.
                return dictionary.GetEntryAsInt("/ExtensionLevel", 0);
            }
            set
            {
                // Negative levels are clamped instead of rejected: setting -5 stores 0.
                if (value < 0)
                    value = 0; //value must be non-negative integer 

                dictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets base PDF version.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                // Any string that matches no case below, including the empty default for a missing
                // entry, returns Unknown.
                PdfVersion pdfVersion = PdfVersion.Unknown;
                string ver = dictionary.GetEntryAsString("/BaseVersion", "");
                switch (ver)
                {
                    case "/1.0":
                        pdfVersion = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        pdfVersion = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        pdfVersion = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        pdfVersion = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        pdfVersion = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        pdfVersion = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        pdfVersion = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        pdfVersion = PdfVersion.Version17;
                        break; 
                }
                return pdfVersion;
            }
            set
            {
                //here we do not allow to set PDF version to Unknown
                if (value == PdfVersion.Unknown)
                    throw new System.ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");

                // Used for any enum value the switch does not list.
                string pdfVersion = "/1.4";
                switch (value)
                {
                    case PdfVersion.Version10:
                        pdfVersion = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        pdfVersion = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        pdfVersion = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        pdfVersion = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        pdfVersion = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        pdfVersion = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        pdfVersion = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        pdfVersion = "/1.7";
                        break;
                }

                // Written as a name, which the getter reads back with its leading slash: Version15
                // becomes "/1.5" and is read back as Version15.
                dictionary[PdfNames.BaseVersion] = new PdfCosName(pdfVersion);
            }
        }
    }
}
