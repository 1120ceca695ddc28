/*
 * Encodes an eight-digit number as a Code 32 barcode, a variant of the Code 39 type it derives
 * from. Initialize sets the start and stop character, an eight-digit length rule and a table of 33
 * symbols, the 32 digits and letters of the alphabet field plus '*'. GetBarcodeSymbols appends a
 * check digit from GetCheckSumSymbols to the data. It then has GetDataToEncode turn the resulting
 * nine-digit decimal number into six base-32 symbols and wraps them in the start and stop symbols.
 * GetBarcodeText puts an "A" before the text supplied by the base type.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode32Barcode : PdfCode39Barcode
    {
        private string alphabet = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

        public PdfCode32Barcode()
        {
        }

        public PdfCode32Barcode(string data)
        {
            Data = data;
        }

        protected override void Initialize()
        {
            // The same '*' symbol opens and closes the barcode, and GetBarcodeSymbols only emits
            // it when the character is non-zero.
            startSymbol = '*';
            stopSymbol = '*';
            wideToNarrowRatio = 3.0;
            // Only decimal digits are accepted as input even though the table also defines
            // letters, because the letters appear only after the base-32 conversion.
            allowedSymbols = "0123456789";
            // Eight digits are required, which matches GetCheckSumSymbols reading exactly indexes
            // 0 through 7 of the data.
            requiredLength = new int[1]
            {
                8
            };
            showCheckSum = true;
            // Each entry pairs a character with a value equal to its index in the alphabet field,
            // so '0'..'9' take 0..9 and 'B'..'Z' take 10..31, together with a nine-element
            // pattern.
            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[]
            {
                1,
                1,
                1,
                3,
                3,
                1,
                3,
                1,
                1
            });
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[]
            {
                3,
                1,
                1,
                3,
                1,
                1,
                1,
                1,
                3
            });
            symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[]
            {
                1,
                1,
                3,
                3,
                1,
                1,
                1,
                1,
                3
            });
            symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[]
            {
                3,
                1,
                3,
                3,
                1,
                1,
                1,
                1,
                1
            });
            symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[]
            {
                1,
                1,
                1,
                3,
                3,
                1,
                1,
                1,
                3
            });
            symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[]
            {
                3,
                1,
                1,
                3,
                3,
                1,
                1,
                1,
                1
            });
            symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[]
            {
                1,
                1,
                3,
                3,
                3,
                1,
                1,
                1,
                1
            });
            symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[]
            {
                1,
                1,
                1,
                3,
                1,
                1,
                3,
                1,
                3
            });
            symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[]
            {
                3,
                1,
                1,
                3,
                1,
                1,
                3,
                1,
                1
            });
            symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[]
            {
                1,
                1,
                3,
                3,
                1,
                1,
                3,
                1,
                1
            });
            symbolTable['B'] = new BarcodeSymbol('B', 10, new byte[]
            {
                1,
                1,
                3,
                1,
                1,
                3,
                1,
                1,
                3
            });
            symbolTable['C'] = new BarcodeSymbol('C', 11, new byte[]
            {
                3,
                1,
                3,
                1,
                1,
                3,
                1,
                1,
                1
            });
            symbolTable['D'] = new BarcodeSymbol('D', 12, new byte[]
            {
                1,
                1,
                1,
                1,
                3,
                3,
                1,
                1,
                3
            });
            symbolTable['F'] = new BarcodeSymbol('F', 13, new byte[]
            {
                1,
                1,
                3,
                1,
                3,
                3,
                1,
                1,
                1
            });
            symbolTable['G'] = new BarcodeSymbol('G', 14, new byte[]
            {
                1,
                1,
                1,
                1,
                1,
                3,
                3,
                1,
                3
            });
            symbolTable['H'] = new BarcodeSymbol('H', 15, new byte[]
            {
                3,
                1,
                1,
                1,
                1,
                3,
                3,
                1,
                1
            });
            symbolTable['J'] = new BarcodeSymbol('J', 16, new byte[]
            {
                1,
                1,
                1,
                1,
                3,
                3,
                3,
                1,
                1
            });
            symbolTable['K'] = new BarcodeSymbol('K', 17, new byte[]
            {
                3,
                1,
                1,
                1,
                1,
                1,
                1,
                3,
                3
            });
            symbolTable['L'] = new BarcodeSymbol('L', 18, new byte[]
            {
                1,
                1,
                3,
                1,
                1,
                1,
                1,
                3,
                3
            });
            symbolTable['M'] = new BarcodeSymbol('M', 19, new byte[]
            {
                3,
                1,
                3,
                1,
                1,
                1,
                1,
                3,
                1
            });
            symbolTable['N'] = new BarcodeSymbol('N', 20, new byte[]
            {
                1,
                1,
                1,
                1,
                3,
                1,
                1,
                3,
                3
            });
            symbolTable['P'] = new BarcodeSymbol('P', 21, new byte[]
            {
                1,
                1,
                3,
                1,
                3,
                1,
                1,
                3,
                1
            });
            symbolTable['Q'] = new BarcodeSymbol('Q', 22, new byte[]
            {
                1,
                1,
                1,
                1,
                1,
                1,
                3,
                3,
                3
            });
            symbolTable['R'] = new BarcodeSymbol('R', 23, new byte[]
            {
                3,
                1,
                1,
                1,
                1,
                1,
                3,
                3,
                1
            });
            symbolTable['S'] = new BarcodeSymbol('S', 24, new byte[]
            {
                1,
                1,
                3,
                1,
                1,
                1,
                3,
                3,
                1
            });
            symbolTable['T'] = new BarcodeSymbol('T', 25, new byte[]
            {
                1,
                1,
                1,
                1,
                3,
                1,
                3,
                3,
                1
            });
            symbolTable['U'] = new BarcodeSymbol('U', 26, new byte[]
            {
                3,
                3,
                1,
                1,
                1,
                1,
                1,
                1,
                3
            });
            symbolTable['V'] = new BarcodeSymbol('V', 27, new byte[]
            {
                1,
                3,
                3,
                1,
                1,
                1,
                1,
                1,
                3
            });
            symbolTable['W'] = new BarcodeSymbol('W', 28, new byte[]
            {
                3,
                3,
                3,
                1,
                1,
                1,
                1,
                1,
                1
            });
            symbolTable['X'] = new BarcodeSymbol('X', 29, new byte[]
            {
                1,
                3,
                1,
                1,
                3,
                1,
                1,
                1,
                3
            });
            symbolTable['Y'] = new BarcodeSymbol('Y', 30, new byte[]
            {
                3,
                3,
                1,
                1,
                3,
                1,
                1,
                1,
                1
            });
            symbolTable['Z'] = new BarcodeSymbol('Z', 31, new byte[]
            {
                1,
                3,
                3,
                1,
                3,
                1,
                1,
                1,
                1
            });
            // The start and stop symbol carries value 0, the same as '0'; its pattern is what sets
            // it apart.
            symbolTable['*'] = new BarcodeSymbol('*', 0, new byte[]
            {
                1,
                3,
                1,
                1,
                3,
                1,
                3,
                1,
                1
            });
        }

        /// <summary>
        /// The data must hold at least eight digit characters, or indexing throws; only the first
        /// eight are read. The digits at indexes 1, 3, 5 and 7 are doubled and those at 0, 2, 4 and
        /// 6 are kept as they are. For "12345678" the kept digits sum to 1+3+5+7=16, and the
        /// doubled ones give 4, 8, 12 and 16, whose digit sums add to 4+8+3+7=22. The total is 38,
        /// so the check digit is '8'.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            int firstEvenDigit = data[0] - '0';
            int firstOddDigit = 2 * (data[1] - '0');
            int secondEvenDigit = data[2] - '0';
            int secondOddDigit = 2 * (data[3] - '0');
            int thirdEvenDigit = data[4] - '0';
            int thirdOddDigit = 2 * (data[5] - '0');
            int fourthEvenDigit = data[6] - '0';
            int fourthOddDigit = 2 * (data[7] - '0');
            // A doubled digit lies between 0 and 18, so adding its /10 and %10 parts sums its two
            // decimal digits. For example, 2*8=16 contributes 1+6=7.
            int oddDigitsSum = (firstOddDigit / 10) + (secondOddDigit / 10) + (thirdOddDigit / 10) + (fourthOddDigit / 10)
                + (firstOddDigit % 10) + (secondOddDigit % 10) + (thirdOddDigit % 10) + (fourthOddDigit % 10);
            int evenDigitsSum = firstEvenDigit + secondEvenDigit + thirdEvenDigit + fourthEvenDigit;
            int checkSum = (oddDigitsSum + evenDigitsSum) % 10;
            // Adding 48 turns the 0..9 result into the matching character '0'..'9', returned as a
            // single-element array.
            return new char[1]
            {
                (char)(checkSum + 48)
            };
        }

        /// <summary>
        /// The check digit is computed and appended here without consulting showCheckSum. The data
        /// plus check digit go through the base-32 conversion together, so the encoded symbols are
        /// not the input digits.
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            // Comparing the char with 0 tests for the null character, meaning no start symbol is
            // set; an empty string is then used, so nothing is added.
            string startSym = (startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";
            string endSym = (stopSymbol != 0 && showStartStopCharacters) ? new string(stopSymbol, 1) : "";
            char[] checkSumSym = null;
            string checkSumSymbols = "";
            // A null result leaves checkSumSymbols empty, so only the bare data would be
            // converted.
            checkSumSym = GetCheckSumSymbols();
            if (checkSumSym != null)
            {
                for (int i = 0; i < checkSumSym.Length; i++)
                {
                    checkSumSymbols += checkSumSym[i];
                }
            }
            // Eight data digits plus one check digit give a nine-digit number, at most
            // 999,999,999, which always fits in six base-32 symbols because 32^6 is 1,073,741,824.
            return startSym + GetDataToEncode(data + checkSumSymbols) + endSym;
        }

        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The whole string is parsed as one decimal integer, so leading zeros in the data are
            // lost here. The six-symbol padding below restores a fixed width. A non-digit or empty
            // string makes int.Parse throw.
            int num = int.Parse(originalData);
            // Base-32 digits come out least significant first, so each one is inserted at the
            // front. An input of zero never enters the loop and is padded to "000000".
            while (num != 0)
            {
                // The remainder is the lowest base-32 digit still unprocessed, and it indexes the
                // alphabet field to pick its symbol.
                int index = num % 32;
                num /= 32;
                stringBuilder.Insert(0, alphabet[index].ToString());
            }
            // The result is padded on the left with "0" to exactly six symbols. Worked example:
            // 40 gives 40 % 32 = 8, then 1, which
            // reads "18". The result is "000018".
            return stringBuilder.ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// The readable text is whatever the base type returns with an "A" placed in front of it.
        /// </summary>
        protected override string GetBarcodeText()
        {
            return "A" + base.GetBarcodeText();
        }
    }
}
