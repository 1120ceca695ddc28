namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;

    /// <summary>
    /// Tokenizer over a seekable stream. It pushes back one byte with a relative seek of -1
    /// whenever a token ends on a byte belonging to the next token, so the stream must support
    /// seeking backwards.
    /// </summary>
    internal class LineProvider
    {
        PdfStream activeContainer;

        internal LineProvider(PdfStream activeContainer)
        {
            this.activeContainer = activeContainer;
        }

        /// <summary>
        /// True only for ASCII hex digits: 0 to 9, A to F and a to f.
        /// </summary>
        internal static bool UpdateProject(int activeContainer)
        {
            return (activeContainer >= 48) && (activeContainer <= 57) || (activeContainer >= 65) && (activeContainer <= 70) || (activeContainer >= 97) && (activeContainer <= 102);
        }

        /// <summary>
        /// Converts one ASCII hex digit to its value from 0 to 15. For example, 'C' and 'c' both
        /// give 12. Non-hex input gives 0, so callers check with UpdateProject first when that
        /// matters.
        /// </summary>
        internal static int ToggleControl(int activeContainer)
        {
            if (activeContainer >= 48 && activeContainer <= 57)
            {
                return activeContainer - 48;
            }
            if (activeContainer >= 65 && activeContainer <= 70)
            {
                return activeContainer - 65 + 10;
            }
            if (activeContainer >= 97 && activeContainer <= 102)
            {
                return activeContainer - 97 + 10;
            }
            return 0;
        }

        /// <summary>
        /// Maps a bare word to its keyword kind by comparing length and then each byte. Any word
        /// that does not match, including an empty one, maps to the default kind.
        /// </summary>
        internal static TokenKind InsertServer(byte[] activeContainer, int node)
        {
            if (node > 0)
            {
                // The switch on the first byte selects the few keywords that share it. Each case
                // then checks the exact length so prefixes and longer words are not mistaken for
                // keywords.
                switch (activeContainer[0])
                {
                    case 82:
                        {
                            if (node == 1 && activeContainer[0] == 82)
                            {
                                return TokenKind.Reference;
                            }
                        }
                        break;

                    case 101:
                        {
                            if (node == 6 && activeContainer[0] == 101 && activeContainer[1] == 110 && activeContainer[2] == 100 && activeContainer[3] == 111 && activeContainer[4] == 98 && activeContainer[5] == 106)
                            {
                                return TokenKind.EndObj;
                            }
                            if (node == 9 && activeContainer[0] == 101 && activeContainer[1] == 110 && activeContainer[2] == 100 && activeContainer[3] == 115 && activeContainer[4] == 116 && activeContainer[5] == 114 && activeContainer[6] == 101 && activeContainer[7] == 97 && activeContainer[8] == 109)
                            {
                                return TokenKind.EndStream;
                            }
                        }
                        break;

                    case 102:
                        {
                            if (node == 5 && activeContainer[0] == 102 && activeContainer[1] == 97 && activeContainer[2] == 108 && activeContainer[3] == 115 && activeContainer[4] == 101)
                            {
                                return TokenKind.False;
                            }
                        }
                        break;

                    case 116:
                        {
                            if (node == 4 && activeContainer[0] == 116 && activeContainer[1] == 114 && activeContainer[2] == 117 && activeContainer[3] == 101)
                            {
                                return TokenKind.True;
                            }
                            if (node == 7 && activeContainer[0] == 116 && activeContainer[1] == 114 && activeContainer[2] == 97 && activeContainer[3] == 105 && activeContainer[4] == 108 && activeContainer[5] == 101 && activeContainer[6] == 114)
                            {
                                return TokenKind.Trailer;
                            }
                        }
                        break;

                    case 115:
                        {
                            if (node == 6 && activeContainer[0] == 115 && activeContainer[1] == 116 && activeContainer[2] == 114 && activeContainer[3] == 101 && activeContainer[4] == 97 && activeContainer[5] == 109)
                            {
                                return TokenKind.Stream;
                            }
                            if (node == 9 && activeContainer[0] == 115 && activeContainer[1] == 116 && activeContainer[2] == 97 && activeContainer[3] == 114 && activeContainer[4] == 116 && activeContainer[5] == 120 && activeContainer[6] == 114 && activeContainer[7] == 101 && activeContainer[8] == 102)
                            {
                                return TokenKind.StartXref;
                            }
                        }
                        break;

                    case 111:
                        {
                            if (node == 3 && activeContainer[0] == 111 && activeContainer[1] == 98 && activeContainer[2] == 106)
                            {
                                return TokenKind.Obj;
                            }
                        }
                        break;

                    case 120:
                        {
                            if (node == 4 && activeContainer[0] == 120 && activeContainer[1] == 114 && activeContainer[2] == 101 && activeContainer[3] == 102)
                            {
                                return TokenKind.Xref;
                            }
                        }
                        break;

                    case 110:
                        {
                            if (node == 4 && activeContainer[0] == 110 && activeContainer[1] == 117 && activeContainer[2] == 108 && activeContainer[3] == 108)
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
        /// Skips whitespace and leaves the stream on the first byte that is not whitespace. That
        /// byte is pushed back so the next read returns it.
        /// </summary>
        internal void OrderActivity()
        {
            int activeContainer;

            do
            {
                activeContainer = this.activeContainer.ReadByte();
            } while (PdfLexerUtils.IsWhiteSpace(activeContainer));

            // There is nothing to push back at end of stream, and seeking back would reposition
            // onto the last real byte.
            if (activeContainer != -1)
            {
                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Skips a comment up to and including the first line feed or carriage return, or to the
        /// end of the stream.
        /// </summary>
        internal void ReplaceEditor()
        {
            int activeContainer;

            do
            {
                activeContainer = this.activeContainer.ReadByte();
            } while (activeContainer != 10 && activeContainer != 13 && activeContainer != -1);
        }

        /// <summary>
        /// Reads a number token into the buffer and reports through node whether it is an integer
        /// or a real. The first byte must be a sign, a digit or a point. Anything else is pushed
        /// back and zero bytes are returned.
        /// </summary>
        internal int LoadPane(byte[] activeContainer, out TokenKind node)
        {
            int nodeCount = 0;

            // Defaults to the integer kind. It changes only when a decimal point is seen.
            node = TokenKind.Integer;
            bool error = false;
            bool position = false;
            int renderLine = this.activeContainer.ReadByte();

            switch (renderLine)
            {
                case -1:
                    break;

                case 46:
                    {
                        activeContainer[nodeCount++] = (byte)renderLine;
                        node = TokenKind.Real;
                        // A leading point goes straight to collecting fraction digits and skips
                        // the integer-part loop.
                        error = true;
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
                        activeContainer[nodeCount++] = (byte)renderLine;
                        position = true;
                    }
                    break;

                default:
                    {
                        this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                    }
                    break;
            }

            if (position)
            {
                bool status = false;

                // Every loop is bounded by the buffer length, so a token longer than the buffer is
                // cut off there and the rest is read as the next token.
                while (nodeCount < activeContainer.Length)
                {
                    renderLine = this.activeContainer.ReadByte();

                    switch (renderLine)
                    {
                        case -1:
                            {
                                status = true;
                            }
                            break;

                        // A point ends the integer part and switches to the fraction loop below. A
                        // second point is not accepted there and ends the token.
                        case 46:
                            {
                                activeContainer[nodeCount++] = (byte)renderLine;
                                node = TokenKind.Real;
                                error = true;
                                status = true;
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
                                activeContainer[nodeCount++] = (byte)renderLine;
                            }
                            break;

                        default:
                            {
                                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                status = true;
                            }
                            break;
                    }

                    if (status)
                    {
                        break;
                    }
                }
            }

            // The fraction loop runs after the integer loop, using the same buffer position, so
            // both parts end up in one contiguous buffer.
            if (error)
            {
                bool status = false;

                while (nodeCount < activeContainer.Length)
                {
                    renderLine = this.activeContainer.ReadByte();

                    switch (renderLine)
                    {
                        case -1:
                            {
                                status = true;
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
                                activeContainer[nodeCount++] = (byte)renderLine;
                            }
                            break;

                        default:
                            {
                                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                status = true;
                            }
                            break;
                    }

                    if (status)
                    {
                        break;
                    }
                }
            }

            return nodeCount;
        }

        /// <summary>
        /// Reads a name or bare keyword into the buffer, stopping before whitespace or a delimiter.
        /// The stopping byte is pushed back so the next token starts with it. It returns the number
        /// of bytes stored.
        /// </summary>
        internal int UncheckDisk(byte[] activeContainer)
        {
            int nodeCount = 0;
            bool done = false;

            while (nodeCount < activeContainer.Length)
            {
                int renderLine = this.activeContainer.ReadByte();

                switch (renderLine)
                {
                    case -1:
                        {
                            done = true;
                        }
                        break;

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
                            this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                            done = true;
                        }
                        break;

                    // A hash sign followed by two hex digits becomes one byte. For example, hash,
                    // 2, 0 gives 2*16 + 0 = 32.
                    case 35:
                        {
                            int high = 0;
                            renderLine = this.activeContainer.ReadByte();

                            if (renderLine == -1)
                            {
                                done = true;
                            }
                            else if (UpdateProject(renderLine))
                            {
                                high = ToggleControl(renderLine) << 4;
                            }
                            else
                            {
                                // If the byte after the hash sign is not a hex digit, that byte is
                                // pushed back and the name ends there without storing the hash
                                // sign.
                                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                done = true;
                            }

                            if (!done)
                            {
                                renderLine = this.activeContainer.ReadByte();

                                if (renderLine == -1)
                                {
                                    // If the stream ends after a single hex digit, that digit is
                                    // stored as the high nibble with a low nibble of zero.
                                    activeContainer[nodeCount++] = (byte)high;
                                    done = true;
                                }
                                else if (UpdateProject(renderLine))
                                {
                                    activeContainer[nodeCount++] = (byte)(high + ToggleControl(renderLine));
                                }
                                else
                                {
                                    this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                    done = true;
                                }
                            }
                        }
                        break;

                    default:
                        {
                            activeContainer[nodeCount++] = (byte)renderLine;
                        }
                        break;
                }

                if (done)
                {
                    break;
                }
            }

            return nodeCount;
        }

        /// <summary>
        /// Reads a literal string body after its opening parenthesis has been consumed, decoding
        /// escapes into the buffer. The return value is the decoded length, set only when the
        /// closing parenthesis or end of stream is reached.
        /// </summary>
        internal int PrintCondition(byte[] activeContainer)
        {
            int nodeCount = 0;
            // Nesting depth starts at 1 for the already-consumed opening parenthesis, so balanced
            // inner parentheses are kept as data and only the matching close ends the string.
            int position = 1;
            int build = 0;
            int node = 0;
            int renderLine = 0;

            while (nodeCount < activeContainer.Length)
            {
                renderLine = this.activeContainer.ReadByte();

                switch (renderLine)
                {
                    case 40:
                        {
                            position++;
                            activeContainer[nodeCount++] = (byte)renderLine;
                        }
                        break;

                    case 41:
                        {
                            position--;

                            if (position == 0)
                            {
                                build = nodeCount;
                                // Forcing the count to the buffer length is how the loop exits.
                                // The real length has already been saved in build.
                                nodeCount = activeContainer.Length;
                            }
                            else
                            {
                                activeContainer[nodeCount++] = (byte)renderLine;
                            }
                        }
                        break;

                    case 92:
                        {
                            renderLine = this.activeContainer.ReadByte();

                            switch (renderLine)
                            {
                                case -1:
                                    {
                                        build = nodeCount;
                                        nodeCount = activeContainer.Length;
                                    }
                                    break;

                                // A backslash before a line feed is a line continuation, so
                                // neither byte is stored.
                                case 10:
                                    break;

                                case 13:
                                    {
                                        // A backslash before a carriage return also swallows a
                                        // following line feed, so CR LF counts as one line break.
                                        // Any other byte is pushed back and read normally.
                                        renderLine = this.activeContainer.ReadByte();

                                        if (renderLine != 10 && renderLine != -1)
                                        {
                                            this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                        }
                                    }
                                    break;

                                case 110:
                                    {
                                        activeContainer[nodeCount++] = 10;
                                    }
                                    break;

                                case 114:
                                    {
                                        activeContainer[nodeCount++] = 13;
                                    }
                                    break;

                                case 116:
                                    {
                                        activeContainer[nodeCount++] = 9;
                                    }
                                    break;

                                case 98:
                                    {
                                        activeContainer[nodeCount++] = 8;
                                    }
                                    break;

                                case 102:
                                    {
                                        activeContainer[nodeCount++] = 12;
                                    }
                                    break;

                                case 40:
                                    {
                                        activeContainer[nodeCount++] = 40;
                                    }
                                    break;

                                case 41:
                                    {
                                        activeContainer[nodeCount++] = 41;
                                    }
                                    break;

                                case 92:
                                    {
                                        activeContainer[nodeCount++] = 92;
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
                                        // An octal escape takes one to three digits. For example,
                                        // backslash, 1, 0, 1 gives 1*64 + 0*8 + 1 = 65. The first
                                        // non-digit is pushed back so it is read as ordinary data.
                                        node = renderLine - 48;
                                        renderLine = this.activeContainer.ReadByte();

                                        if (renderLine >= 48 && renderLine <= 57)
                                        {
                                            node = node * 8 + (renderLine - 48);
                                            renderLine = this.activeContainer.ReadByte();

                                            if (renderLine >= 48 && renderLine <= 57)
                                            {
                                                node = node * 8 + (renderLine - 48);
                                            }
                                            else if (renderLine != -1)
                                            {
                                                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                            }
                                        }
                                        else if (renderLine != -1)
                                        {
                                            this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                        }

                                        // Three octal digits can exceed 255, and the byte cast
                                        // keeps only the low eight bits.
                                        activeContainer[nodeCount++] = (byte)node;
                                    }
                                    break;

                                // An unknown escape keeps the character after the backslash and
                                // drops the backslash.
                                default:
                                    {
                                        activeContainer[nodeCount++] = (byte)renderLine;
                                    }
                                    break;
                            }
                        }
                        break;

                    case -1:
                        {
                            build = nodeCount;
                            nodeCount = activeContainer.Length;
                        }
                        break;

                    default:
                        {
                            activeContainer[nodeCount++] = (byte)renderLine;
                        }
                        break;
                }
            }

            return build;
        }

        /// <summary>
        /// Reads a hexadecimal string body after the opening angle bracket. Each pair of hex digits
        /// becomes one byte, high nibble first. For example, the digits 4 and F give 4*16 + 15 =
        /// 79.
        /// </summary>
        internal int BuildResource(byte[] activeContainer)
        {
            int nodeCount = 0;
            int build = 0;
            bool position = false;
            int node = 0;
            int renderLine = 0;

            while (nodeCount < activeContainer.Length)
            {
                renderLine = this.activeContainer.ReadByte();

                // Bytes that are neither hex digits nor the terminator are skipped without being
                // stored, so whitespace between digits does not affect the pairing.
                switch (renderLine)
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
                            renderLine = ToggleControl(renderLine);

                            if (position)
                            {
                                activeContainer[nodeCount++] = (byte)(node * 16 + renderLine);
                            }
                            else
                            {
                                node = renderLine;
                            }

                            // Alternates between holding a high nibble and completing a byte with
                            // the low nibble.
                            position = !position;
                        }
                        break;

                    case -1:
                    case 62:
                        {
                            build = nodeCount;
                            nodeCount = activeContainer.Length;
                        }
                        break;
                }
            }

            return build;
        }

        internal int NextToken(byte[] activeContainer, out TokenType node)
        {
            TokenKind kind;
            int nodeCount = this.CleanSymbol(activeContainer, out kind);
            node = (TokenType)kind;
            return nodeCount;
        }

        internal void SkipWhitespace()
        {
            this.OrderActivity();
        }

        /// <summary>
        /// Returns the next token. Its kind is set through node, and its bytes are written to the
        /// buffer with the returned count. Comments and whitespace are consumed in the loop, so
        /// each call yields one real token or end of stream.
        /// </summary>
        internal int CleanSymbol(byte[] activeContainer, out TokenKind node)
        {
            int nodeCount = 0;
            int renderLine = 0;
            bool recent = true;

            while (recent)
            {
                renderLine = this.activeContainer.ReadByte();

                switch (renderLine)
                {
                    case 37:
                        {
                            this.ReplaceEditor();
                        }
                        break;

                    // A solidus starts a name. It is consumed here, so the name bytes stored
                    // exclude it.
                    case 47:
                        {
                            nodeCount = this.UncheckDisk(activeContainer);
                            node = TokenKind.Name;
                            return nodeCount;
                        }

                    case 40:
                        {
                            nodeCount = this.PrintCondition(activeContainer);
                            node = TokenKind.String;
                            return nodeCount;
                        }

                    case 41:
                        {
                            // A closing parenthesis outside a string is not a valid token start.
                            // It ends the loop and falls through to the error result below.
                            node = TokenKind.Invalid;
                            recent = false;
                        }
                        break;

                    // One angle bracket opens a hex string, and a doubled one opens a dictionary.
                    // For a hex string, the peeked byte is pushed back so its first digit is not
                    // lost.
                    case 60:
                        {
                            renderLine = this.activeContainer.ReadByte();

                            if (renderLine == 60)
                            {
                                node = TokenKind.DictionaryStart;
                            }
                            else
                            {
                                this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                                nodeCount = this.BuildResource(activeContainer);
                                node = TokenKind.String;
                            }

                            return nodeCount;
                        }

                    // A single closing angle bracket outside a hex string is treated like the
                    // stray parenthesis above. Only a doubled one closes a dictionary.
                    case 62:
                        {
                            renderLine = this.activeContainer.ReadByte();

                            if (renderLine == 62)
                            {
                                node = TokenKind.DictionaryEnd;
                                return nodeCount;
                            }

                            node = TokenKind.Invalid;
                            recent = false;
                        }
                        break;

                    case 91:
                        {
                            node = TokenKind.ArrayStart;
                            return nodeCount;
                        }

                    case 93:
                        {
                            node = TokenKind.ArrayEnd;
                            return nodeCount;
                        }

                    case 123:
                        {
                            node = TokenKind.ProcedureStart;
                            return nodeCount;
                        }

                    case 125:
                        {
                            node = TokenKind.ProcedureEnd;
                            return nodeCount;
                        }

                    // Number bytes are pushed back so LoadPane sees the sign, digit or point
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
                            this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                            nodeCount = this.LoadPane(activeContainer, out node);
                            return nodeCount;
                        }

                    // End of stream is reported as its own kind with a count of zero.
                    case -1:
                        {
                            node = TokenKind.EndOfFile;
                            return nodeCount;
                        }

                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        {
                            this.OrderActivity();
                        }
                        break;

                    // Any other byte starts a bare word. It is read like a name and then
                    // classified as a keyword or the default kind.
                    default:
                        {
                            this.activeContainer.Seek(-1L, System.IO.SeekOrigin.Current);
                            nodeCount = this.UncheckDisk(activeContainer);
                            node = InsertServer(activeContainer, nodeCount);
                            return nodeCount;
                        }
                }
            }

            // Reached only after a stray closing delimiter. The result of -1 marks the token as
            // invalid rather than empty.
            node = TokenKind.Invalid;
            return -1;
        }
    }
}
