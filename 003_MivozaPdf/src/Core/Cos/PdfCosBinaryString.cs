/*
 * Holds a PDF string as raw bytes and writes it in hexadecimal form. ToString shows the stored
 * bytes as uppercase hex. WriteTo first passes the bytes through the save context's security
 * handler and hex-encodes what comes back, so the written digits follow the handler's output
 * rather than the stored bytes.
 */
using System;
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosBinaryString : PdfCosObject
    {
        private byte[] binaryValue;

        public PdfCosBinaryString()
        {
            objectType = PdfCosObjectType.String;
        }

        public PdfCosBinaryString(byte[] value)
            : this()
        {
            // The array is kept by reference, not copied.
            binaryValue = value;
        }

        public byte[] Value
        {
            [DebuggerStepThrough()]
            get { return binaryValue; }
            [DebuggerStepThrough()]
            set { binaryValue = value; }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (binaryValue != null)
            {
                for (int i = 0; i < binaryValue.Length; ++i)
                {
                    // Writes two uppercase digits per byte, so { 0x0A, 0xFF } gives <0AFF>.
                    builder.AppendFormat("{0:X02}", binaryValue[i]);
                }
            }

            return "<" + builder.ToString() + ">";
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            string hexDigits = "0123456789ABCDEF";
            int nibble = 0;

            // The bytes pass through SecurityHandler.Encrypt with the object number first,
            // and the hex is written from the result, not from the stored bytes.
            byte[] encryptedData = saveContext.SecurityHandler.Encrypt(binaryValue, (int)objectNumber, 0);

            saveContext.Stream.WriteByte(60);

            if (encryptedData != null)
            {
                for (int i = 0; i < encryptedData.Length; ++i)
                {
                    // The high nibble comes first, so 0xA7 writes 'A' then '7'.
                    nibble = (encryptedData[i] >> 4) & 0xF;
                    saveContext.Stream.WriteByte((byte)hexDigits[nibble]);

                    nibble = (encryptedData[i]) & 0xF;
                    saveContext.Stream.WriteByte((byte)hexDigits[nibble]);
                }
            }

            saveContext.Stream.WriteByte(62);
        }

        /// <summary>
        /// Always false, even against itself or against an equal byte sequence.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return false;
        }

        /// <summary>
        /// The copy shares the same byte array, so changing those bytes in place affects both
        /// objects.
        /// </summary>
        internal override PdfCosObject Clone()
        {
            return new PdfCosBinaryString(binaryValue);
        }
    }
}
