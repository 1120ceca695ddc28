using System;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a UPC-E barcode.
    /// </summary>
    public class PdfUpceBarcode : PdfEanBarcode
    {
        #region Fields
        /// <summary>
        /// Twenty parity rows: rows 0 to 9 are used when the number system digit is 0, and rows 10
        /// to 19 when it is 1, each chosen by the check digit.
        /// </summary>
        private byte[][] parityRows;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode" /> class.
        /// </summary>
        public PdfUpceBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfUpceBarcode(string data)
            : base(data)
        {
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            separateCheckDigit = true;
            splitData = false;
            requiredLength = new int[] { 7 };

            // A value of 16 in a row shifts that digit into a second set of patterns by adding 16
            // to its symbol value; 0 leaves it as is.
            parityRows = new byte[20][];
            parityRows[0] = new byte[] { 16, 16, 16, 0, 0, 0 };
            parityRows[1] = new byte[] { 16, 16, 0, 16, 0, 0 };
            parityRows[2] = new byte[] { 16, 16, 0, 0, 16, 0 };
            parityRows[3] = new byte[] { 16, 16, 0, 0, 0, 16 };
            parityRows[4] = new byte[] { 16, 0, 16, 16, 0, 0 };
            parityRows[5] = new byte[] { 16, 0, 0, 16, 16, 0 };
            parityRows[6] = new byte[] { 16, 0, 0, 0, 16, 16 };
            parityRows[7] = new byte[] { 16, 0, 16, 0, 16, 0 };
            parityRows[8] = new byte[] { 16, 0, 16, 0, 0, 16 };
            parityRows[9] = new byte[] { 16, 0, 0, 16, 0, 16 };
            parityRows[10] = new byte[] { 0, 0, 0, 16, 16, 16 };
            parityRows[11] = new byte[] { 0, 0, 16, 0, 16, 16 };
            parityRows[12] = new byte[] { 0, 0, 16, 16, 0, 16 };
            parityRows[13] = new byte[] { 0, 0, 16, 16, 16, 0 };
            parityRows[14] = new byte[] { 0, 16, 0, 0, 16, 16 };
            parityRows[15] = new byte[] { 0, 16, 16, 0, 0, 16 };
            parityRows[16] = new byte[] { 0, 16, 16, 16, 0, 0 };
            parityRows[17] = new byte[] { 0, 16, 0, 16, 0, 16 };
            parityRows[18] = new byte[] { 0, 16, 0, 16, 16, 0 };
            parityRows[19] = new byte[] { 0, 16, 16, 0, 16, 0 };

            // An extra pattern is registered under 0xFF for the UPC-E symbol set.
            symbolTable[(char)0xFF] = new BarcodeSymbol((char)0xFF, 0, new byte[] { 0, 1, 1, 1, 1, 1, 1 });
        }

        /// <summary>
        /// Gets the text of barcode.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // The check digit is computed on the expanded UPC-A form, not on the seven UPC-E
            // digits.
            string upcaData = ExpandToUpca(data);
            char[] checkSum = GetCheckSumSymbols(upcaData);
            string checkSumString = new string(checkSum);

            return data + checkSumString;
        }

        /// <summary>
        /// Gets the barcode symbols.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startSymbol = this.startSymbol != (char)0 && showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string stopSymbol = this.stopSymbol != (char)0 && showStartStopCharacters ? new string(this.stopSymbol, 1) : "";
            // The number system digit is skipped; it is carried only by the parity pattern of the
            // six encoded digits.
            string symbols = startSymbol + GetDataToEncode(data.Substring(1)) + stopSymbol;

            return symbols;
        }

        /// <summary>
        /// Gets the data to be encoded from the attribute data, applying encode mode for the sections of the barcode.
        /// </summary>
        /// <param name="originalData">The original data.</param>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols to be encoded</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder result = new StringBuilder();
            string upcaData = ExpandToUpca(data);
            char[] checkSum = GetCheckSumSymbols(upcaData);
            // Uses the full data, not the originalData argument, to select the parity row.
            int parityRowIndex = checkSum[0] - '0';
            parityRowIndex = data[0] == '0' ? parityRowIndex : (parityRowIndex + 10);

            byte[] parityRow = parityRows[parityRowIndex];
            // originalData must have at most six characters, since a parity row has six entries.
            for (int i = 0; i < originalData.Length; i++)
            {
                int currentVal = originalData[i] - '0';
                result.Append((char)(currentVal + (int)parityRow[i]));
            }

            return result.ToString();
        }

        #region Helping methods

        private string ExpandToUpca(string upceData)
        {
            string upcaData = "";
            // The last digit decides how the compressed form expands. Example: 0123452 expands to
            // 0 12 2 0000 345 = 01220000345.
            if (upceData[6] == '0' || upceData[6] == '1' || upceData[6] == '2')
            {
                upcaData = upceData.Substring(1, 2) + upceData.Substring(6, 1) + "0000" + upceData.Substring(3, 3);
            }
            if (upceData[6] == '3')
            {
                upcaData = upceData.Substring(1, 3) + "00000" + upceData.Substring(4, 2);
            }
            if (upceData[6] == '4')
            {
                upcaData = upceData.Substring(1, 4) + "00000" + upceData.Substring(5, 1);
            }
            if (upceData[6] == '5' || upceData[6] == '6' || upceData[6] == '7' || upceData[6] == '8' || upceData[6] == '9')
            {
                upcaData = upceData.Substring(1, 5) + "0000" + upceData.Substring(6, 1);
            }
            // The number system digit is placed at the front so the result has eleven digits,
            // ready for the UPC-A check digit.
            upcaData = (upceData.Substring(0, 1) + upcaData);

            return upcaData;
        }

        #endregion

        /// <summary>
        /// Validate the specified data.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <returns>A <see cref="System.Boolean">Boolean</see> value determine if the specified data is valid.</returns>
        internal protected override bool ValidateData(string rawData)
        {
            bool result = base.ValidateData(rawData);
            // Only number systems 0 and 1 are accepted, which matches the two halves of the parity
            // table.
            if (result && (rawData[0] != '0' && rawData[0] != '1'))
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
