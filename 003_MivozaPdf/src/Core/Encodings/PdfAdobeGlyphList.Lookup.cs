using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// <para>Represents PDF document Adobe glyph list map.</para>
    /// <para>Adobe Glyph List (AGL) maps Unicode values to glyph names.
    /// This list is a recommended convention for assigning glyph names in new fonts.</para>
    /// <para>Most of the glyphs use Unicode values.
    /// A small number of standard glyphs do not have Unicode values,
    /// but have been given entries from Unicode's preferred area, U+F000 to U+F8FF.</para>
    /// <para>Glyphs such as ligatures, for which there is no standard Unicode value,
    /// are given arbitrary code positions in this area.</para>
    /// <para>Some additional glyphs that might be used to construct composites are also given
    /// code positions in this Private Use Area.</para>
    /// <para>The names in this table should be considered fixed and are guaranteed to remain so.</para>
    /// </summary>
    public partial class PdfAdobeGlyphList
    {
        #region members

        private static Dictionary<string, char> glyphCodes;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfAdobeGlyphList class.
        /// </summary>
        public PdfAdobeGlyphList()
        {
        }

        #endregion

        #region internal properties

        /// <summary>
        /// Gets code table containing  glyph names codes.
        /// </summary>
        internal static Dictionary<string, char> GlyphCodes
        {
            get { return glyphCodes; }
        }

        #endregion

        /// <summary>
        /// Looks up glyph code for the specified glyph name.
        /// </summary>
        /// <param name="charName">Name of the glyph.</param>
        /// <returns>A glyph code if specified glyph name is found, otherwise 0.</returns>
        public static int LookupGlyphCode(string charName)
        {
            // A suffix after the first '.' or '_' is dropped before lookup, so "a.sc" and "f_i"
            // resolve as "a" and "f". A null name throws here.
            int num = charName.IndexOfAny(new[] { '.', '_' });

            if (num != -1)
                charName = charName.Substring(0, num);

            char code = '\0';

            // A name found in the table takes precedence over the numeric forms below.
            if (glyphCodes.TryGetValue(charName, out code))
                return code;

            // Stays 0 when no pattern matches. int.TryParse also writes 0 when parsing fails, so 0
            // means the name was not resolved.
            int cod = 0;

            // "uni" must be tested before "u", because "uni0041" also starts with "u" and "ni0041"
            // is not hex. "uni0041" gives 65, "u20AC" gives 8364, and "a65" gives 65 in decimal.
            // Values above 0xFFFF are returned whole, but a (char) cast by the caller keeps only
            // the low 16 bits.
            if (charName.StartsWith("uni"))
                int.TryParse(charName.Substring(3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out cod);
            else if (charName.StartsWith("u"))
                int.TryParse(charName.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out cod);
            else if (charName.StartsWith("a") && charName.Length >= 3)
                int.TryParse(charName.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out cod);

            return cod;
        }
    }

    /// <summary>
    /// Represents base class for PDF document encodings.
    /// </summary>
    public class PdfEncoding
    {
        #region members

        private string baseEncodingName;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfEncoding class.
        /// </summary>
        public PdfEncoding()
        {
        }

        #endregion

        #region private methods

        /// <summary>
        /// Creates encoding inherited from PdfEncoding from the specified stream.
        /// </summary>
        public static PdfEncoding CreateEncoding(Stream stream)
        {
            // The stored layout is the base encoding name up to a '\n', then 4-byte records, each
            // a big-endian code followed by a big-endian UTF-16 unit.
            CustomEncoding encoding = new CustomEncoding();

            // read first line - base encoding name
            byte[] buffer = new byte[32];

            int num = 0;

            // try read encoding name
            int b = stream.ReadByte();
            // The name must fit in the 32-byte buffer, and the loop stops only at '\n'.
            while (b != '\n')
            {
                buffer[num++] = (byte)b;
                b = stream.ReadByte();
            }

            // A '\r' before the '\n' is left out of the name. The name is decoded with the shared
            // WinAnsiEncoding.Instance encoding.
            encoding.BaseEncodingName = WinAnsiEncoding.Instance.Decode(buffer, 0, num > 0 && buffer[num - 1] == '\r' ? num - 1 : num);

            // read difference table
            int code = 0;
            int name = 0;
            // Ends at the first read that returns fewer than 4 bytes, so a trailing partial record
            // is dropped.
            while (stream.Read(buffer, 0, 4) == 4)
            {
                // 4 bytes: code and name of the unicode character
                code = (buffer[0] * 256) + buffer[1];
                // Example: bytes 00 41 00 42 map code 65 to 'B'.
                name = (buffer[2] * 256) + buffer[3];

                encoding.MapCode(code, ((char)name).ToString());
            }

            return encoding;
        }

        internal static PdfEncoding FromName(string encodingName)
        {
            PdfEncoding encoding = new WinAnsiEncoding();
            // Names keep their leading '/'. Any name not listed, including /WinAnsiEncoding, gets
            // a new WinAnsiEncoding.
            switch (encodingName)
            {
                case "/WinAnsiEncoding":
                    // this is same as default encoding
                    break;
                case "/MacRomanEncoding":
                    encoding = new MacRomanEncoding();
                    break;
                // These names select Ucs2Encoding, which writes each character as two big-endian bytes.
                case "/Identity-H":
                case "/UniJIS-UCS2-H":
                case "/UniJIS-UTF16-H":
                case "/UniKS-UCS2-H":
                case "/UniCNS-UCS2-H":
                case "/UniGB-UCS2-H":
                    // this encodings are pointing to unicode characters
                    encoding = new Ucs2Encoding();
                    break;
            }

            return encoding;
        }

        internal static PdfEncoding FromCosObject(Core.Cos.PdfCosObject encodingObject)
        {
            // Used when the object is neither a name nor a dictionary.
            PdfEncoding encoding = WinAnsiEncoding.Instance;

            Core.Cos.PdfCosName cosName = encodingObject as Core.Cos.PdfCosName;
            if (cosName != null)
                encoding = FromName(cosName.Value);
            else
            {
                Core.Cos.PdfCosDictionary encodingDictionary = encodingObject as Core.Cos.PdfCosDictionary;
                if (encodingDictionary != null)
                {
                    cosName = encodingDictionary[PdfNames.BaseEncoding] as Core.Cos.PdfCosName;
                    if (cosName != null)
                        encoding = FromName(cosName.Value);
                    else
                        encoding = new WinAnsiEncoding();

                    Core.Cos.PdfCosArray differencesArray = encodingDictionary[PdfNames.Differences] as Core.Cos.PdfCosArray;
                    if (differencesArray != null)
                    {
                        // A number entry sets the code given to the name entries that follow it.
                        // code stays 0 until the first number appears.
                        int code = 0;
                        for (int i = 0; i < differencesArray.Length; ++i)
                        {
                            Core.Cos.PdfCosNumber cosNumber = differencesArray[i] as Core.Cos.PdfCosNumber;
                            if (cosNumber != null)
                            {
                                code = (int)cosNumber.Value;
                            }

                            cosName = differencesArray[i] as Core.Cos.PdfCosName;
                            // Value keeps the leading '/', which Substring(1) removes, and a bare
                            // "/" is skipped. An unknown glyph name yields 0 and is stored as
                            // "\0".
                            if (cosName != null && cosName.Value.Length > 1)
                            {
                                char gliphName = (char)PdfAdobeGlyphList.LookupGlyphCode(cosName.Value.Substring(1));
                                encoding.MapCode(code, gliphName.ToString());
                            }

                            if (cosName != null)
                                code++;
                        }
                    }
                }
            }

            return encoding;
        }

        #endregion

        /// <summary>
        /// Gets base encoding name (i. e. StandardEncoding, MacRomanEncoding, WinAnsiEncoding, Identity-H, Identity-V ).
        /// </summary>
        internal string BaseEncodingName
        {
            get { return baseEncodingName; }
            set { this.baseEncodingName = value; }
        }

        internal virtual void MapCode(int code, string name)
        {
        }

        /// <summary>
        /// Returns -1 when the character has no code. The base class maps nothing.
        /// </summary>
        internal virtual int GetCode(char character)
        {
            return -1;
        }

        internal virtual char[] GetCharacters(int code)
        {
            return null;
        }

        internal virtual byte[] Encode(string text)
        {
            return null;
        }

        internal virtual int Encode(string text, byte[] buffer)
        {
            return 0;
        }

        /// <summary>
        /// Null data gives null instead of throwing.
        /// </summary>
        internal string Decode(byte[] data)
        {
            if (data == null)
                return null;

            return Decode(data, 0, data.Length);
        }

        internal virtual string Decode(byte[] data, int offset, int count)
        {
            return null;
        }

        internal virtual bool CanEncode(string text)
        {
            return true;
        }

        /// <summary>
        /// True as soon as one character has no code in a fresh WinAnsiEncoding. Null and empty text
        /// give false.
        /// </summary>
        internal static bool RequiresUnicode(string text)
        {
            if (text == null)
                return false;

            WinAnsiEncoding encoding = new WinAnsiEncoding();

            for (int i = 0; i < text.Length; i++)
            {
                if (encoding.GetCode(text[i]) == -1)
                    return true;
            }

            return false;
        }
    }
}
