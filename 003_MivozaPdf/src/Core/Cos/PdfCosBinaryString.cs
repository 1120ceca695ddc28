using System;
using System.Diagnostics;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// PDF string held as raw bytes and written in hexadecimal form.
    /// </summary>
    [CLSCompliant(false)]
    public class PdfCosBinaryString : PdfCosObject
    {
        private byte[] currentData;

        public PdfCosBinaryString()
        {
            objectType = PdfCosObjectType.String;
        }

        public PdfCosBinaryString(byte[] value)
            : this()
        {
            currentData = value;
        }

        public byte[] Value
        {
            [DebuggerStepThrough()]
            get { return currentData; }
            [DebuggerStepThrough()]
            set { currentData = value; }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "&lt;0AFF&gt;". A null
        /// value gives "&lt;&gt;".
        /// </summary>
        public override string ToString()
        {
            StringBuilder activeSession = new StringBuilder();

            if (currentData != null)
            {
                for (int i = 0; i < currentData.Length; ++i)
                {
                    activeSession.AppendFormat("{0:X02}", currentData[i]);
                }
            }

            return "<" + activeSession.ToString() + ">";
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            string hexDigits = "0123456789ABCDEF";
            int resource = 0;

            // The bytes pass through SecurityHandler.Encrypt with the object number first,
            // and the hex is written from the result, not from the stored bytes.
            byte[] nodeBeforeOrCurrentVariable = saveContext.SecurityHandler.Encrypt(currentData, (int)objectNumber, 0);

            // 60 and 62 are the ASCII codes for '<' and '>', which enclose the hex digits.
            saveContext.Stream.WriteByte(60);

            if (nodeBeforeOrCurrentVariable != null)
            {
                for (int i = 0; i < nodeBeforeOrCurrentVariable.Length; ++i)
                {
                    // High nibble first, then low nibble, so 0x3C is written as "3C".
                    resource = (nodeBeforeOrCurrentVariable[i] >> 4) & 0xF;
                    saveContext.Stream.WriteByte((byte)hexDigits[resource]);

                    resource = (nodeBeforeOrCurrentVariable[i]) & 0xF;
                    saveContext.Stream.WriteByte((byte)hexDigits[resource]);
                }
            }

            saveContext.Stream.WriteByte(62);
        }

        /// <summary>
        /// Byte strings never match anything, including another byte string holding the same bytes.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return false;
        }

        internal override PdfCosObject Clone()
        {
            // The copy shares the same byte array rather than cloning it.
            return new PdfCosBinaryString(currentData);
        }
    }
}
