namespace Mivoza.Pdf.Pcl
{
    using System.Runtime.CompilerServices;

    internal partial class TiffCcittDecoder
    {
        /// <summary>
        /// The byte constants run without gaps from 0 to 12.
        /// </summary>
        private const int activeContainer = 1;
        private const byte stateNull = 0;
        private const byte statePass = 1;
        private const byte stateHorizontal = 2;
        private const byte stateV0 = 3;
        private const byte stateVR = 4;
        private const byte stateVL = 5;
        private const byte stateExtension = 6;
        private const byte stateWhiteTerminating = 7;
        private const byte stateBlackTerminating = 8;
        private const byte stateWhiteMakeup = 9;
        private const byte stateBlackMakeup = 10;
        private const byte stateMakeup = 11;
        private const byte stateEol = 12;
        private int width;
        private int height;
        private int rowsPerStrip;
        private System.Collections.Generic.List<byte[]> strips;
        private int fillOrder;
        private int rowLength;
        private byte[] fillOrderTable;
        private TiffCcittDecoder.RowDecoder rowDecoder;
        private int bitAccumulator;
        private int bitsAvailable;
        private int eolCount;
        private int[] runs;
        private int referenceRuns;
        private int currentRuns;
        private int a0;
        private int runLength;
        private int thisRun;
        private int runIndex;
        private int referenceIndex;
        private bool currentVersion;
        private byte[] referenceLine;
        private int nodeDisposed;
        private int timerID;
        private int rowsDecoded;
        private byte[] lastColor;
        private int categoryAvailable;
        private TiffCompression managerCount;
        private TiffCompression compression;
        private int inputPosition;
        private int inputLength;
        private byte[] stripData;

        /// <summary>
        /// The parameter names shadow the fields of the same names, so inside this
        /// constructor they refer to the arguments, not the fields.
        /// </summary>
        internal TiffCcittDecoder(TiffCompression compression, int width, int height, int rowsPerStrip, System.Collections.Generic.List<byte[]> strips, int fillOrder)
        {
            this.compression = compression;
            this.width = width;
            this.height = height;
            this.rowsPerStrip = rowsPerStrip;
            // The list is stored as passed, not copied, so later changes by the caller are seen
            // here.
            this.strips = strips;
            this.fillOrder = fillOrder;
            // Rounds the bit count up to whole bytes: a value of 17 gives (17 + 7) / 8 = 3 bytes,
            // and a value of 0 gives 0. This assumes the value passed as width is a count of bits
            // per row.
            this.rowLength = (width + 7) / 8;
        }
    }
}
