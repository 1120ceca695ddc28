/*
 * Wraps a signature field-lock dictionary, the /Lock entry of a signature field, and gives typed
 * access to its /Action name and its /Fields list. Reads and writes go straight to the wrapped
 * dictionary, so changes show in the field that holds it.
 */
namespace Mivoza.Pdf.Forms
{
    using System;
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    public class PdfSignatureLockFieldAction
    {
        private PdfCosDictionary _core;

        public PdfSignatureLockFieldAction()
            : this(new PdfCosDictionaryContainer())
        {
            // A new lock has type /SigFieldLock and locks all fields by default.
            _core[PdfNames.Type] = PdfNames.SigFieldLock;
            _core[PdfNames.Action] = PdfNames.All;
        }

        internal PdfSignatureLockFieldAction(PdfCosDictionary core)
        {
            _core = core;
        }

        internal PdfCosDictionary Core
        {
            get
            {
                return _core;
            }
        }

        public PdfSignatureLockType SignatureLockType
        {
            get
            {
                // An absent /Action reads as /All, and so does any value other than the three
                // recognized names.
                PdfSignatureLockType signatureLockType = PdfSignatureLockType.All;

                string action = _core.GetStringValue("/Action", "/All");

                if (action == "/All")
                {
                    signatureLockType = PdfSignatureLockType.All;
                }
                else if (action == "/Exclude")
                {
                    signatureLockType = PdfSignatureLockType.Exclude;
                }
                else if (action == "/Include")
                {
                    signatureLockType = PdfSignatureLockType.Include;
                }

                return signatureLockType;
            }
            set
            {
                // The name is built from the enum member's name, so Exclude is written as
                // /Exclude; this depends on the member names matching the PDF action names.
                _core[PdfNames.Action] = new PdfCosName("/" + value.ToString());
            }
        }

        public string[] Fields
        {
            get
            {
                // Returns a fresh array copied from /Fields, so editing it does not change the
                // dictionary. An absent or non-array entry gives an empty array.
                List<string> fieldList = new List<string>();

                PdfCosArray fieldArray = _core[PdfNames.Fields] as PdfCosArray;
                if (fieldArray != null)
                {
                    for (int i = 0; i < fieldArray.Length; i++)
                    {
                        fieldList.Add(fieldArray.GetElementAsString(i));
                    }
                }

                return fieldList.ToArray();
            }
            set
            {
                // Null removes /Fields; any other array, even an empty one, replaces the entry
                // with a new array of strings.
                if (value == null)
                {
                    _core[PdfNames.Fields] = null;
                    return;
                }

                PdfCosArray fieldArray = new PdfCosArray();

                for (int i = 0; i < value.Length; i++)
                {
                    fieldArray.Add(new PdfCosString(value[i]));
                }

                _core[PdfNames.Fields] = fieldArray;
            }
        }
    }
}
