/*
 * Holds a signature dictionary and writes it as a numbered object, recording where certain values
 * land in the output stream. When built from an existing dictionary, it clones every entry, turns
 * a Contents string into a raw hex token, and replaces ByteRange with a blank bracketed token.
 * WriteTo then swaps Contents for the hex text of zero bytes and stores the object's offset in the
 * save context. It also records the stream positions of the ByteRange value and of the start and
 * end of the Contents value. Callers read these back through the three position properties after
 * WriteTo has run.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf.Pcl
{
    internal class SignatureDictionary : PdfCosDictionaryContainer
    {
        private PdfDigitalSignature signature;
        private long contentsStart;
        private long contentsEnd;
        private long byteRangeStart;

        /// <summary>
        /// Keeps only the signature object and adds no entries, so ByteRangeStart stays 0 after
        /// WriteTo unless a ByteRange entry is set through the indexer.
        /// </summary>
        internal SignatureDictionary(PdfDigitalSignature source)
        {
            signature = source;
        }

        internal SignatureDictionary(PdfCosDictionary source)
        {
            string[] keys = source.Keys;
            foreach (string key in keys)
            {
        // Each value goes through its own Clone, so this dictionary holds value objects separate
        // from the source's.
        this[key] = source[key].Clone();
            }

            // Only a Contents value that is a PdfCosString is converted; any other kind stays as
            // it was cloned.
            PdfCosString contents = source[PdfNames.Contents] as PdfCosString;
            if (contents != null)
            {
                string hexContents = PdfStringUtils.ToHexString(contents.BinaryValue);
                this[PdfNames.Contents] = new PdfCosRawToken(hexContents);
            }

            // ByteRange is always replaced, whatever the source held, by a bracket pair around a
            // run of spaces.
            this[PdfNames.ByteRange] = new PdfCosRawToken("[                                ]");
        }

        /// <summary>
        /// The stream position where the Contents value starts, recorded during WriteTo.
        /// </summary>
        internal long ContentsStart
        {
            get
            {
                return contentsStart;
            }

            set
            {
                contentsStart = value;
            }
        }

        /// <summary>
        /// The stream position just after the Contents value, recorded during WriteTo.
        /// </summary>
        internal long ContentsEnd
        {
            get
            {
                return contentsEnd;
            }

            set
            {
                contentsEnd = value;
            }
        }

        /// <summary>
        /// The stream position where the ByteRange value starts, recorded during WriteTo.
        /// </summary>
        internal long ByteRangeStart
        {
            get
            {
                return byteRangeStart;
            }

            set
            {
                byteRangeStart = value;
            }
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            // Contents is overwritten on every write with the hex text of 4096 zero bytes. This
            // replaces whatever the constructor put there, so the Contents value is the same text
            // on each write regardless of the signature.
            int maxBuffer = 4096;
            string placeholder = PdfStringUtils.ToHexString(new byte[maxBuffer]);
            this[PdfNames.Contents] = new PdfCosRawToken(placeholder);

            // The offset is recorded before the object header is written, so it points at the
            // object number.
            saveContext.Offsets[ObjectNumber] = saveContext.Stream.Position;
            saveContext.Stream.WriteInteger(ObjectNumber);

            saveContext.Stream.WriteAscii("0 obj\n");
            saveContext.Stream.WriteAscii("<<\n");
            foreach (System.Collections.Generic.KeyValuePair<PdfCosName, PdfCosObject> entry in Items)
            {
                // Nested containers are written as references by object number rather than inline,
                // and no position is recorded for them.
                PdfCosDictionaryContainer valueContainer = entry.Value as PdfCosDictionaryContainer;
                if (valueContainer != null)
                {
                    saveContext.Stream.WriteAscii(entry.Key.Value + " ");
                    saveContext.Stream.WriteInteger(valueContainer.ObjectNumber);
                    saveContext.Stream.WriteAscii("0 R\n");
                }
                else
                {
                    saveContext.Stream.WriteAscii(entry.Key.Value + " ");

                    if (entry.Key.Equals(PdfNames.ByteRange))
                    {
                        // Taken after the key and its trailing space have been written, so it
                        // points at the first byte of the value; ContentsStart below works the
                        // same way.
                        byteRangeStart = saveContext.Stream.Position;
                    }

                    if (entry.Key.Equals(PdfNames.Contents))
                    {
                        contentsStart = saveContext.Stream.Position;
                    }

                    entry.Value.WriteTo(saveContext, objectNumber);

                    if (entry.Key.Equals(PdfNames.Contents))
                    {
                        // Together with ContentsStart this brackets the Contents bytes; any change
                        // to the order of these steps breaks both offsets.
                        contentsEnd = saveContext.Stream.Position;
                    }
                }
            }

            saveContext.Stream.WriteAscii(">>");
            saveContext.Stream.WriteAscii("\nendobj\r\n");
        }
    }
}
