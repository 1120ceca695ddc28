/*
 * Encodes arbitrary text as a Code 128 symbol that moves between sets A, B and C as the data
 * demands. GetDataToEncode clears symbolTable and walks the input. For each code it appends a
 * made-up key to the result and stores, under that key, the entry copied from a short-lived A, B
 * or C instance, while GetUniqueSymbol keeps keys for different entries apart. The same pass keeps
 * a weighted running sum and stores the check entry under a key checkSumOffset above the check
 * value. GetCheckSumSymbols calls GetDataToEncode again, recomputes the sum from the stored keys
 * and adds checkSumOffset to reach that key, so both sums must agree.
 */
using System;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code128 barcode, where character set will be chosen based on data.
    /// </summary>
    public class PdfCode128Barcode : Pdf1DBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode128Barcode"/> class.
        /// </summary>
        public PdfCode128Barcode()
        {
            // Both quiet zones get the same value of 10, in whatever unit QuietZones uses.
            QuietZones.Left = QuietZones.Right = 10;
            // True selects the offset path in GetCheckSumSymbols. Fixed-set subclasses such as
            // PdfCode128ABarcode set it back to false in their own constructors.
            isMixedBarcode = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode128Barcode"/> class with specified data to encode.
        /// </summary>
        /// <param name="data">A data to encode.</param>
        public PdfCode128Barcode(string data) : this()
        {
            // this() runs first, so the quiet zones and the flag are already set when Data is
            // assigned.
            Data = data;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a barcode, sets allowed symbols and default values.
        /// </summary>
        protected override void Initialize()
        {
            // 0xFF is the key under which set A keeps its stop entry. Every return path of
            // GetDataToEncode assigns stopSymbol again from a set instance anyway.
            stopSymbol = (char)0xFF;
            allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F\u00f0\u00f1\u00f2\u00f3\u00f4";
			// Zero means nothing is added between consecutive symbols.
			intercharacterGapSize = 0;
            // With enableCheckSum on, GetCheckSumSymbols yields one check key. With showCheckSum
            // off, that key is left out of the shown text.
            enableCheckSum = true;
            showCheckSum = false;
        }
				
        /// <summary>
        /// This repeats the weighted modulo-103 sum over the encoded keys, using the start value
        /// plus value times position (1-based). It relies on GetDataToEncode to refill
        /// symbolTable first.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                // This call rebuilds symbolTable and sets startSymbol and checkSumOffset, so
                // it has to run before the lookups below.
                string encodedData = GetDataToEncode(data);
                // The start entry's value seeds the sum. It has to equal the 103, 104 or 105 that
                // GetDataToEncode started from, or the recomputed check value misses the stored
                // key.
                BarcodeSymbol code = symbolTable[startSymbol];
                int encodedDataSum = code.ReplaceEditor; 
                // Weight i + 1 matches GetDataToEncode, where every appended key raises weight by
                // exactly one. That includes both keys of a shift pair, so position in encodedData
                // equals weight.
                for (int i = 0; i < encodedData.Length; i++)
                {
                    code = symbolTable[encodedData[i]];
                    if (code != null)
                    {
                        encodedDataSum += code.ReplaceEditor * (i + 1);
                    }
                }
                // Reduces the sum to 0..102, the same range GetDataToEncode reduced its running
                // sum to.
                encodedDataSum = encodedDataSum % 103;
                char checkSumSymbol = '\0';
                // Example: if the check value is 82 and key 82 already held another entry, the
                // check entry went to 82 + 256 = 338 with checkSumOffset 256, and 82 + 256 gives
                // that key back here.
                if (isMixedBarcode)
                {
                    // The encoder stores the check entry under a key that lies checkSumOffset
                    // above the check value, so the offset has to be added back here to find it.
                    checkSumSymbol = (char) (encodedDataSum + checkSumOffset);
                }
                else
                {
                    // In a fixed set each key is a real char, so the key is found by the entry
                    // holding that value.
                    checkSumSymbol = GetSymbolByValue(encodedDataSum);
                }
                return new char[] { checkSumSymbol };
            }
            else
            {
                // Callers get null, not an empty array, when checksums are turned off.
                return null;
            }
        }

        /// <summary>
        /// This picks the start set from the first two characters and then switches sets as it
        /// goes. Each output key is a made-up char that points to its bar pattern in
        /// symbolTable, and the running checksum is kept so the check entry can be stored as
        /// well.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // Running weighted sum, reduced modulo 103 only at the end of the multi-char path.
            int checkSumValue = 0;
            BarcodeSymbol symbolCode = null;
            // These instances serve only as sources of entries. Their Symbols tables are read here
            // and never written.
            PdfCode128ABarcode codeA = new PdfCode128ABarcode();
            PdfCode128BBarcode codeB = new PdfCode128BBarcode();
            PdfCode128CBarcode codeC = new PdfCode128CBarcode();
            // Starts each call from an empty table, so keys from an earlier call cannot collide
            // with this call's keys. Every path below re-adds the start and stop entries it uses.
            symbolTable.Clear();
            if (string.IsNullOrEmpty(originalData))
            {
                startSymbol = codeA.StartSymbol;
                symbolTable[codeA.StartSymbol] = codeA.Symbols[codeA.StartSymbol];
                stopSymbol = codeA.StopSymbol;
                symbolTable[codeA.StopSymbol] = codeA.Symbols[codeA.StopSymbol];
				// With empty data the sum in GetCheckSumSymbols is 103 % 103 = 0. While
				// checkSumOffset is 0, the check key is then '\0', and this entry lets that key be
				// found. This path leaves checkSumOffset unchanged.
				symbolTable['\0'] = codeA.Symbols['\0'];
                return "";
            }

            // A single character cannot form a digit pair, so it is encoded in A if A holds it and
            // in B otherwise. The check entry is stored straight under its key in that set, and
            // checkSumOffset leads GetCheckSumSymbols from the check value to that key.
            if (originalData.Length == 1)
            {
                if (codeA.AllowedSymbols.IndexOf(originalData[0]) != -1)
                {
                    checkSumValue = 103;
                    startSymbol = codeA.StartSymbol;
                    symbolTable[codeA.StartSymbol] = codeA.Symbols[codeA.StartSymbol];
                    stopSymbol = codeA.StopSymbol;
                    symbolTable[codeA.StopSymbol] = codeA.Symbols[codeA.StopSymbol];
                    symbolTable[originalData[0]] = codeA.Symbols[originalData[0]];
                    symbolCode = codeA.Symbols[originalData[0]];
                    // Example: for "A" with value 33, (103 + 33) % 103 = 33. GetSymbolByValue
                    // gives 'A', checkSumOffset becomes 65 - 33 = 32, and GetCheckSumSymbols turns
                    // 33 back into 'A'.
                    checkSumValue = (checkSumValue + symbolCode.ReplaceEditor) % 103;
                    char char1 = codeA.GetSymbolByValue(checkSumValue);
                    checkSumOffset = char1 - checkSumValue;
                    symbolTable[char1] = codeA.Symbols[char1];
                    return originalData;
                }
                else
                {
                    // Set B's start value is 104. The rest mirrors the set-A branch, with every
                    // entry taken from codeB.
                    checkSumValue = 104;
                    startSymbol = codeB.StartSymbol;
                    symbolTable[codeB.StartSymbol] = codeB.Symbols[codeB.StartSymbol];
                    stopSymbol = codeB.StopSymbol;
                    symbolTable[codeB.StopSymbol] = codeB.Symbols[codeB.StopSymbol];
                    symbolTable[originalData[0]] = codeB.Symbols[originalData[0]];
                    symbolCode = codeB.Symbols[originalData[0]];
                    checkSumValue = (checkSumValue + symbolCode.ReplaceEditor) % 103;
                    char char1 = codeB.GetSymbolByValue(checkSumValue);
                    checkSumOffset = char1 - checkSumValue;
                    symbolTable[char1] = codeB.Symbols[char1];
                    return originalData;
                }
            }
            // Tracks the current set as "A", "B" or "C", and picks which block of the loop below
            // handles the next char.
            string codeSet = "";
            int index = 0;
            StringBuilder result = new StringBuilder();
            // The first key after the start gets weight 1, and each appended key raises weight by
            // one.
            int weight = 1;

            // Two leading digits start in C. Example: "1234" starts with value 105 and a key for
            // pair 12 at weight 1, and the loop then adds pair 34 at weight 2.
            if (char.IsDigit(originalData[0]) && char.IsDigit(originalData[1]))
            {
                codeSet = "C";
                checkSumValue = 105;
                startSymbol = codeC.StartSymbol;
                symbolTable[codeC.StartSymbol] = codeC.Symbols[codeC.StartSymbol];
                // '4' and '7' give (52 - 48)*10 + (55 - 48) = 47. Each pair becomes a char code
                // from 0 to 99 that indexes set C's table.
                var digitPair = (char)(((int)originalData[0] - 48) * 10 + ((int)originalData[1]) - 48);
                // A digit-pair value can clash with a char already in use, such as a control char
                // in A, so a free key (or one holding the same code) is looked for.
                var symbol = GetUniqueSymbol(digitPair, codeC.Symbols[digitPair]);
                symbolTable[symbol] = codeC.Symbols[digitPair];
                result.Append(symbol);
                index += 2;
                symbolCode = codeC.Symbols[digitPair];
                checkSumValue += symbolCode.ReplaceEditor * weight;
                weight++;
            }
            else
            {
                // B is tried before A, so two chars that both sets hold start in B.
                if (codeB.AllowedSymbols.IndexOf(originalData[0]) != -1 && codeB.AllowedSymbols.IndexOf(originalData[1]) != -1)
                {
                    codeSet = "B";
                    checkSumValue = 104;
                    startSymbol = codeB.StartSymbol;
                    symbolTable[codeB.StartSymbol] = codeB.Symbols[codeB.StartSymbol];
                    var symbol = GetUniqueSymbol(originalData[0], codeB.Symbols[originalData[0]]);
                    symbolTable[symbol] = codeB.Symbols[originalData[0]];
                    result.Append(symbol);
                    symbol = GetUniqueSymbol(originalData[1], codeB.Symbols[originalData[1]]);
                    symbolTable[symbol] = codeB.Symbols[originalData[1]];
                    result.Append(symbol);
                    index += 2;
                    symbolCode = codeB.Symbols[originalData[0]];
                    checkSumValue += symbolCode.ReplaceEditor * weight;
                    weight++;
                    symbolCode = codeB.Symbols[originalData[1]];
                    checkSumValue += symbolCode.ReplaceEditor * weight;
                    weight++;
                }
                else
                {
                    if (codeA.AllowedSymbols.IndexOf(originalData[0]) != -1 && codeA.AllowedSymbols.IndexOf(originalData[1]) != -1)
                    {
                        codeSet = "A";
                        checkSumValue = 103;
                        startSymbol = codeA.StartSymbol;
                        symbolTable[codeA.StartSymbol] = codeA.Symbols[codeA.StartSymbol];
                        var symbol = GetUniqueSymbol(originalData[0], codeA.Symbols[originalData[0]]);
                        symbolTable[symbol] = codeA.Symbols[originalData[0]];
                        result.Append(symbol);
                        symbol = GetUniqueSymbol(originalData[1], codeA.Symbols[originalData[1]]);
                        symbolTable[symbol] = codeA.Symbols[originalData[1]];
                        result.Append(symbol);
                        index += 2;
                        symbolCode = codeA.Symbols[originalData[0]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        symbolCode = codeA.Symbols[originalData[1]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                    }
                    else
                    {
                        // Only one char fits a set here. That char is written in B if B holds it
                        // and in A otherwise, and the loop handles the second char.
                        if (codeB.AllowedSymbols.IndexOf(originalData[0]) != -1)
                        {
                            codeSet = "B";
                            checkSumValue = 104;
                            startSymbol = codeB.StartSymbol;
                            symbolTable[codeB.StartSymbol] = codeB.Symbols[codeB.StartSymbol];
                            var symbol = GetUniqueSymbol(originalData[0], codeB.Symbols[originalData[0]]);
                            symbolTable[symbol] = codeB.Symbols[originalData[0]];
                            result.Append(symbol);
                            index++;
                            symbolCode = codeB.Symbols[originalData[0]];
                            checkSumValue += symbolCode.ReplaceEditor * weight;
                            weight++;
                        }
                        else
                        {
                            codeSet = "A";
                            checkSumValue = 103;
                            startSymbol = codeA.StartSymbol;
                            symbolTable[codeA.StartSymbol] = codeA.Symbols[codeA.StartSymbol];
                            var symbol = GetUniqueSymbol(originalData[0], codeA.Symbols[originalData[0]]);
                            symbolTable[symbol] = codeA.Symbols[originalData[0]];
                            result.Append(symbol);
                            index++;
                            symbolCode = codeA.Symbols[originalData[0]];
                            checkSumValue += symbolCode.ReplaceEditor * weight;
                            weight++;
                        }
                    }
                }
            }


            // Each pass either consumes one or two input chars, or switches set and leaves index
            // alone. After a switch, a later pass or block encodes the same char in the new set.
            while (index < originalData.Length)
            {
                if (codeSet == "A")
                {
                    // Counts the run of digits that starts at index, stopping at the first
                    // non-digit or the end of the data.
                    int digitCount = 0;
                    for (digitCount = 0; index + digitCount < originalData.Length; digitCount++)
                    {
                        if (!char.IsDigit(originalData[index + digitCount]))
                        {
                            break;
                        }
                    }

                    // A run of four or more digits switches to C first. A run of three or fewer is
                    // written char by char in the current set.
                    if (digitCount >= 4)
                    {
                        codeSet = "C";
                        // Switch keys go in under their literal chars rather than through
                        // GetUniqueSymbol, and they add their value at the current weight like any
                        // data key.
                        result.Append('\u00fc');
                        symbolTable['\u00fc'] = codeA.Symbols['\u00fc'];
                        symbolCode = codeA.Symbols['\u00fc'];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;

                        continue;
                    }

                    if (codeA.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        char symbol = GetUniqueSymbol(originalData[index], codeA.Symbols[originalData[index]]);
                        result.Append(symbol);
                        symbolTable[symbol] = codeA.Symbols[originalData[index]];
                        symbolCode = codeA.Symbols[originalData[index]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        index++;
                    }
                    else if (codeB.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        // A char held only by B switches the whole set to B when the next char is
                        // also in B's list. Otherwise it is shifted in alone.
                        if (index + 1 < originalData.Length && codeB.AllowedSymbols.IndexOf(originalData[index + 1]) != -1)
                        {
                            codeSet = "B";
                            result.Append('\u00fb');
                            symbolTable['\u00fb'] = codeA.Symbols['\u00fb'];
                            symbolCode = codeA.Symbols['\u00fb'];
                            checkSumValue += symbolCode.ReplaceEditor * weight;
                            weight++;
                            continue;
                        }

                        result.Append('\u00f4');
                        symbolTable['\u00f4'] = codeA.Symbols['\u00f4'];
                        var symbol = GetUniqueSymbol(originalData[index], codeB.Symbols[originalData[index]]);
                        result.Append(symbol);
                        symbolTable[symbol] = codeB.Symbols[originalData[index]];
                        symbolCode = codeA.Symbols['\u00f4'];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        symbolCode = codeB.Symbols[originalData[index]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        index++;
                    }
                }

                // Mirrors the set-A block with the roles of A and B swapped. It runs in the same
                // pass only when the set was already B, because every switch out of A ends with
                // continue.
                if (codeSet == "B")
                {
                    int digitCount = 0;
                    for (digitCount = 0; index + digitCount < originalData.Length; digitCount++)
                    {
                        if (!char.IsDigit(originalData[index + digitCount]))
                        {
                            break;
                        }
                    }

                    if (digitCount >= 4)
                    {
                        codeSet = "C";
                        result.Append('\u00fc');
                        symbolTable['\u00fc'] = codeB.Symbols['\u00fc'];
                        symbolCode = codeB.Symbols['\u00fc'];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;

                        continue;
                    }

                    if (codeB.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        char symbol = GetUniqueSymbol(originalData[index], codeB.Symbols[originalData[index]]);
                        result.Append(symbol);
                        symbolTable[symbol] = codeB.Symbols[originalData[index]];
                        symbolCode = codeB.Symbols[originalData[index]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        index++;
                    }
                    else if (codeA.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        if (index + 1 < originalData.Length && codeA.AllowedSymbols.IndexOf(originalData[index + 1]) != -1)
                        {
                            codeSet = "A";
                            result.Append('\u00fa');
                            symbolTable['\u00fa'] = codeB.Symbols['\u00fa'];
                            symbolCode = codeB.Symbols['\u00fa'];
                            checkSumValue += symbolCode.ReplaceEditor * weight;
                            weight++;

                            continue;
                        }

                        // The shift key comes from B's table here, and the shifted char takes A's
                        // entry. The set stays B.
                        result.Append('\u00f4');
                        symbolTable['\u00f4'] = codeB.Symbols['\u00f4'];
                        var symbol = GetUniqueSymbol(originalData[index], codeA.Symbols[originalData[index]]);
                        result.Append(symbol);
                        symbolTable[symbol] = codeA.Symbols[originalData[index]];
                        symbolCode = codeB.Symbols['\u00f4'];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        symbolCode = codeA.Symbols[originalData[index]];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        index++;
                    }
                }

                if (codeSet == "C")
                {
                    // Two more digits form one pair key and consume two input chars at one weight.
                    if (index + 1 < originalData.Length && char.IsDigit(originalData[index]) &&
                        char.IsDigit(originalData[index + 1]))
                    {
                        var digitPair = (char)(((int)originalData[index] - 48) * 10 + ((int)originalData[index + 1]) - 48);
                        char symbol = GetUniqueSymbol(digitPair, codeC.Symbols[digitPair]);
                        symbolTable[symbol] = codeC.Symbols[digitPair];
                        result.Append(symbol);
                        index += 2;
                        symbolCode = codeC.Symbols[digitPair];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                        continue;
                    }

                    // Fewer than two digits remain at index, so C is left. These branches only
                    // switch and append one key. The char is encoded in the new set on the next
                    // pass.
                    if (index + 1 < originalData.Length && codeB.AllowedSymbols.IndexOf(
                        originalData[index]) != -1 && codeB.AllowedSymbols.IndexOf(originalData[index + 1]) != -1)
                    {
                        codeSet = "B";
                        result.Append('\u00fb');
                        symbolTable['\u00fb'] = codeC.Symbols['\u00fb'];
                        symbolCode = codeC.Symbols['\u00fb'];
                        checkSumValue += symbolCode.ReplaceEditor * weight;
                        weight++;
                    }
                    else
                    {
                        if (index + 1 < originalData.Length && codeA.AllowedSymbols.IndexOf(
                           originalData[index]) != -1 && codeA.AllowedSymbols.IndexOf(originalData[index]) != -1)
                        {
                            codeSet = "A";
                            result.Append('\u00fa');
                            symbolTable['\u00fa'] = codeC.Symbols['\u00fa'];
                            symbolCode = codeC.Symbols['\u00fa'];
                            checkSumValue += symbolCode.ReplaceEditor * weight;
                            weight++;
                        }
                        else
                        {
                            // Example: "12345" encodes pairs 12 and 34. For the lone '5' both pair
                            // tests fail because index + 1 is past the end, so if B holds '5' the
                            // set becomes B and the next pass writes it.
                            if (codeB.AllowedSymbols.IndexOf(originalData[index]) != -1)
                            {
                                codeSet = "B";
                                result.Append('\u00fb');
                                symbolTable['\u00fb'] = codeC.Symbols['\u00fb'];
                                symbolCode = codeC.Symbols['\u00fb'];
                                checkSumValue += symbolCode.ReplaceEditor * weight;
                                weight++;
                            }
                            else
                            {
                                codeSet = "A";
                                result.Append('\u00fa');
                                symbolTable['\u00fa'] = codeC.Symbols['\u00fa'];
                                symbolCode = codeC.Symbols['\u00fa'];
                                checkSumValue += symbolCode.ReplaceEditor * weight;
                                weight++;
                            }
                        }
                    }
                }
            }
            // Reduces the running sum to 0..102, the range GetCheckSumSymbols also lands in.
            checkSumValue %= 103;
            // Only used to fetch set A's entry with this value. The stored key itself comes from
            // GetUniqueSymbol.
            char checkSumSymbol = codeA.GetSymbolByValue(checkSumValue);
            var uniqueSymbol = GetUniqueSymbol((char) checkSumValue, codeA.Symbols[checkSumSymbol]);
            // Because GetUniqueSymbol steps in units of 256 from (char)checkSumValue, the offset
            // is 0, 256, 512 and so on.
            checkSumOffset = uniqueSymbol - checkSumValue;
            symbolTable[uniqueSymbol] = codeA.Symbols[checkSumSymbol];
            stopSymbol = codeA.StopSymbol;
            symbolTable[codeA.StopSymbol] = codeA.Symbols[codeA.StopSymbol];
            // The returned string holds lookup keys into symbolTable, not the input text, and is
            // only meaningful together with this call's table.
            return result.ToString();
        }

		/// <summary>
        /// Finds a symbol that is not yet used in the symbol table, or already holds the given code,
        /// starting from the specified symbol.
        /// </summary>
        private char GetUniqueSymbol(char symbol, BarcodeSymbol code)
        {
            // Keys go up in steps of 256 until a free slot, or one holding the same code, turns up.
            // Keys therefore take the form value + k*256, and a repeated character shares its key,
            // so long data cannot use up the 256 keys of one value.
            while (symbolTable.TryGetValue(symbol, out BarcodeSymbol used) && used != code)
            {
                symbol += (char)256;
            }
            // Example: if key 12 holds a set-A entry and set C's pair 12 arrives, 268 is tried
            // next and returned if free or holding that same entry.
            return symbol;
        }

        #endregion     

        #region Fields

        /// <summary>
        /// Chooses between the offset lookup and GetSymbolByValue when GetCheckSumSymbols turns the
        /// check value into a key.
        /// </summary>
        protected bool isMixedBarcode;
        /// <summary>
        /// Distance from the check value to the key its entry is stored under. It is written by
        /// GetDataToEncode on the single-char and multi-char paths and read by GetCheckSumSymbols.
        /// </summary>
        private int checkSumOffset = 0;       

        #endregion
    }
}
