/*
 * Gives multi-byte PdfEncoding subclasses a base whose members do nothing. MapCode ignores its
 * input, GetCode returns -1, GetCharacters, Encode(string) and Decode return null, and Encode into
 * a buffer returns 0.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class MultiByteEncoding : Core.Encodings.PdfEncoding
    {
        public MultiByteEncoding()
        {
        }

        internal override void MapCode(int code, string name)
        {
        }

        internal override int GetCode(char character)
        {
            return -1;
        }

        internal override char[] GetCharacters(int code)
        {
            return null;
        }

        internal override byte[] Encode(string text)
        {
            return null;
        }

        internal override int Encode(string text, byte[] buffer)
        {
            return 0;
        }

        internal override string Decode(byte[] data, int offset, int count)
        {
            return null;
        }
    }
}
