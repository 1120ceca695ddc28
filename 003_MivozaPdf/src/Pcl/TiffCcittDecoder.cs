namespace Mivoza.Pdf.Pcl
{
    using System.Runtime.CompilerServices;

    internal partial class TiffCcittDecoder
    {
        /// <summary>
        /// The byte constants run without gaps from 0 to 12.
        /// </summary>
        private const int activeContainer = 1;
        private const byte node = 0;
        private const byte pathID = 1;
        private const byte previousAddress = 2;
        private const byte previousReason = 3;
        private const byte lockInstance = 4;
        private const byte addressCount = 5;
        private const byte firstData = 6;
        private const byte fontList = 7;
        private const byte dataInstance = 8;
        private const byte keywordsID = 9;
        private const byte categoryList = 10;
        private const byte firstLock = 11;
        private const byte optionsCount = 12;
        private int width;
        private int height;
        private int rowsPerStrip;
        private System.Collections.Generic.List<byte[]> strips;
        private int fillOrder;
        private int rowLength;
        private byte[] outputToken;
        private TiffCcittDecoder.RowDecoder lineEnabled;
        private int versionLength;
        private int url;
        private int optionsLength;
        private int[] nextOptions;
        private int dataAvailable;
        private int urlLength;
        private int cancelDisposed;
        private int variableEnabled;
        private int rootWrapper;
        private int reasonToken;
        private int urlCache;
        private bool currentVersion;
        private byte[] cancelList;
        private int nodeDisposed;
        private int timerID;
        private int firstUrl;
        private byte[] lastColor;
        private int categoryAvailable;
        private TiffCompression managerCount;
        private TiffCompression compression;
        private int syncObjectID;
        private int activeTimer;
        private byte[] uriMap;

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
