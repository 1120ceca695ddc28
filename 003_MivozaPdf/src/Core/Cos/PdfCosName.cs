/*
 * Represents a PDF name, stored with its leading slash, as in /Type. The Value setter enforces
 * that form, and ToString returns the stored text unchanged. WriteTo writes the form escaped by
 * PdfLexerUtils. Equals and GetHashCode make two name objects with the same text compare equal,
 * which key checks such as those in the signature dictionary rely on.
 */
using System;
using System.Diagnostics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosName : PdfCosObject
    {
        private string nameValue;

        /// <summary>
        /// Leaves the value null until Value is set.
        /// </summary>
        public PdfCosName()
        {
            objectType = PdfCosObjectType.Name;
        }

        public PdfCosName(string value)
            : this()
        {
            this.Value = value;
        }

        public string Value
        {
            [DebuggerStepThrough()]
            get
            {
                return nameValue;
            }
            [DebuggerStepThrough()]
            set
            {
                // A null or empty value throws ArgumentNullException; "Type" throws
                // ArgumentException, while "/Type" is stored.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Value cannot be null or empty.");
                }

                if (!value.StartsWith("/"))
                {
                    throw new ArgumentException("PDF names must start with /.");
                }

                nameValue = value;
            }
        }

        internal string Name
        {
            get { return nameValue; }
        }

        public override string ToString()
        {
            return nameValue;
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            // Writes the escaped form from PdfLexerUtils.EscapeName, while ToString returns the
            // raw stored text.
            saveContext.Stream.WriteAscii(PdfLexerUtils.EscapeName(nameValue, true));
        }

        /// <summary>
        /// Uses string equality on the stored text, which is case-sensitive, so /Type does not
        /// match /type.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosName name = objectToMatch as PdfCosName;
            if (name == null)
            {
                return false;
            }

            return name.Value == this.Value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosName(nameValue);
        }

        public override bool Equals(object obj)
        {
            PdfCosName name = obj as PdfCosName;

            if (name == null)
            {
                return false;
            }

            return nameValue.CompareTo(name.Value) == 0;
        }

        /// <summary>
        /// Hashes the stored text, so names with identical text share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return nameValue.GetHashCode();
        }
    }
}
