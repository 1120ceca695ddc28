using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Reads values of 1 to 32 bits, most significant bit first, from a stream.
    /// </summary>
    internal class BitStreamReader
    {
        protected Stream stream;
        protected uint bitBuffer;
        protected int bitCount;

        internal BitStreamReader()
        {
        }

        internal BitStreamReader(Stream stream)
        {
            SetStream(stream);
        }

        /// <summary>
        /// Starts reading from the given stream with an empty bit buffer.
        /// </summary>
        internal void SetStream(Stream stream)
        {
            this.stream = stream;
            this.bitBuffer = 0;
            this.bitCount = 0;
        }

        /// <summary>
        /// True when no buffered bits are left.
        /// </summary>
        internal bool NoMoreData
        {
            get { return bitCount == 0; }
        }

        /// <summary>
        /// Reads count bits; returns -1 when the stream ends first.
        /// </summary>
        internal virtual int ReadBits(int count)
        {
            long result = 0;
            for (int i = 0; i < count; i++)
            {
                if (bitCount == 0)
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        return -1;
                    }
                    bitBuffer = (uint)b;
                    bitCount = 8;
                }
                bitCount--;
                result = (result << 1) | ((bitBuffer >> bitCount) & 1);
            }
            return (int)result;
        }
    }
}
