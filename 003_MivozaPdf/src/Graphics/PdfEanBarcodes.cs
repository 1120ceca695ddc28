/*
 * Draws EAN-13 and EAN-8 barcodes, with an optional 2- or 5-digit supplement, plus a 21-digit Code
 * 128C variant that appends its own mod-10 digit. Initialize fills the parity tables and the
 * symbol table, and the subclasses' Initialize then sets the group sizes and required length on
 * the shared protected fields. GetBarcodeText adds the check digit. GetDataToEncode turns each
 * digit into a symbol-table key, and GetBarcodeSymbols wraps the result in start and stop symbols.
 * Render either hands off to base.Render or draws the bars itself through DrawSymbol with embedded
 * text, and DrawSupplement then adds the supplement at the right edge.
 */
using System;
using System.Text;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Pcl;
using BarPattern = Mivoza.Pdf.Pcl.BarcodeSymbol;


namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents an abstract implementation of EAN barcode.
  /// Pdf1DBarcodeType.Ean13, Pdf1DBarcodeType.Ean8, Pdf1DBarcodeType.Upc5, Pdf1DBarcodeType.Upc2
  /// </summary>
  public abstract class PdfEanBarcode : Pdf1DBarcode
  {
    private bool firstDigitOnSameBaseline;
    protected string supplement;
    protected PdfBarcodeTextPosition supplementTextPosition;
    protected double supplementYDimension;
    private double barOffset;
    /// <summary>
    /// Digits per half of the symbol. Render multiplies it by digitModules and xDimension to get
    /// each text section's width, e.g. 6 * 7 = 42 modules for EAN-13.
    /// </summary>
    protected int groupEncodeCount;
    /// <summary>
    /// Number of barcode-text characters drawn under the first half; the second half gets the rest.
    /// </summary>
    protected int groupDisplayCount;
    private int digitModules;
    /// <summary>
    /// When true, the check digit is drawn on its own past the right guard. GetActualWidth then
    /// adds its width instead of a second first-digit width.
    /// </summary>
    protected bool separateCheckDigit;
    /// <summary>
    /// When true, Render draws the text as two groups and draws the symbol at index Length/2 at
    /// full height as a guard.
    /// </summary>
    protected bool splitData;
    protected char middleSymbol;
    /// <summary>
    /// Indexed by the leading digit. Entry k is added to the value of left-half digit k+1: 0 keeps
    /// the '\x00'–'\x09' patterns and 16 selects '\x10'–'\x19'.
    /// </summary>
    private byte[][] parityPatterns;
    /// <summary>
    /// Indexed by the 2-digit supplement value mod 4; each entry is added to the matching
    /// supplement digit.
    /// </summary>
    private byte[][] supplement2Parity;
    /// <summary>
    /// Indexed by GetPatternVariant's weighted sum mod 10, one entry per digit of a 5-digit
    /// supplement.
    /// </summary>
    private byte[][] supplement5Parity;
    /// <summary>
    /// Measured in modules. GetSupplementWidth multiplies it by xDimension, and DrawSupplement
    /// subtracts it again to find where the supplement bars start.
    /// </summary>
    private double supSeparatorWidth;

    /// <summary>
    /// Initializes a new instance of the PdfEanBarcode class.
    /// </summary>
    public PdfEanBarcode()
    {
      barOffset = 0;
      firstDigitOnSameBaseline = false;
    }

    /// <summary>
    /// Initializes a new instance of the PdfEanBarcode class.
    /// </summary>
        /// <param name = "data">Barcode date.</param>
    public PdfEanBarcode(string data) : base(data)
    {
      barOffset = 0;
      firstDigitOnSameBaseline = false;
    }

    /// <summary>
    /// If true allows the first digit (outside the start symbol) value to fit on the baseline of the other barcode digits (inside the start symbol).
    /// </summary>
    public bool FirstDigitOnSameBaseline
    {
      get
      {
        return firstDigitOnSameBaseline;
      }
      set
      {
        firstDigitOnSameBaseline = value;
      }
    }

    /// <summary>
    /// Gets or sets the supplement data.
    /// </summary>
    public string Supplement
    {
      get
      {
        return supplement;
      }
      set
      {
        // A null or empty value skips every check and removes the supplement, because
        // GetSupplementWidth and DrawSupplement both ignore it.
        if (value != null && value.Length > 0)
        {
          // Characters are checked before length, so "1a" fails as invalid characters, not as a
          // wrong length. allowedSymbols only holds digits after Initialize has run.
          for (int i = 0; i < value.Length; i++)
          {
            if (allowedSymbols.IndexOf(value[i]) == -1)
            {
              throw new ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
            }
          }

          if (value.Length != 2 && value.Length != 5)
          {
            throw new ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
          }
        }

        supplement = value;
      }
    }

    /// <summary>
    /// Gets or sets the supplement text position.
    /// </summary>
    public PdfBarcodeTextPosition SupplementTextPosition
    {
      get
      {
        return supplementTextPosition;
      }
      set
      {
        supplementTextPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets the value of barcode's supplement bar height. 
    /// </summary>
    public double SupplementYDimension
    {
      get
      {
        return supplementYDimension;
      }

      set
      {
        // Zero and negative heights are rejected; DrawSupplement uses this value directly as the
        // supplement bar height.
        if (value <= 0)
        {
          throw new ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
        }

        supplementYDimension = value;
      }
    }

    /// <summary>
    /// Initializes PdfEanBarcode object.
    /// </summary>
    protected override void Initialize()
    {
      // Seven matches every digit pattern below, whose widths each sum to seven modules, e.g. {3,
      // 2, 1, 1}.
      digitModules = 7;
      // The gap between the main symbol and the supplement, in modules.
      supSeparatorWidth = 10;
      font.Size = 8;
      // Codes 253, 254 and 255 are the same characters as the keys '\xFD', '\xFE' and '\xFF'
      // below, so the output of GetBarcodeSymbols and GetDataToEncode can be looked up directly.
      startSymbol = (char) 253;
      middleSymbol = (char) 254;
      stopSymbol = (char) 255;
      allowedSymbols = "0123456789";
      // With no intercharacter gap, the digit patterns abut and their own spaces set the spacing.
      intercharacterGapSize = 0;

      enableCheckSum = true;
      showCheckSum = true;

      // By default the main text is embedded at the bottom, which sends Render down its own
      // drawing path, and the supplement text sits on top.
      barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;
      supplementTextPosition = PdfBarcodeTextPosition.Top;

      #region Init stuff

      // Row 0 is all zeros, so a leading 0 leaves every left-half digit in the '\x00'–'\x09' set.
      parityPatterns = new byte[10][];

      parityPatterns[0] = new byte[6]
      {
        0, 0, 0, 0, 0, 0
      };

      parityPatterns[1] = new byte[6]
      {
        0, 0, 16, 0, 16, 16
      };

      parityPatterns[2] = new byte[6]
      {
        0, 0, 16, 16, 0, 16
      };

      parityPatterns[3] = new byte[6]
      {
        0, 0, 16, 16, 16, 0
      };

      parityPatterns[4] = new byte[6]
      {
        0, 16, 0, 0, 16, 16
      };

      parityPatterns[5] = new byte[6]
      {
        0, 16, 16, 0, 0, 16
      };

      parityPatterns[6] = new byte[6]
      {
        0, 16, 16, 16, 0, 0
      };

      parityPatterns[7] = new byte[6]
      {
        0, 16, 0, 16, 0, 16
      };

      parityPatterns[8] = new byte[6]
      {
        0, 16, 0, 16, 16, 0
      };

      parityPatterns[9] = new byte[6]
      {
        0, 16, 16, 0, 16, 0
      };

      // The four rows give every combination of the two sets for a 2-digit supplement.
      supplement2Parity = new byte[4][];

      supplement2Parity[0] = new byte[2]
      {
        0, 0
      };

      supplement2Parity[1] = new byte[2]
      {
        0, 16
      };

      supplement2Parity[2] = new byte[2]
      {
        16, 0
      };

      supplement2Parity[3] = new byte[2]
      {
        16, 16
      };

      // Each row shifts exactly two of the five supplement digits into the '\x10'–'\x19' set.
      supplement5Parity = new byte[10][];

      supplement5Parity[0] = new byte[5]
      {
        16, 16, 0, 0, 0
      };

      supplement5Parity[1] = new byte[5]
      {
        16, 0, 16, 0, 0
      };

      supplement5Parity[2] = new byte[5]
      {
        16, 0, 0, 16, 0
      };

      supplement5Parity[3] = new byte[5]
      {
        16, 0, 0, 0, 16
      };

      supplement5Parity[4] = new byte[5]
      {
        0, 16, 16, 0, 0
      };

      supplement5Parity[5] = new byte[5]
      {
        0, 0, 16, 16, 0
      };

      supplement5Parity[6] = new byte[5]
      {
        0, 0, 0, 16, 16
      };

      supplement5Parity[7] = new byte[5]
      {
        0, 16, 0, 16, 0
      };

      supplement5Parity[8] = new byte[5]
      {
        0, 16, 0, 0, 16
      };

      supplement5Parity[9] = new byte[5]
      {
        0, 0, 16, 0, 16
      };

      // Keys '\x00'–'\x09' are reached by a digit value with no parity shift. The leading 0 is an
      // even index of zero width: DrawSymbol draws nothing for it and neither advances nor flips
      // on it, so the pattern starts with a space.
      symbolTable['\x00'] = new BarPattern('\x00', 0, new byte[5] {
          0, 3, 2, 1, 1
      });

      symbolTable['\x01'] = new BarPattern('\x01', 1, new byte[5] {
          0, 2, 2, 2, 1
      });

      symbolTable['\x02'] = new BarPattern('\x02', 2, new byte[5] {
          0, 2, 1, 2, 2
      });

      symbolTable['\x03'] = new BarPattern('\x03', 3, new byte[5] {
          0, 1, 4, 1, 1
      });

      symbolTable['\x04'] = new BarPattern('\x04', 4, new byte[5] {
          0, 1, 1, 3, 2
      });

      symbolTable['\x05'] = new BarPattern('\x05', 5, new byte[5] {
          0, 1, 2, 3, 1
      });

      symbolTable['\x06'] = new BarPattern('\x06', 6, new byte[5] {
          0, 1, 1, 1, 4
      });

      symbolTable['\x07'] = new BarPattern('\x07', 7, new byte[5] {
          0, 1, 3, 1, 2
      });

      symbolTable['\x08'] = new BarPattern('\x08', 8, new byte[5] {
          0, 1, 2, 1, 3
      });

      symbolTable['\x09'] = new BarPattern('\x09', 9, new byte[5] {
          0, 3, 1, 1, 2
      });

      // Keys '\x10'–'\x19' are reached by adding 16 to a digit value. They use the same leading
      // zero but different widths from the '\x00' set.
      symbolTable['\x10'] = new BarPattern('\x10', 0, new byte[5] {
          0, 1, 1, 2, 3
      });

      symbolTable['\x11'] = new BarPattern('\x11', 1, new byte[5] {
          0, 1, 2, 2, 2
      });

      symbolTable['\x12'] = new BarPattern('\x12', 2, new byte[5] {
          0, 2, 2, 1, 2
      });

      symbolTable['\x13'] = new BarPattern('\x13', 3, new byte[5] {
          0, 1, 1, 4, 1
      });

      symbolTable['\x14'] = new BarPattern('\x14', 4, new byte[5] {
          0, 2, 3, 1, 1
      });

      symbolTable['\x15'] = new BarPattern('\x15', 5, new byte[5] {
          0, 1, 3, 2, 1
      });

      symbolTable['\x16'] = new BarPattern('\x16', 6, new byte[5] {
          0, 4, 1, 1, 1
      });

      symbolTable['\x17'] = new BarPattern('\x17', 7, new byte[5] {
          0, 2, 1, 3, 1
      });

      symbolTable['\x18'] = new BarPattern('\x18', 8, new byte[5] {
          0, 3, 1, 2, 1
      });

      symbolTable['\x19'] = new BarPattern('\x19', 9, new byte[5] {
          0, 2, 1, 1, 3
      });

      // The ASCII digit keys are the right-half set; they start with a bar, since DrawSymbol
      // draws even indices.
      symbolTable['0'] = new BarPattern('0', 0, new byte[4] {
          3, 2, 1, 1
      });

      symbolTable['1'] = new BarPattern('1', 1, new byte[4] {
          2, 2, 2, 1
      });

      symbolTable['2'] = new BarPattern('2', 2, new byte[4] {
          2, 1, 2, 2
      });

      symbolTable['3'] = new BarPattern('3', 3, new byte[4] {
          1, 4, 1, 1
      });

      symbolTable['4'] = new BarPattern('4', 4, new byte[4] {
          1, 1, 3, 2
      });

      symbolTable['5'] = new BarPattern('5', 5, new byte[4] {
          1, 2, 3, 1
      });

      symbolTable['6'] = new BarPattern('6', 6, new byte[4] {
          1, 1, 1, 4
      });

      symbolTable['7'] = new BarPattern('7', 7, new byte[4] {
          1, 3, 1, 2
      });

      symbolTable['8'] = new BarPattern('8', 8, new byte[4] {
          1, 2, 1, 3
      });

      symbolTable['9'] = new BarPattern('9', 9, new byte[4] {
          3, 1, 1, 2
      });

      // Opens every supplement: a bar, a space and a double bar, four modules in all.
      symbolTable['\xF0'] = new BarPattern('\xF0', 0, new byte[3] {
          1, 1, 2
      });

      // Placed between supplement digits only. Its zero entry makes it a one-module space followed
      // by a one-module bar.
      symbolTable['\xF1'] = new BarPattern('\xF1', 1, new byte[3] {
          0, 1, 1
      });

      // The start guard spans three modules, the same width Render uses as its gap before the
      // first text group.
      symbolTable['\xFD'] = new BarPattern('\xFD', 0, new byte[3] {
          1, 1, 1
      });

      // The leading zero makes the middle guard space, bar, space, bar, space, five modules.
      // Render offsets the second text group by gap + 2 modules for it.
      symbolTable['\xFE'] = new BarPattern('\xFE', 0, new byte[6] {
          0, 1, 1, 1, 1, 1
      });

      symbolTable['\xFF'] = new BarPattern('\xFF', 0, new byte[3] {
          1, 1, 1
      });

      #endregion
    }

    /// <summary>
    /// Returns the first digit.
    /// </summary>
        /// <returns>A System.String containing the first digit.</returns>
    protected virtual string GetFirstDigit()
    {
      // Barcode text includes the prefix and the check digit, so for EAN-13 this is the digit that
      // GetDataToEncode encodes only through parity.
      string barcodeText = GetBarcodeText();
      return barcodeText.Substring(0, 1);
    }

    /// <summary>
    /// Gets the actual barcode width.
    /// </summary>
        /// <returns>Actual barcode width.</returns>
    protected override double GetActualWidth()
    {
      // With embedded text, the first digit sits outside the bars on the left, so its width is
      // added. The right side gets either the check-digit width or a second first-digit width.
      // EAN-8 returns "" for the first digit, so nothing is added there.
      double actualWidth = base.GetActualWidth();

      if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ||
          barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
      {
        // adding the first digit width.
        string firstDigit = GetFirstDigit();
        if (firstDigit.Length > 0)
        {
          actualWidth += font.GetCharacterWidth(firstDigit);
        }

        // adding the last digit width.
        if (separateCheckDigit)
        {
          char[] checkSumSymbols = GetCheckSumSymbols();
          actualWidth += font.GetCharacterWidth(new string(checkSumSymbols));
        }
        else
        {
          if (firstDigit.Length > 0)
          {
            actualWidth += font.GetCharacterWidth(firstDigit);
          }
        }
      }

      // Supplement width is added for every text position and is zero when no supplement is set.
      actualWidth += GetSupplementWidth();
      return actualWidth;
    }

    /// <summary>
    /// Returns the actual barcode height.
    /// </summary>
        /// <returns>Actual barcode height.</returns>
    protected override double GetActualHeight()
    {
      // Example: yDimension 50, no line extensions and an 8-point font with BottomEmbedded text
      // gives 50 + 4 = 54; with Bottom it gives 58.
      double actualHeight = yDimension + (lineExtensionTop + lineExtensionDown) * xDimension;

      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        double textHeight = font.Size;

        // Text outside the bars adds its full height.
        if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
        {
          actualHeight += textHeight;
        }

        // Embedded text overlaps the bars by half its height, so only the other half is added.
        if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
        {
          actualHeight += textHeight / 2;
        }
      }

      return actualHeight;
    }

    /// <summary>
    /// Returns check sum symbols for the barcode.
    /// </summary>
        /// <returns>A System.Char[].</returns>
    protected internal override char[] GetCheckSumSymbols()
    {
      return GetCheckSumSymbols(data);
    }

    /// <summary>
    /// Returns check sum symbols for the barcode.
    /// </summary>
        /// <param name = "data">String value.</param>
        /// <returns>A System.Char[].</returns>
    protected char[] GetCheckSumSymbols(string data)
    {
      // Only one check symbol is ever produced.
      char[] checkSumSymbols = new char[1];

      int checkSum = 0;
      bool multiply3 = true;
      string dataPrefix = GetDataPrefix();
      string barcodeData = dataPrefix + data;
      // Weights alternate 3, 1 starting from the rightmost digit. Example: "590123412345" sums to
      // 83, giving 10 - 3 = 7.
      for (int i = barcodeData.Length - 1; i >= 0; i--)
      {
        int multiplicator = multiply3 ? 3 : 1;
        // Subtracting 48 turns an ASCII digit into its value; the prefix goes through the same
        // weighting.
        int num = (barcodeData[i] - 48);
        checkSum += (num * multiplicator);
        multiply3 = !multiply3;
      }

      // A remainder of 0 must yield '0', not the character for 10.
      if (checkSum % 10 == 0)
      {
        checkSumSymbols[0] = '0';
      }
      else
      {
        checkSumSymbols[0] = (char) (48 + 10 - checkSum % 10);
      }

      return checkSumSymbols;
    }

    /// <summary>
    /// Returns the barcode text.
    /// </summary>
        /// <returns>Barcode text.</returns>
    protected override string GetBarcodeText()
    {
      char[] checkSumSymbols = null;

      string checkSum = "";

      // With enableCheckSum off, the text is one digit shorter, and GetDataToEncode's split point
      // and Render's substrings move with it.
      if (enableCheckSum)
      {
        checkSumSymbols = GetCheckSumSymbols();
        for (int i = 0; i < checkSumSymbols.Length; i++)
        {
          checkSum += checkSumSymbols[i];
        }
      }

      return GetDataPrefix() + data + checkSum;
    }

    /// <summary>
    /// Gets a data prefix.
    /// </summary>
        /// <returns>A System.String.</returns>
    protected virtual string GetDataPrefix()
    {
      return "";
    }

    /// <summary>
    /// Returns the barcode characters.
    /// </summary>
        /// <returns>Barcode characters.</returns>
    protected override string GetBarcodeSymbols()
    {
      // Start and stop are left out when the symbol is zero or showStartStopCharacters is false;
      // Render's guard-index test counts them as symbols.
      string startStopTemp = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
      string startChar = startStopTemp;
      string stopStopTemp = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
      string stopChar = stopStopTemp;
      string barcodeText = GetBarcodeText();
      string resultStr = startChar + GetDataToEncode(barcodeText) + stopChar;
      return resultStr;
    }

    protected override string GetDataToEncode(string originalData)
    {
      StringBuilder sb = new StringBuilder();

      // The first digit only chooses the parity row; it is not emitted as a symbol itself.
      int firstChar = originalData[0] - 48;

      byte[] parityPattern = parityPatterns[firstChar];

      // For 13 characters, (13 - 1) / 2 = 6 left-half digits at indices 1–6.
      int charCount = (originalData.Length - 1) / 2;
      for (int i = 1; i <= charCount; i++)
      {
        int cha = originalData[i] - 48;
        // Adding 16 moves the digit to the '\x10'–'\x19' key. Example: "5901234123457" uses row 5
        // and gives '\x09', '\x10', '\x11', '\x02', '\x03', '\x14'.
        cha += parityPattern[i - 1];
        sb.Append((char) cha);
      }

      // The middle guard separates the halves; its five modules are part of the width Render
      // assumes for the second text group.
      sb.Append(middleSymbol);

      // The remaining digits stay as ASCII characters, so they hit the '0'–'9' keys, which start
      // with a bar.
      sb.Append(originalData.Substring(charCount + 1));
      return sb.ToString();
    }

    private int GetPatternVariant()
    {
      int variant = 0;

      // supplement is dereferenced without a null check; both callers reach this only through a
      // non-empty supplement.
      if (supplement.Length == 2)
      {
        // Example: "14" gives 14 % 4 = 2, selecting row {16, 0}.
        int val = int.Parse(supplement);
        variant = val % 4;
      }

      if (supplement.Length == 5)
      {
        int val1 = supplement[0] - 48; // 3x val1
        int val2 = supplement[1] - 48; // 9x val2
        int val3 = supplement[2] - 48; // 3x val3
        int val4 = supplement[3] - 48; // 9x val4
        int val5 = supplement[4] - 48; // 3x val5

        // Weights are 3 at odd positions and 9 at even ones. Example: "52495" gives (5 + 4 + 5) *
        // 3 = 42 and (2 + 9) * 9 = 99, so 141 % 10 = 1.
        int chkSum1 = (val1 + val3 + val5) * 3;
        int chkSum2 = (val2 + val4) * 9;

        int chkSum = (chkSum1 + chkSum2) % 10;
        variant = chkSum;
      }

      return variant;
    }

    private string GetSupplementEncodingValue()
    {
      StringBuilder sb = new StringBuilder();

      // The supplement start symbol always comes first.
      sb.Append('\xF0');

      int patternVariant = GetPatternVariant();
      // The supplement length, already validated as 2 or 5, picks the parity table.
      byte[] variant = supplement.Length == 2 ? supplement2Parity[patternVariant] : supplement5Parity[patternVariant];

      for (int i = 0; i < supplement.Length; i++)
      {
        int val = supplement[i] - 48;
        val += variant[i];
        sb.Append((char) val);

        // Separators go only between digits, so a 2-digit supplement gives four symbols and a
        // 5-digit one gives ten.
        if (i != supplement.Length - 1)
        {
          sb.Append('\xF1');
        }
      }

      return sb.ToString();
    }

    private double GetSupplementWidth()
    {
      double supplementWidth = 0;

      // Without a supplement the width stays zero, so GetActualWidth and DrawSupplement add
      // nothing.
      if (supplement != null && supplement.Length > 0)
      {
        string enc = GetSupplementEncodingValue();

        for (int i = 0; i < enc.Length; i++)
        {
          BarPattern codeValue = symbolTable[enc[i]];
          // The width of each encoded supplement symbol in modules, as returned by GetSum(1), is
          // scaled by xDimension.
          supplementWidth += codeValue.GetSum(1) * xDimension;
        }

        // The separator and the right quiet zone are counted into the supplement's width, and
        // DrawSupplement relies on this when it places the supplement from the right.
        supplementWidth += supSeparatorWidth * xDimension + rightQuietZoneWidth * xDimension;
      }

      return supplementWidth;
    }

    /// <summary>
    /// Draws the barcode.
    /// </summary>
    protected internal override void Render()
    {
      double currentSize = xDimension;
      double barHeight = yDimension;
      double actualHeight = GetActualHeight();

      // Width is the full width, supplement included; the background rectangle covers all of it.
      double actualWidth = Width;

      double textWidth = 0;
      double textHeight = 0;

      string barcodeText = GetBarcodeText();
      textWidth = font.GetCharacterWidth(barcodeText);
      textHeight = font.Size;

      // Without embedded text, the base class draws the bars and text and only the supplement is
      // added here.
      if (barcodeTextPosition != PdfBarcodeTextPosition.TopEmbedded && barcodeTextPosition != PdfBarcodeTextPosition.BottomEmbedded)
      {
        base.Render();
        DrawSupplement(actualHeight - (lineExtensionTop + lineExtensionDown) * currentSize, textHeight);
        return;
      }

      string barcodeSymbols = GetBarcodeSymbols();

      double barcodeWidth = GetBarcodeWidth();

      // nothing to draw.
      if (barcodeWidth == 0)
      {
        return;
      }

      // Bars start below the top line extension.
      double y = top + lineExtensionTop * currentSize;

      // Drawing background color.
      if (backgroundColor != null)
      {
        resources.DrawRectangle(left, top, actualWidth, actualHeight, backgroundColor);
      }

      // From here on, actualHeight excludes the line extensions and serves as the height of the
      // text boxes.
      actualHeight = actualHeight - (lineExtensionTop + lineExtensionDown) * currentSize;

      double firstDigitWidth = font.GetCharacterWidth(GetFirstDigit());

      double lastDigitWidth = 0;
      char[] checkSumSymbols;

      if (separateCheckDigit)
      {
        checkSumSymbols = GetCheckSumSymbols();
        lastDigitWidth = font.GetCharacterWidth(new string(checkSumSymbols));
      }

      // Bars start after the left quiet zone plus the first digit's width, the same space
      // GetActualWidth reserved.
      double offset = firstDigitWidth + quietZoneWidth * currentSize;
      double yOffset = 0;
      double yOffset2 = 0;
      double yOffset3 = 0;
      double charBarHeigth = 0;

      for (int i = 0; i < barcodeSymbols.Length; i++)
      {
        // Index 0, the last index and, when split, the middle index are the start, stop and middle
        // guards, drawn full height. Example: EAN-13 with start and stop has 15 symbols, and 15 /
        // 2 = 7 is the '\xFE'.
        if (i == 0 || i == barcodeSymbols.Length - 1 || (splitData && i == barcodeSymbols.Length / 2))
        {
          yOffset = 0;
        }
        else
        {
          yOffset = textHeight / 2;
        }

        // Data bars lose half the text height, which leaves room for the embedded digits.
        charBarHeigth = barHeight - yOffset;

        // For TopEmbedded, every bar is pushed down by half the text height, and the shortened
        // bars by a further half. All bottoms then line up and the text fits above the shortened
        // bars.
        if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
        {
          yOffset3 = yOffset + textHeight / 2;
        }

        // DrawSymbol returns the horizontal advance, so each symbol starts where the previous one
        // ended.
        yOffset2 = DrawSymbol(barcodeSymbols[i], offset, y + yOffset3, charBarHeigth, currentSize);
        offset += yOffset2;
      }

      PdfStringVerticalAlign vAlign = barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
      double lastTextY;

      if (firstDigitWidth > 0)
      {
        // The first digit is drawn to the left of the start guard, either on the bars' baseline or
        // offset by half the text height.
        double firstTextY = firstDigitOnSameBaseline ? y : y + textHeight / 2;
        lastTextY = firstDigitOnSameBaseline ? actualHeight : actualHeight - textHeight;

        resources.DrawText(GetFirstDigit(), font, left + quietZoneWidth * currentSize, firstTextY, firstDigitWidth, lastTextY, firstDigitWidth, PdfStringHorizontalAlign.Left, vAlign, textColor, null);
      }

      // Three modules, the width of the start guard, separate the first text group from the first
      // digit's box.
      double gap = 3 * currentSize;

      if (splitData)
      {
        // Skipping index 0 keeps the first digit, already drawn, out of the first group.
        int beginIndex = 0;

        if (firstDigitWidth > 0)
        {
          beginIndex = 1;
        }

        // Example: EAN-13 at xDimension 1 gives 7 * 1 * 6 = 42 per group.
        double sectionWidth = digitModules * currentSize * groupEncodeCount;

        // EAN-13 takes characters 1–6; EAN-8, with no first digit, takes 0–3.
        string splitText = barcodeText.Substring(beginIndex, groupDisplayCount);
        textWidth = font.GetCharacterWidth(splitText);

        resources.DrawText(splitText, font, left + quietZoneWidth * currentSize + firstDigitWidth + gap, y, sectionWidth, actualHeight, textWidth, vAlign, textColor, null);

        // drawing second half string;
        splitText = barcodeText.Substring(groupDisplayCount + beginIndex);

        // A separately drawn check digit is trimmed from the second group.
        if (separateCheckDigit)
        {
          splitText = splitText.Substring(0, splitText.Length - 1);
        }

        textWidth = font.GetCharacterWidth(splitText);

        // The second group starts after the first group plus the 5-module middle guard, gap + two
        // modules.
        resources.DrawText(splitText, font, left + quietZoneWidth * currentSize + firstDigitWidth + gap + sectionWidth + gap + 2 * currentSize, y, sectionWidth, actualHeight, textWidth, vAlign, textColor, null);
      }
      else
      {
        // Without split data, the text box spans all required digits plus the guard gap.
        textWidth = digitModules * currentSize * requiredLength[0] + gap;
        string textToDraw = barcodeText;

        if (firstDigitWidth > 0)
        {
          // The first digit and a separate check digit were drawn elsewhere, so they are removed
          // from the centred text.
          textToDraw = textToDraw.Substring(1);
        }

        if (separateCheckDigit)
        {
          textToDraw = textToDraw.Substring(0, textToDraw.Length - 1);
        }

        resources.DrawText(textToDraw, font, left + quietZoneWidth * currentSize + firstDigitWidth + 1 + gap, y, textWidth, actualHeight, textWidth, vAlign, textColor, null);
      }

      if (separateCheckDigit)
      {
        PdfStringVerticalAlign vAlign1 = barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
        // The base width minus both quiet zones puts the check digit at the right end of the bars.
        double offset1 = base.GetActualWidth() - (quietZoneWidth + rightQuietZoneWidth) * currentSize;
        string lastDigit = barcodeText.Substring(barcodeText.Length - 1);

        // The check digit box is lowered by half the text height and right-aligned.
        resources.DrawText(lastDigit, font, left + quietZoneWidth * currentSize + firstDigitWidth + offset1, y + textHeight / 2, lastDigitWidth, actualHeight - textHeight, lastDigitWidth, PdfStringHorizontalAlign.Right, vAlign1, textColor, null);
      }

      // The supplement is drawn after the main symbol, so it layers over anything drawn before it.
      DrawSupplement(actualHeight - (lineExtensionTop + lineExtensionDown) * currentSize, textHeight);
    }

    /// <summary>
    /// DrawSymbol draws bars and gaps.
    /// </summary>
    /// <param name="symbol">Barcode symbol for draw.</param>
    /// <param name="xPos">    Bar begin x coordinate.</param>
    /// <param name="yPos">    Bar begin y coordinate.</param>
    /// <param name="height">  Bar height.</param>
    /// <param name="dim">     Bar width.</param>
    internal override double DrawSymbol(char symbol, double xPos, double yPos, double height, double dim)
    {
      // Starts at 1 unless the switch below changes it; it decides the sign of the per-bar
      // correction added to each advance.
      int alternator = 1;
      double yOffset = 0;
      switch (symbol)
      {
        case (char) 0x01:
        case (char) 0x02:
        case (char) 0x17:
        case (char) 0x18:
        case '7':
        case '8':
          yOffset = barOffset;
          alternator = -1;
          break;

        case (char) 0x07:
        case (char) 0x08:
        case (char) 0x11:
        case (char) 0x12:
        case '1':
        case '2':
          yOffset = -barOffset;
          alternator = 1;
          break;
      }

      // A symbol missing from the table draws nothing and returns zero advance.
      BarPattern barSpace = symbolTable[symbol];
      double loopStart = xPos;
      // xPos arrives relative to left; left is added for drawing and removed again in the return
      // value.
      xPos += left;
      // something wrong with the charset file
      if (barSpace != null)
      {
        double yOffset1 = dim * yOffset;
        for (int i = 0; i < barSpace.Bars.Length; i++)
        {
          // Even indices are bars. A bar whose width, after barWidthReduction, is not positive is
          // skipped, but its width still advances xPos.
          if (i % 2 == 0 && barSpace.Bars[i] * dim - barWidthReduction > 0)
          {
            // calling in internal method to avoid validation of y offset and height.
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos, barSpace.Bars[i] * dim - barWidthReduction - yOffset1, height, barColor);
          }
          // Zero entries neither advance nor flip the alternator, which is how a leading 0 turns a
          // pattern into space-first.
          if (barSpace.Bars[i] > 0)
          {
            xPos += barSpace.Bars[i] * dim + alternator * yOffset1;
            alternator = -alternator;
          }
        }
      }

      // Example: '0' = {3, 2, 1, 1} at dim 1 draws bars at 0 and 5 and returns 7.
      return xPos - left - loopStart;
    }

    /// <summary>
    /// Draws sypplement.
    /// </summary>
    /// <param name="actualHeight">Actual height of barcode.</param>
    /// <param name="textHeight">Sypplement text height.</param>
    private void DrawSupplement(double actualHeight, double textHeight)
    {
      // supplement is null or 0 length
      if (supplement == null || supplement.Length == 0)
      {
        return;
      }

      double xdimension = xDimension;
      double supplementHeight = supplementYDimension;

      double actualSupplementHeight = supplementHeight;

      // The box used for centring includes the supplement text when that text is shown.
      if (supplementTextPosition != PdfBarcodeTextPosition.None)
      {
        actualSupplementHeight += textHeight;
      }

      // This leaves the supplement symbols plus the right quiet zone, without the separator.
      double secondSeparatorWidth = GetSupplementWidth() - supSeparatorWidth * xdimension;

      // The supplement is right-aligned inside Width, so the separator lands between it and the
      // main bars.
      double x = Width - secondSeparatorWidth;

      double width;

      // The supplement is centred vertically against the height passed in, below the top line
      // extension.
      double yOffset = top + lineExtensionTop * xdimension + (actualHeight - actualSupplementHeight) / 2;

      double y = yOffset;

      // Text on top pushes the supplement bars down by one text height.
      if (supplementTextPosition == PdfBarcodeTextPosition.Top || supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
      {
        y += textHeight;
      }

      string supplementEncodingValue = GetSupplementEncodingValue();

      for (int i = 0; i < supplementEncodingValue.Length; i++)
      {
        // x stays relative to left, because DrawSymbol adds left itself.
        width = DrawSymbol(supplementEncodingValue[i], x, y, supplementHeight, xdimension);
        x += width;
      }

      if (supplementTextPosition != PdfBarcodeTextPosition.None)
      {
        PdfStringVerticalAlign vAlign = (PdfStringVerticalAlign) (supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded ||
                                                                  supplementTextPosition == PdfBarcodeTextPosition.Top
          ? PdfStringVerticalAlign.Top
          : PdfStringVerticalAlign.Bottom);

        double textWidth = font.GetCharacterWidth(supplement);

        // Supplement text is laid out over the same horizontal span as its bars.
        resources.DrawText(supplement, font, left + Width - secondSeparatorWidth, yOffset, secondSeparatorWidth, actualSupplementHeight, textWidth, vAlign, textColor, null);
      }
    }
  }

  /// <summary>
  /// Represents EAN13 barcode.
  /// </summary>
  public class PdfEan13Barcode : PdfEanBarcode
  {
    /// <summary>
    /// Initializes a new instance of the PdfEan13Barcode class.
    /// </summary>
    public PdfEan13Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the PdfEan13Barcode class.
        /// </summary>
        /// <param name = "data">Barcode date.</param>
    public PdfEan13Barcode(string data) : base(data)
    {
    }

    /// <summary>
    /// Initializes PdfEan13Barcode object.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      // EAN-13 draws its check digit inline and splits its text into two groups of six.
      separateCheckDigit = false;
      splitData = true;
      // 12 data digits plus the check digit make the 13 characters GetDataToEncode expects.
      requiredLength = new int[1] {12};
      groupEncodeCount = 6;
      groupDisplayCount = 6;
    }
  }

  /// <summary>
  /// Represents EAN8 barcode.
  /// </summary>
  public class PdfEan8Barcode : PdfEanBarcode
  {
    /// <summary>
    /// Initializes a new instance of the PdfEan8Barcode class.
    /// </summary>
    public PdfEan8Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the PdfEan8Barcode class.
        /// </summary>
        /// <param name = "data">Barcode date.</param>
    public PdfEan8Barcode(string data) : base(data)
    {
    }

    /// <summary>
    /// Initializes PdfEan8Barcode object.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      separateCheckDigit = false;
      splitData = true;
      // 7 data digits plus the check digit make 8, split into two groups of four.
      requiredLength = new int[1] {7};
      groupEncodeCount = 4;
      groupDisplayCount = 4;
    }

    protected override string GetFirstDigit()
    {
      // Returning "" removes the leading digit from the width, the bar offset and the text
      // drawing.
      return "";
    }

    protected override string GetDataToEncode(string originalData)
    {
      StringBuilder sb = new StringBuilder();

      // Every left digit uses the '\x00' set without parity. Example: "55123457" gives '\x05',
      // '\x05', '\x01', '\x02', then '\xFE' and "3457".
      for (int i = 0; i < 4; i++)
      {
        int cha = originalData[i] - 48;
        sb.Append((char) cha);
      }

      sb.Append(middleSymbol);

      sb.Append(originalData.Substring(4));
      return sb.ToString();
    }
  }

  /// <summary>
  /// Represents FedExGround96 (UCC-128 standard) barcode.
  /// </summary>
  public class PdfFedExGround96Barcode : PdfCode128CBarcode
  {
    /// <summary>
    /// Initializes a new instance of the PdfFedExGround96Barcode class.
    /// </summary>
    public PdfFedExGround96Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the PdfFedExGround96Barcode class.
        /// </summary>
        /// <param name = "data">Barcode date.</param>
    public PdfFedExGround96Barcode(string data) : base(data)
    {
    }

    /// <summary>
    /// Initializes PdfFedExGround96Barcode object.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      // Only digits are accepted, and exactly 21 of them.
      allowedSymbols = "0123456789";
      requiredLength = new int[1] {21};
      showCheckSum = true;
      enableCheckSum = true;
    }

    protected override string GetBarcodeText()
    {
      string dataForChecksum = GetDataForChecksum();
      // Output has the form "(7 digits) 7 digits 8 digits"; the last group includes the appended
      // digit, since the checksum string is 22 characters long.
      return "(" + dataForChecksum.Substring(0, 7) + ") " + dataForChecksum.Substring(7, 7) + " " + dataForChecksum.Substring(14);
    }

    protected internal override string GetDataForChecksum()
    {
      // Only positions 7–20 feed this digit.
      string dataSubstr = data.Substring(7, 14);
      int sum1 = 0;
      int sum2 = 0;

      for (int i = 0; i < dataSubstr.Length; i++)
      {
        // Even positions weigh 1 and odd positions 3. Example: thirteen '0' characters followed by
        // '1' sum to 3, giving (10 - 3) % 10 = 7.
        if (i % 2 == 0)
        {
          sum1 += dataSubstr[i] - 48;
        }
        else
        {
          sum2 += 3 * (dataSubstr[i] - 48);
        }
      }

      int num3 = (sum1 + sum2) % 10;
      // The outer % 10 maps a sum that is a multiple of ten to 0, not 10.
      num3 = (10 - num3) % 10;
      // The digit is appended to all 21 characters, giving 22.
      return data + (char) (num3 + 48);
    }

    protected override string GetBarcodeSymbols()
    {
      string startStopTemp = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
      string startChar = startStopTemp;
      string stopStopTemp = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
      string stopChar = stopStopTemp;
      // A fixed 0xF0 symbol is placed right after the start symbol.
      string fncTemp = new string((char) 0xF0, 1);
      string fnc = fncTemp;
      char[] checkSumSymbols = GetCheckSumSymbols();
      string barcodeText = GetDataForChecksum();
      // The 22-digit string is encoded, and the base check symbol follows it before the stop.
      string resultStr = startChar + fnc + GetDataToEncode(barcodeText) + checkSumSymbols[0] + stopChar;
      return resultStr;
    }
  }
}
