using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF name escaping (#xx) and byte-level lexer helpers.
    /// </summary>
    internal static class PdfLexerUtils
    {
        /// <summary>
        /// Escapes a name body. A '#' already followed by two hex digits is kept as an escape.
        /// </summary>
        internal static string EscapeName(string name)
        {
            return EscapeName(name, false);
        }

        /// <summary>
        /// Escapes a name; with hasSlash the leading '/' is written as is.
        /// </summary>
        internal static string EscapeName(string name, bool hasSlash)
        {
            if (name == null)
                return null;

            StringBuilder sb = new StringBuilder(name.Length + 8);
            int start = 0;
            if (hasSlash && name.StartsWith("/"))
            {
                sb.Append('/');
                start = 1;
            }

            for (int i = start; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '#' && i + 2 < name.Length && IsHex(name[i + 1]) && IsHex(name[i + 2]))
                {
                    sb.Append(c);
                }
                else if (c > 0x20 && c < 0x7F && "()<>[]{}/%#".IndexOf(c) < 0)
                {
                    sb.Append(c);
                }
                else
                {
                    byte[] bytes = c > 0xFF ? Encoding.UTF8.GetBytes(c.ToString()) : new byte[] { (byte)c };
                    foreach (byte b in bytes)
                    {
                        sb.Append('#').Append(b.ToString("X2"));
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decodes the #xx escapes of a name body.
        /// </summary>
        internal static string UnescapeName(string name)
        {
            if (name == null || name.IndexOf('#') < 0)
                return name;

            StringBuilder sb = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '#' && i + 2 < name.Length && IsHex(name[i + 1]) && IsHex(name[i + 2]))
                {
                    sb.Append((char)System.Convert.ToInt32(name.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    sb.Append(name[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// True for the PDF white-space bytes.
        /// </summary>
        internal static bool IsWhiteSpace(int c)
        {
            return c == 0x20 || c == 0x0A || c == 0x0D || c == 0x09 || c == 0x0C || c == 0x00;
        }

        /// <summary>
        /// Position of token in buffer at or after start, or -1.
        /// </summary>
        internal static int IndexOf(byte[] buffer, int start, byte[] token)
        {
            for (int i = start; i <= buffer.Length - token.Length; i++)
            {
                int j = 0;
                while (j < token.Length && buffer[i + j] == token[j])
                {
                    j++;
                }
                if (j == token.Length)
                    return i;
            }

            return -1;
        }

        private static bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }
    }
}
