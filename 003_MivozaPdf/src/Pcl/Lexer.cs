/*
 * Splits a byte stream into PDF-syntax tokens: names, literal and hex strings, integers and reals,
 * dictionary, array and procedure delimiters, and keywords. ReadToken is the entry point. It reads
 * one byte to decide the token kind and then hands off to ReadName, ReadLiteralString,
 * ReadHexString or ReadNumber, stepping the stream back one byte first when that reader must see
 * the byte itself. The only shared state is the stream position. Every reader writes into the
 * caller's buffer, stops at the buffer's length, and returns a byte count. NextToken and
 * SkipWhitespace are thin wrappers over ReadToken and ConsumeWhitespace.
 */
namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;

    /// <summary>
    /// Keeps no state besides the stream. Every read advances its position, and one-byte lookahead
    /// is undone with Seek(-1, Current), so the stream must support backward seeking. The code
    /// treats a ReadByte result of -1 as end of stream.
    /// </summary>
    internal class Lexer
    {
        PdfStream stream;

        internal Lexer(PdfStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// True only for the ASCII codes of 0-9, A-F and a-f. ReadName calls it before
        /// HexDigitValue, because HexDigitValue maps any other byte to 0 and so cannot tell bad
        /// input from a real zero digit.
        /// </summary>
        internal static bool IsHexDigit(int c)
        {
            return (c >= 48) && (c <= 57) || (c >= 65) && (c <= 70) || (c >= 97) && (c <= 102);
        }

        /// <summary>
        /// Converts one ASCII hex digit to its value from 0 to 15. For example, 'C' and 'c' both
        /// give 12. Non-hex input gives 0, so callers check with IsHexDigit first when that
        /// matters.
        /// </summary>
        internal static int HexDigitValue(int c)
        {
            if (c >= 48 && c <= 57)
            {
                return c - 48;
            }
            if (c >= 65 && c <= 70)
            {
                return c - 65 + 10;
            }
            if (c >= 97 && c <= 102)
            {
                return c - 97 + 10;
            }
            return 0;
        }

        /// <summary>
        /// Classifies a bare word already read into buffer. The switch on the first byte narrows
        /// the candidates, and each candidate then needs an exact length and an exact match of
        /// every byte. Only the first length bytes are looked at, so the buffer may be larger than
        /// the word. An empty word, or any word matching no entry, gives Operator.
        /// </summary>
        internal static TokenKind GetKeywordKind(byte[] buffer, int length)
        {
            if (length > 0)
            {
                switch (buffer[0])
                {
                    // Only a one-byte word with this value is a Reference. Longer words that start
                    // with the same byte fall through to Operator.
                    case 82:
                        {
                            if (length == 1 && buffer[0] == 82)
                            {
                                return TokenKind.Reference;
                            }
                        }
                        break;

                    // Two keywords share this first byte and are told apart by length. Each &&
                    // chain tests length before indexing, so a short word never reads past its own
                    // bytes.
                    case 101:
                        {
                            if (length == 6 && buffer[0] == 101 && buffer[1] == 110 && buffer[2] == 100 && buffer[3] == 111 && buffer[4] == 98 && buffer[5] == 106)
                            {
                                return TokenKind.EndObj;
                            }
                            if (length == 9 && buffer[0] == 101 && buffer[1] == 110 && buffer[2] == 100 && buffer[3] == 115 && buffer[4] == 116 && buffer[5] == 114 && buffer[6] == 101 && buffer[7] == 97 && buffer[8] == 109)
                            {
                                return TokenKind.EndStream;
                            }
                        }
                        break;

                    case 102:
                        {
                            if (length == 5 && buffer[0] == 102 && buffer[1] == 97 && buffer[2] == 108 && buffer[3] == 115 && buffer[4] == 101)
                            {
                                return TokenKind.False;
                            }
                        }
                        break;

                    // Same pattern: the 4-byte and 7-byte candidates both start with this byte,
                    // and a 4-byte word that differs in any later byte still ends up as Operator.
                    case 116:
                        {
                            if (length == 4 && buffer[0] == 116 && buffer[1] == 114 && buffer[2] == 117 && buffer[3] == 101)
                            {
                                return TokenKind.True;
                            }
                            if (length == 7 && buffer[0] == 116 && buffer[1] == 114 && buffer[2] == 97 && buffer[3] == 105 && buffer[4] == 108 && buffer[5] == 101 && buffer[6] == 114)
                            {
                                return TokenKind.Trailer;
                            }
                        }
                        break;

                    case 115:
                        {
                            if (length == 6 && buffer[0] == 115 && buffer[1] == 116 && buffer[2] == 114 && buffer[3] == 101 && buffer[4] == 97 && buffer[5] == 109)
                            {
                                return TokenKind.Stream;
                            }
                            if (length == 9 && buffer[0] == 115 && buffer[1] == 116 && buffer[2] == 97 && buffer[3] == 114 && buffer[4] == 116 && buffer[5] == 120 && buffer[6] == 114 && buffer[7] == 101 && buffer[8] == 102)
                            {
                                return TokenKind.StartXref;
                            }
                        }
                        break;

                    case 111:
                        {
                            if (length == 3 && buffer[0] == 111 && buffer[1] == 98 && buffer[2] == 106)
                            {
                                return TokenKind.Obj;
                            }
                        }
                        break;

                    case 120:
                        {
                            if (length == 4 && buffer[0] == 120 && buffer[1] == 114 && buffer[2] == 101 && buffer[3] == 102)
                            {
                                return TokenKind.Xref;
                            }
                        }
                        break;

                    case 110:
                        {
                            if (length == 4 && buffer[0] == 110 && buffer[1] == 117 && buffer[2] == 108 && buffer[3] == 108)
                            {
                                return TokenKind.Null;
                            }
                        }
                        break;
                }
            }
            return TokenKind.Operator;
        }

        /// <summary>
        /// Reads bytes until one is not whitespace, then steps back so that byte is the next one
        /// read. A run of three spaces followed by a digit leaves the stream positioned on the
        /// digit.
        /// </summary>
        internal void ConsumeWhitespace()
        {
            int c;

            do
            {
                c = this.stream.ReadByte();
            } while (PdfLexerUtils.IsWhiteSpace(c));

            // If the loop ended at end of stream, no extra byte was taken, so seeking back would
            // re-read the last whitespace byte instead of staying at the end.
            if (c != -1)
            {
                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Called after ReadToken has consumed the comment's start byte. Discards bytes up to and
        /// including the first CR or LF, or to end of stream. For a CR LF ending, only the CR is
        /// taken, and the LF is consumed later as whitespace.
        /// </summary>
        internal void SkipComment()
        {
            int c;

            do
            {
                c = this.stream.ReadByte();
            } while (c != 10 && c != 13 && c != -1);
        }

        /// <summary>
        /// Reads a number token into the buffer and reports through kind whether it is an integer
        /// or a real. The first byte must be a sign, a digit or a point. Anything else is pushed
        /// back and zero bytes are returned.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out TokenKind kind)
        {
            // count is both the next write index into buffer and the returned length.
            int count = 0;

            kind = TokenKind.Integer;
            bool readFraction = false;
            bool readInteger = false;
            int c = this.stream.ReadByte();

            // The first byte picks the phase. A point goes straight to the fraction phase as a
            // Real, a sign or digit goes to the integer phase, and end of stream returns 0 with
            // kind Integer.
            switch (c)
            {
                case -1:
                    break;

                // A leading point, as in ".5", makes the token Real even though no integer digits
                // come before it.
                case 46:
                    {
                        buffer[count++] = (byte)c;
                        kind = TokenKind.Real;
                        readFraction = true;
                    }
                    break;

                case 43:
                case 45:
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                    {
                        buffer[count++] = (byte)c;
                        readInteger = true;
                    }
                    break;

                // Not a number start: the byte is pushed back so the stream is unchanged, and the
                // result is 0 bytes with kind still Integer.
                default:
                    {
                        this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                    }
                    break;
            }

            // Integer phase: appends digits until a non-digit, end of stream, or a full buffer.
            // Trace for "-12.5x": the sign is stored first, then 1 and 2, then the point sets Real
            // and moves on, the fraction phase stores 5, and x is pushed back, giving count 5 and
            // kind Real.
            if (readInteger)
            {
                bool done = false;

                // When the buffer fills, the loop just stops. Any remaining digits stay in the
                // stream and are read as the start of the next token.
                while (count < buffer.Length)
                {
                    c = this.stream.ReadByte();

                    switch (c)
                    {
                        case -1:
                            {
                                done = true;
                            }
                            break;

                        // The point is stored and ends this phase. The fraction phase then takes
                        // over because readFraction is now set.
                        case 46:
                            {
                                buffer[count++] = (byte)c;
                                kind = TokenKind.Real;
                                readFraction = true;
                                done = true;
                            }
                            break;

                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                            {
                                buffer[count++] = (byte)c;
                            }
                            break;

                        // Any other byte ends the number. It is pushed back so the next ReadToken
                        // starts on it. A lone sign followed by a non-digit therefore yields a
                        // one-byte Integer token.
                        default:
                            {
                                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                done = true;
                            }
                            break;
                    }

                    if (done)
                    {
                        break;
                    }
                }
            }

            // Fraction phase: accepts digits only. A second point is pushed back, so "1.2.3"
            // yields "1.2" and leaves ".3" for the next call.
            if (readFraction)
            {
                bool done = false;

                while (count < buffer.Length)
                {
                    c = this.stream.ReadByte();

                    switch (c)
                    {
                        case -1:
                            {
                                done = true;
                            }
                            break;

                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                            {
                                buffer[count++] = (byte)c;
                            }
                            break;

                        default:
                            {
                                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                done = true;
                            }
                            break;
                    }

                    if (done)
                    {
                        break;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Copies name bytes until a whitespace or delimiter byte, end of stream, or a full buffer.
        /// From ReadToken it runs after a consumed slash, giving the name without the slash. It
        /// also runs for bare words, where the first byte was pushed back first.
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int count = 0;
            bool done = false;

            while (count < buffer.Length)
            {
                int c = this.stream.ReadByte();

                switch (c)
                {
                    case -1:
                        {
                            done = true;
                        }
                        break;

                    // These bytes end the name and are pushed back so the next ReadToken sees
                    // them. A following slash therefore starts a new name, and "/A/B" gives two
                    // name tokens.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 37:
                    case 40:
                    case 41:
                    case 47:
                    case 60:
                    case 62:
                    case 91:
                    case 93:
                    case 123:
                    case 125:
                        {
                            this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                            done = true;
                        }
                        break;

                    // A number sign introduces two hex digits that become one byte, with the first
                    // digit as the high four bits. For example, "#2F" gives 2 * 16 + 15 = 47.
                    case 35:
                        {
                            int high = 0;
                            c = this.stream.ReadByte();

                            if (c == -1)
                            {
                                done = true;
                            }
                            else if (IsHexDigit(c))
                            {
                                high = HexDigitValue(c) << 4;
                            }
                            else
                            {
                                // When the byte after the number sign is not hex, nothing is
                                // stored for the sign. That byte is pushed back and the name ends.
                                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                done = true;
                            }

                            if (!done)
                            {
                                c = this.stream.ReadByte();

                                // End of stream after one hex digit stores the high part alone, so
                                // a trailing "#4" gives 4 << 4 = 64.
                                if (c == -1)
                                {
                                    buffer[count++] = (byte)high;
                                    done = true;
                                }
                                else if (IsHexDigit(c))
                                {
                                    buffer[count++] = (byte)(high + HexDigitValue(c));
                                }
                                else
                                {
                                    this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                    done = true;
                                }
                            }
                        }
                        break;

                    default:
                        {
                            buffer[count++] = (byte)c;
                        }
                        break;
                }

                if (done)
                {
                    break;
                }
            }

            return count;
        }

        /// <summary>
        /// Called after the opening parenthesis has been consumed, which is why depth starts at 1.
        /// Balanced inner parentheses are kept as data, and the closing parenthesis at depth 0 is
        /// not stored. The result comes from length, which is set only when that close or end of
        /// stream is reached.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            int count = 0;
            int depth = 1;
            int length = 0;
            int octal = 0;
            int c = 0;

            while (count < buffer.Length)
            {
                c = this.stream.ReadByte();

                switch (c)
                {
                    // Each nested opener raises depth. For example, "a(b)c)" takes depth 1, 2, 1,
                    // 0, stores "a(b)c" and returns 5.
                    case 40:
                        {
                            depth++;
                            buffer[count++] = (byte)c;
                        }
                        break;

                    case 41:
                        {
                            depth--;

                            if (depth == 0)
                            {
                                length = count;
                                // Forcing the count to the buffer length is how the loop exits.
                                // The real length has already been saved in length.
                                count = buffer.Length;
                            }
                            else
                            {
                                buffer[count++] = (byte)c;
                            }
                        }
                        break;

                    // A backslash escape: the backslash is never stored, and the byte after it
                    // picks what, if anything, is written.
                    case 92:
                        {
                            c = this.stream.ReadByte();

                            switch (c)
                            {
                                // End of stream right after a backslash ends the string with the
                                // bytes gathered so far.
                                case -1:
                                    {
                                        length = count;
                                        count = buffer.Length;
                                    }
                                    break;

                                // Backslash before a line break joins lines: nothing is written
                                // for LF, CR, or a CR LF pair.
                                case 10:
                                    break;

                                case 13:
                                    {
                                        c = this.stream.ReadByte();

                                        // A CR not followed by LF leaves the next byte unread, so
                                        // it is handled as ordinary string data.
                                        if (c != 10 && c != -1)
                                        {
                                            this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                        }
                                    }
                                    break;

                                case 110:
                                    {
                                        buffer[count++] = 10;
                                    }
                                    break;

                                case 114:
                                    {
                                        buffer[count++] = 13;
                                    }
                                    break;

                                case 116:
                                    {
                                        buffer[count++] = 9;
                                    }
                                    break;

                                case 98:
                                    {
                                        buffer[count++] = 8;
                                    }
                                    break;

                                case 102:
                                    {
                                        buffer[count++] = 12;
                                    }
                                    break;

                                case 40:
                                    {
                                        buffer[count++] = 40;
                                    }
                                    break;

                                case 41:
                                    {
                                        buffer[count++] = 41;
                                    }
                                    break;

                                case 92:
                                    {
                                        buffer[count++] = 92;
                                    }
                                    break;

                                // Up to three digit bytes form a base-8 value, each new digit
                                // multiplying the total by 8. For example, "\101" gives 1 * 64 + 0
                                // * 8 + 1 = 65, and "\12x" gives 1 * 8 + 2 = 10 with x pushed
                                // back.
                                case 48:
                                case 49:
                                case 50:
                                case 51:
                                case 52:
                                case 53:
                                case 54:
                                case 55:
                                case 56:
                                case 57:
                                    {
                                        octal = c - 48;
                                        c = this.stream.ReadByte();

                                        if (c >= 48 && c <= 57)
                                        {
                                            octal = octal * 8 + (c - 48);
                                            c = this.stream.ReadByte();

                                            if (c >= 48 && c <= 57)
                                            {
                                                octal = octal * 8 + (c - 48);
                                            }
                                            else if (c != -1)
                                            {
                                                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                            }
                                        }
                                        else if (c != -1)
                                        {
                                            this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                        }

                                        // The byte cast keeps only the low 8 bits, so "\777" (511)
                                        // is stored as 255.
                                        buffer[count++] = (byte)octal;
                                    }
                                    break;

                                // For an unlisted escape, the backslash is dropped and the
                                // following byte is stored unchanged.
                                default:
                                    {
                                        buffer[count++] = (byte)c;
                                    }
                                    break;
                            }
                        }
                        break;

                    // End of stream before the final close returns everything gathered so far as
                    // the string.
                    case -1:
                        {
                            length = count;
                            count = buffer.Length;
                        }
                        break;

                    default:
                        {
                            buffer[count++] = (byte)c;
                        }
                        break;
                }
            }

            return length;
        }

        /// <summary>
        /// Called after the opening angle bracket, with the following byte pushed back. Hex digits
        /// are paired into bytes, and bytes that are not hex digits, such as spaces, are skipped
        /// without effect. Reading stops at the closing bracket, which is consumed but not stored,
        /// or at end of stream.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            int count = 0;
            int length = 0;
            bool haveHighNibble = false;
            int high = 0;
            int c = 0;

            while (count < buffer.Length)
            {
                c = this.stream.ReadByte();

                switch (c)
                {
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                        {
                            c = HexDigitValue(c);

                            // haveHighNibble flips on every digit. The first digit of a pair is
                            // held in high, and the second writes high * 16 + digit. For example,
                            // "4 1" gives 4 * 16 + 1 = 65.
                            if (haveHighNibble)
                            {
                                buffer[count++] = (byte)(high * 16 + c);
                            }
                            else
                            {
                                high = c;
                            }

                            haveHighNibble = !haveHighNibble;
                        }
                        break;

                    // Both cases end the string. length takes the count of bytes written, and
                    // forcing count to the buffer length exits the loop.
                    case -1:
                    case 62:
                        {
                            length = count;
                            count = buffer.Length;
                        }
                        break;
                }
            }

            return length;
        }

        /// <summary>
        /// Same as ReadToken, but converts the kind by numeric cast. The TokenType value has the
        /// same underlying number as the TokenKind ReadToken produced.
        /// </summary>
        internal int NextToken(byte[] buffer, out TokenType type)
        {
            TokenKind kind;
            int count = this.ReadToken(buffer, out kind);
            type = (TokenType)kind;
            return count;
        }

        /// <summary>
        /// Delegates to ConsumeWhitespace, leaving the stream on the first byte that is not
        /// whitespace.
        /// </summary>
        internal void SkipWhitespace()
        {
            this.ConsumeWhitespace();
        }

        /// <summary>
        /// Returns the next token. Its kind is set through kind, and its bytes are written to the
        /// buffer with the returned count. Comments and whitespace are consumed in the loop, so
        /// each call yields one real token or end of stream.
        /// </summary>
        internal int ReadToken(byte[] buffer, out TokenKind kind)
        {
            int count = 0;
            int c = 0;
            bool reading = true;

            // The loop repeats only after a comment or whitespace. Every other byte either returns
            // a token or ends the loop as Invalid.
            while (reading)
            {
                c = this.stream.ReadByte();

                switch (c)
                {
                    // The comment's start byte is already consumed. SkipComment drops the rest of
                    // the line, and the loop then reads the next byte.
                    case 37:
                        {
                            this.SkipComment();
                        }
                        break;

                    case 47:
                        {
                            count = this.ReadName(buffer);
                            kind = TokenKind.Name;
                            return count;
                        }

                    // The opening parenthesis is consumed here. ReadLiteralString relies on that
                    // to start at depth 1.
                    case 40:
                        {
                            count = this.ReadLiteralString(buffer);
                            kind = TokenKind.String;
                            return count;
                        }

                    // A closing parenthesis outside a string ends the loop, reaching the Invalid
                    // result with -1.
                    case 41:
                        {
                            kind = TokenKind.Invalid;
                            reading = false;
                        }
                        break;

                    // One byte of lookahead tells a dictionary opener from a hex string. For a
                    // dictionary, the second angle bracket stays consumed and count stays 0.
                    case 60:
                        {
                            c = this.stream.ReadByte();

                            if (c == 60)
                            {
                                kind = TokenKind.DictionaryStart;
                            }
                            else
                            {
                                // The byte after the opening bracket is pushed back so
                                // ReadHexString sees the first digit, or the closing bracket of an
                                // empty string.
                                this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                                count = this.ReadHexString(buffer);
                                kind = TokenKind.String;
                            }

                            return count;
                        }

                    // A closing angle bracket is a token only when doubled. A single one ends the
                    // loop as Invalid.
                    case 62:
                        {
                            c = this.stream.ReadByte();

                            if (c == 62)
                            {
                                kind = TokenKind.DictionaryEnd;
                                return count;
                            }

                            kind = TokenKind.Invalid;
                            reading = false;
                        }
                        break;

                    // Single-byte delimiters return count 0 and leave buffer untouched; only the
                    // kind carries the result.
                    case 91:
                        {
                            kind = TokenKind.ArrayStart;
                            return count;
                        }

                    case 93:
                        {
                            kind = TokenKind.ArrayEnd;
                            return count;
                        }

                    case 123:
                        {
                            kind = TokenKind.ProcedureStart;
                            return count;
                        }

                    case 125:
                        {
                            kind = TokenKind.ProcedureEnd;
                            return count;
                        }

                    // Number bytes are pushed back so ReadNumber sees the sign, digit or point
                    // itself.
                    case 43:
                    case 45:
                    case 46:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        {
                            this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                            count = this.ReadNumber(buffer, out kind);
                            return count;
                        }

                    // End of stream returns kind EndOfFile with 0 bytes, so callers must check the
                    // kind, not the count.
                    case -1:
                        {
                            kind = TokenKind.EndOfFile;
                            return count;
                        }

                    // The first whitespace byte is already taken. ConsumeWhitespace eats the rest
                    // of the run before the loop continues.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        {
                            this.ConsumeWhitespace();
                        }
                        break;

                    // Any other byte starts a bare word. It is pushed back so ReadName stores it,
                    // and GetKeywordKind then labels the word as a keyword kind or Operator.
                    default:
                        {
                            this.stream.Seek(-1L, System.IO.SeekOrigin.Current);
                            count = this.ReadName(buffer);
                            kind = GetKeywordKind(buffer, count);
                            return count;
                        }
                }
            }

            // Reached only from the unmatched closing parenthesis and the single closing angle
            // bracket. The -1 here is the only negative count ReadToken returns.
            kind = TokenKind.Invalid;
            return -1;
        }
    }
}
