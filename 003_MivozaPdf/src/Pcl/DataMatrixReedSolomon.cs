namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reed-Solomon error correction codewords, under the name the DataMatrix encoder uses.
    /// </summary>
    internal class DataMatrixReedSolomon : ReedSolomon
    {
        private DataMatrixReedSolomon()
        {
        }

        internal static byte[] GetErrorCodewords(byte[] data, int eccLength, int fieldSize, int primitive)
        {
            return Encode(data, eccLength, fieldSize, primitive);
        }

        internal static byte[] GetErrorCodewords(byte[] data, int dataLength, int eccLength, int fieldSize, int primitive)
        {
            return Encode(data, dataLength, eccLength, fieldSize, primitive);
        }
    }
}
