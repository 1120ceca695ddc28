/*
 * Encrypts and decrypts PDF object data with RC4, using a separate key for each object from
 * GetObjectEncryptionKey. It also builds the encryption dictionary that describes the scheme.
 * Every entry point calls SetupRC4 with the object's key before it touches the inherited stateRC4
 * array. Because RC4 XORs the data with a keystream, the same operation both encrypts and
 * decrypts. The piecewise methods keep their keystream position in two index fields between calls.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Represents RC4 security handler.
    /// </summary>
    public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
    {
        #region Private members

        /// <summary>
        /// These indices carry the keystream position from one EncryptPart call to the next;
        /// BeginEncrypt resets them to zero.
        /// </summary>
        int streamIndexI;
        int streamIndexJ;

        #endregion Private members

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfRc4SecurityHandler"/> class.
        /// </summary>
        public PdfRc4SecurityHandler() : base()
        {
            // Setting base.KeySize directly skips the override's check against EncryptMetadata.
            base.KeySize = 128;
        }

        /// <summary>
        /// Gets or sets the encryption key size in bits.
        /// </summary>
        /// <value>
        /// The encryption key size in bits.
        /// </value>
        /// <exception cref="System.ArgumentOutOfRangeException">Valid values for KeySize property are 40 and 128.</exception>
        public override int KeySize
        {
            get
            {
                return base.KeySize;
            }
            set
            {
                // Only 40 and 128 are accepted, and 40 is rejected when EncryptMetadata is false.
                switch (value)
                {
                    case 40:
                    case 128:
                        if (!EncryptMetadata && value == 40)
                        {
                            throw new ArgumentOutOfRangeException("KeySize", "When EncryptMetadata is false the only valid value for KeySize property is 128.");
                        }

                        base.KeySize = value;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 40 and 128.");
                }
            }
        }

        /// <summary>
        /// Produces the RC4 keystream one byte at a time, starting from i = j = 0, so it must
        /// directly follow a SetupRC4 call; it changes stateRC4 as it goes.
        /// </summary>
        void TransformRC4(Stream source, Stream destination)
        {
            byte temp;
            int i = 0;
            int j = 0;
            int value = 0;

            while ((value = source.ReadByte()) != -1)
            {
                i = (i + 1) & 0xFF;
                j = (stateRC4[i] + j) & 0xFF;

                temp = stateRC4[i];
                stateRC4[i] = stateRC4[j];
                stateRC4[j] = temp;

                // The keystream byte is the state entry at (S[i] + S[j]) mod 256.
                value ^= stateRC4[(stateRC4[i] + stateRC4[j]) & 0xFF];

                destination.WriteByte((byte)value);
            }
        }

        /// <summary>
        /// Writes the transformed bytes into a new in-memory PdfBlockStream and returns it.
        /// </summary>
        PdfStream TransformRC4(Stream source)
        {
            PdfBlockStream returnStream = new PdfBlockStream();

            TransformRC4(source, returnStream);

            return returnStream;
        }

        /// <summary>
        /// The output is the same length as the input, because RC4 adds no IV or padding.
        /// </summary>
        internal override byte[] Encrypt(byte[] objectBlob, int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            byte[] encryptedData = new byte[objectBlob.Length];

            EncryptRC4(objectBlob, 0, objectBlob.Length, encryptedData);

            return encryptedData;
        }

        /// <summary>
        /// Decryption is the same XOR with a keystream from the same per-object key, so it reuses
        /// EncryptRC4.
        /// </summary>
        internal override byte[] DecryptCore(byte[] data, int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            byte[] decryptedData = new byte[data.Length];

            EncryptRC4(data, 0, data.Length, decryptedData);

            return decryptedData;
        }

        /// <summary>
        /// Must be called before EncryptPart, so that the state matches this object's key and the
        /// indices start at zero.
        /// </summary>
        internal override void BeginEncrypt(int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            streamIndexI = 0;
            streamIndexJ = 0;
        }

        /// <summary>
        /// Continues the keystream from the saved indices, so the concatenated chunks match a
        /// single pass over the whole data.
        /// </summary>
        internal override void EncryptPart(byte[] buffer, int offset, int count, Stream destination)
        {
            byte temp;
            byte[] encryptedBuffer = new byte[count];

            for (int k = 0; k < count; k++)
            {
                streamIndexI = (streamIndexI + 1) & 0xFF;
                streamIndexJ = (stateRC4[streamIndexI] + streamIndexJ) & 0xFF;

                temp = stateRC4[streamIndexI];
                stateRC4[streamIndexI] = stateRC4[streamIndexJ];
                stateRC4[streamIndexJ] = temp;

                encryptedBuffer[k] = (byte)(buffer[offset + k] ^ stateRC4[(stateRC4[streamIndexI] + stateRC4[streamIndexJ]) & 0xFF]);
            }

            destination.Write(encryptedBuffer, 0, count);
        }

        /// <summary>
        /// Nothing to flush, since RC4 is a stream cipher and writes every byte as soon as it is
        /// processed.
        /// </summary>
        internal override void EndEncrypt(Stream destination)
        {
        }

        /// <summary>
        /// Encrypts directly from source to destination under the object's key.
        /// </summary>
        internal override void EncryptStream(Stream source, Stream destination, int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            TransformRC4(source, destination);
        }

        internal override Stream Encrypt(Stream objectBlobStream, int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            return TransformRC4(objectBlobStream);
        }

        internal override Stream DecryptCore(Stream data, int objectNumber, int objectGeneration)
        {
            byte[] encryptionObjectKey = GetObjectEncryptionKey(objectNumber, objectGeneration, null);

            SetupRC4(encryptionObjectKey, 0, encryptionObjectKey.Length);

            return TransformRC4(data);
        }

        /// <summary>
        /// Chooses the version: /V 4 /R 4 when metadata is left unencrypted, /V 2 /R 3 for 128-bit
        /// keys, and /V 1 /R 2 for 40-bit keys.
        /// </summary>
        internal override PdfCosDictionaryContainer CreateEncryptionDictionary()
        {
            int vnum, rnum;
            int keyLength = KeySize;

            if (!EncryptMetadata)
            {
                vnum = 4;
                rnum = 4;
            }
            else if (KeySize == 128)
            {
                vnum = 2;
                rnum = 3;
            }
            else
            {
                vnum = 1;
                rnum = 2;
            }

            PdfCosDictionaryContainer encryptionDictionary = base.CreateEncryptionDictionary();

            encryptionDictionary["/O"] = new Core.Cos.PdfCosString(ownerKey);
            encryptionDictionary["/U"] = new Core.Cos.PdfCosString(userKey);
            // Permissions is written as a signed 32-bit number.
            encryptionDictionary["/P"] = new Core.Cos.PdfCosNumber((int)Permissions);
            encryptionDictionary["/V"] = new Core.Cos.PdfCosNumber(vnum);
            encryptionDictionary["/R"] = new Core.Cos.PdfCosNumber(rnum);

            // Only the V4 form needs a crypt filter; it declares RC4 with /V2 and gives the key
            // length in bits.
            if (vnum == 4 && rnum == 4)
            {
                encryptionDictionary["/StmF"] = new Core.Cos.PdfCosName("/StdCF");
                encryptionDictionary["/StrF"] = new Core.Cos.PdfCosName("/StdCF");

                PdfCosDictionary stdCF = new PdfCosDictionary();

                stdCF["/CFM"] = new Core.Cos.PdfCosName("/V2");
                stdCF["/AuthEvent"] = new Core.Cos.PdfCosName("/DocOpen");
                stdCF["/Length"] = new Core.Cos.PdfCosNumber(keyLength);

                // create CF dictionary

                Core.Cos.PdfCosDictionary cfDictionary = new Core.Cos.PdfCosDictionary();

                cfDictionary["/StdCF"] = stdCF;

                encryptionDictionary["/CF"] = cfDictionary;

                // add EncryptMetadata
                if (!EncryptMetadata)
                {
                    encryptionDictionary["/EncryptMetadata"] = new Core.Cos.PdfCosBoolean(false);
                }
            }

            return encryptionDictionary;
        }
    }
}
