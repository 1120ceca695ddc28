using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PostNet Barcode.
    /// </summary>
    public class PdfPostNetBarcode : PdfPostalBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPostNetBarcode" /> class.
        /// </summary>
        public PdfPostNetBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPostNetBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfPostNetBarcode(string data)
            : base(data)
        {
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first so the PostNet values assigned below replace its defaults.
            base.Initialize();

            // The same frame symbol opens and closes the code, and its pattern is the single full
            // bar defined at the end of this method.
            startSymbol = stopSymbol = (char)42;
            enableCheckSum = true;
            allowedSymbols = "0123456789";
            // Accepted digit counts are 5, 9 or 11; any other length is not a valid PostNet
            // payload.
            requiredLength = new int[] { 5, 9, 11 };

            // Each digit is five bars, where 2 is a full bar and 1 is a half bar; every pattern
            // holds exactly two full bars.
            symbolTable['0'] = new PostalBarPattern('0', 0, new byte[] { 2, 2, 1, 1, 1 });
            symbolTable['1'] = new PostalBarPattern('1', 1, new byte[] { 1, 1, 1, 2, 2 });
            symbolTable['2'] = new PostalBarPattern('2', 2, new byte[] { 1, 1, 2, 1, 2 });
            symbolTable['3'] = new PostalBarPattern('3', 3, new byte[] { 1, 1, 2, 2, 1 });
            symbolTable['4'] = new PostalBarPattern('4', 4, new byte[] { 1, 2, 1, 1, 2 });
            symbolTable['5'] = new PostalBarPattern('5', 5, new byte[] { 1, 2, 1, 2, 1 });
            symbolTable['6'] = new PostalBarPattern('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            symbolTable['7'] = new PostalBarPattern('7', 7, new byte[] { 2, 1, 1, 1, 2 });
            symbolTable['8'] = new PostalBarPattern('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            symbolTable['9'] = new PostalBarPattern('9', 9, new byte[] { 2, 1, 2, 1, 1 });
            symbolTable[(char)42] = new PostalBarPattern((char)42, 0, new byte[] { 2 });
        }

        /// <summary>
        /// Gets the check sum symbols for the specified data.
        /// </summary>
        /// <returns>An <see cref="System.Char">Char</see> value that specified the check sum symbol.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] checkSum = new char[1];
                int sum = 0;
                // A plain digit sum with no weights, so the order of the loop does not change the
                // result.
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int currentVal = data[i] - '0';
                    sum += currentVal;
                }
                // The check digit brings the total up to a multiple of ten; for data 12345 the sum
                // is 15, so the check digit is 5.
                if (sum % 10 == 0)
                {
                    checkSum[0] = '0';
                }
                else
                {
                    // Assumes every character is a digit; any other character would give a value
                    // outside 0 to 9 and a wrong symbol.
                    checkSum[0] = (char)('0' + (10 - (sum % 10)));
                }

                return checkSum;
            }

            // Returning null means no check digit is added, so callers must handle null.
            return null;
        }

        #endregion
    }
}
