using System.IO.Hashing;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// CRC-32 of PNG chunks.
    /// </summary>
    internal class PngCrc
    {
        private Crc32 crc = new Crc32();

        internal void Update(byte[] data, int offset, int count)
        {
            crc.Append(new System.ReadOnlySpan<byte>(data, offset, count));
        }

        /// <summary>
        /// CRC of the data added so far.
        /// </summary>
        internal int Value
        {
            get { return (int)crc.GetCurrentHashAsUInt32(); }
        }
    }
}
