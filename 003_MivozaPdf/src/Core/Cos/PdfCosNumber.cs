/*
 * Holds a PDF numeric value as a double, used for both integers and reals. ToString formats it in
 * the invariant culture with at most nine decimals, while WriteTo leaves the written form to the
 * stream's WriteNumber. Equality, hashing and IsLogicalMatch all compare the stored double
 * exactly.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosNumber : PdfCosObject
    {
        private double numberValue;

        public PdfCosNumber()
        {
            objectType = PdfCosObjectType.Number;
        }

        public PdfCosNumber(double value)
            : this()
        {
            numberValue = value;
        }

        public double Value
        {
            [DebuggerStepThrough()]
            get
            {
                return numberValue;
            }
            [DebuggerStepThrough()]
            set
            {
                numberValue = value;
            }
        }

        public override string ToString()
        {
            // Prints no exponent and no trailing zeros, so 2.0 prints 2, 1.25 prints 1.25, and
            // 0.1234567891 rounds to 0.123456789.
            return numberValue.ToString("0.#########", global::System.Globalization.CultureInfo.InvariantCulture);
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteNumber(numberValue);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNumber number = objectToMatch as PdfCosNumber;
            if (number == null)
            {
                return false;
            }

            // The comparison is exact, so 0.1 + 0.2 computed as a double does not match 0.3.
            return number.Value == this.Value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosNumber(this.numberValue);
        }

        public override bool Equals(object obj)
        {
            PdfCosNumber number = obj as PdfCosNumber;

            if (number == null)
            {
                return false;
            }

            return numberValue == number.Value;
        }

        public override int GetHashCode()
        {
            return numberValue.GetHashCode();
        }
    }
}
