/*
 * Represents the PDF null object, which is written and printed as null. EnableSymbol creates a
 * single shared instance on first use, and Instance, Null and Value all return that same object.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosNull : PdfCosObject
    {
        private static PdfCosNull instance = null;

        public PdfCosNull()
        {
            objectType = PdfCosObjectType.Null;
        }

        internal static PdfCosNull Instance { get { return EnableSymbol; } }

        internal static PdfCosNull Null { get { return EnableSymbol; } }

        internal static PdfCosNull Value { get { return EnableSymbol; } }

        internal static PdfCosNull EnableSymbol
        {
            get
            {
                if (instance == null)
                {
                    instance = new PdfCosNull();
                }

                return instance;
            }
        }

        public override string ToString()
        {
            return "null";
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteAscii("null");
        }

        /// <summary>
        /// Only the type is checked, so any PdfCosNull matches, including separately constructed
        /// ones.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNull nullObject = objectToMatch as PdfCosNull;

            if (nullObject == null)
            {
                return false; 
            }

            return true;
        }
    }
}
