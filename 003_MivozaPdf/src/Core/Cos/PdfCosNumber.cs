using System;
using System.Diagnostics;
using System.Globalization;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosNumber : PdfCosObject
    {
        private double currentData;

        public PdfCosNumber()
        {
            objectType = PdfCosObjectType.Number;
        }

        public PdfCosNumber(double value)
            : this()
        {
            currentData = value;
        }

        public double Value
        {
            [DebuggerStepThrough()]
            get
            {
                return currentData;
            }
            [DebuggerStepThrough()]
            set
            {
                currentData = value;
            }
        }

        public override string ToString()
        {
            // Invariant culture with at most nine decimals, so 1.5 gives "1.5", 3.0 gives "3", and
            // 0.1234567891 is rounded.
            return currentData.ToString("0.#########", global::System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The writer formats the value itself, which may differ from ToString.
        /// </summary>
        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteNumber(currentData);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNumber number = objectToMatch as PdfCosNumber;
            if (number == null)
            {
                return false;
            }

            return number.Value == this.Value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosNumber(this.currentData);
        }

        public override bool Equals(object obj)
        {
            PdfCosNumber number = obj as PdfCosNumber;

            if (number == null)
            {
                return false;
            }

            // This uses exact double equality, so a NaN value is never equal to itself.
            return currentData == number.Value;
        }

        public override int GetHashCode()
        {
            return currentData.GetHashCode();
        }
    }
}
