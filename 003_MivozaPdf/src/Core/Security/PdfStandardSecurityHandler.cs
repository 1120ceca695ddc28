/*
 * Derives and checks the keys of password-based PDF encryption, and holds the passwords,
 * permission bits, revision and key size that derived handlers use. On write, ComputeKeys pads
 * both passwords, builds the O value, hashes it with the permissions and document ID into the file
 * key, and then builds U; CreateEncryptionDictionary emits those arrays. On read,
 * FromEncryptionDictionary lets ReadEncryptionDictionary pick an RC4 or AES handler and fill its
 * settings, then tries the supplied password first as user and then as owner password. The MD5,
 * RC4 and SHA-2 steps share the mutable md5Hash and stateRC4 fields, so key derivations on one
 * instance overwrite each other's intermediate state.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Implements Standard PDF security handler.
    /// </summary>
    public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
    {
        #region variables

        /// <summary>
        /// Permission flag bits as they appear in the /P value: bits 3, 4, 5, 6, 9, 10, 11 and 12,
        /// counting the lowest bit as bit 1.
        /// </summary>
        private const long PrintPermission = 4;
        private const long DocumentChangePermission = 8;
        private const long ContentExtractionPermission = 16;
        private const long AnnotationsAndFieldsEditPermission = 32;
        private const long FormsFillPermission = 256;
        private const long AccessibilityExtractionPermission = 512;
        private const long DocumentAssemblyPermission = 1024;
        private const long HighQualityPrintPermission = 2048;

        private bool m_encryptMetadata;

        private string m_userPassword;
        private string m_ownerPassword;
        private int m_keySize;

        private int m_revision;
        private bool m_checkActivity;
        /// <summary>
        /// Full /P value. Each flag property toggles only its own bit and leaves every other bit
        /// unchanged, including the high ones.
        /// </summary>
        private long m_access;

        // generated key for encryption/decryption
        private byte[] m_objectKey;
        /// <summary>
        /// Number of MD5 digest bytes used as a per-object key. It is the file key length plus 5,
        /// capped at 16, which gives 10 for 40-bit keys and 16 for 128-bit keys.
        /// </summary>
        private int m_objectKeyLength;

        /// <summary>
        /// MD5 instance shared by all derivation steps. DeriveKeys and the pre-256 owner check
        /// create it anew, and it is reset inside the 50-round file key loop.
        /// </summary>
        internal Md5Hash md5Hash;

        /// <summary>
        /// Source bytes of the padded user password. They come from the WinAnsi-encoded
        /// UserPassword or, after an owner check, from the 32 bytes recovered out of O.
        /// </summary>
        private byte[] m_userPasswordBytes;

        /// <summary>
        /// Fixed 32 bytes that fill short passwords and stand in for absent ones.
        /// </summary>
        private byte[] m_padding = { (byte) 0x28, (byte) 0xBF, (byte) 0x4E, (byte) 0x5E, (byte) 0x4E, (byte) 0x75,
            (byte) 0x8A, (byte) 0x41, (byte) 0x64, (byte) 0x00, (byte) 0x4E, (byte) 0x56, (byte) 0xFF, (byte) 0xFA,
            (byte) 0x01, (byte) 0x08, (byte) 0x2E, (byte) 0x2E, (byte) 0x00, (byte) 0xB6, (byte) 0xD0, (byte) 0x68,
            (byte) 0x3E, (byte) 0x80, (byte) 0x2F, (byte) 0x0C, (byte) 0xA9, (byte) 0xFE, (byte) 0x64, (byte) 0x53,
            (byte) 0x69, (byte) 0x7A};

        /// <summary>
        /// RC4 permutation shared by SetupRC4 and EncryptRC4. Every SetupRC4 call overwrites it, so
        /// it only holds the state of the most recent key.
        /// </summary>
        protected byte[] stateRC4 = new byte[256];

        // hash according to rev 3
        protected byte[] ownerKey = new byte[32];
        /// <summary>
        /// Exactly 32 bytes: the password cut to 32 bytes or extended with leading padding bytes.
        /// It is the only input to the owner digest.
        /// </summary>
        private byte[] m_paddedOwnerPassword = new byte[32];
        /// <summary>
        /// U value, 32 bytes. For 128-bit or revision 3 keys only its first 16 bytes are meaningful
        /// and compared.
        /// </summary>
        protected byte[] userKey = new byte[32];
        private byte[] m_paddedUserPassword = new byte[32];

        #endregion

        #region public functions

        /// <summary>
        /// Initializes new instance of PdfStandardSecurityHandler class.
        /// </summary>
        public PdfStandardSecurityHandler()
        {
            // Permits everything by default: all 32 bits are set except the two lowest, giving
            // 4294967292, which CreateEncryptionDictionary writes as -4.
            m_access = 0xFFFFFFFC;
            m_userPassword = null;
            m_ownerPassword = null;
            m_keySize = 128;
            m_encryptMetadata = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document metadata is encrypted.
        /// </summary>
        public bool EncryptMetadata
        {
            get { return m_encryptMetadata; }
            set
            {
                m_encryptMetadata = value;
                // Turning metadata encryption on raises a 40-bit key to 128 bits, and turning it
                // off leaves the size alone. A later KeySize assignment can still set 40, which is
                // why ReadEncryptionDictionary assigns KeySize after this property.
                if (m_encryptMetadata && m_keySize == 40) { m_keySize = 128; }
            }
        }

        /// <summary>
        /// Sets user password to the document.
        /// </summary>
        public string UserPassword
        {
            get { return m_userPassword; }
            set
            {
                m_userPassword = value;
                // The password is encoded at assignment so PadPasswords works on bytes. A null
                // password clears the bytes, and PadPasswords then uses the padding bytes alone.
                m_userPasswordBytes = m_userPassword != null ? WinAnsiEncoding.Instance.Encode(m_userPassword) : null;
            }
        }

        /// <summary>
        /// Gets or sets the owner password.
        /// </summary>
        public string OwnerPassword
        {
            get { return m_ownerPassword; }
            set { m_ownerPassword = value; }
        }

        /// <summary>
        /// Gets or sets the size of the encryption key.
        /// </summary>
        public virtual int KeySize
        {
            get { return m_keySize; }
            set { m_keySize = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow printing the document.
        /// </summary>
        public bool EnablePrint
        {
            // Example for all flag properties: the default 0xFFFFFFFC has the value-4 bit set, so
            // this getter returns true; setting false yields 0xFFFFFFF8.
            get { return (m_access & PrintPermission) == PrintPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | PrintPermission;
                }
                else
                {
                    m_access = m_access & ~PrintPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow high quality printing.
        /// </summary>
        public bool HighQualityPrint
        {
            // Independent of EnablePrint: clearing the value-4 bit leaves the value-2048 bit set,
            // so this getter can stay true while printing is off.
            get { return (m_access & HighQualityPrintPermission) == HighQualityPrintPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | HighQualityPrintPermission;
                }
                else
                {
                    m_access = m_access & ~HighQualityPrintPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow doument changes.
        /// </summary>
        public bool EnableDocumentChange
        {
            get { return (m_access & DocumentChangePermission) == DocumentChangePermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | DocumentChangePermission;
                }
                else
                {
                    m_access = m_access & ~DocumentChangePermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow modify annotations and form fields.
        /// </summary>
        public bool EnableAnnotationsAndFieldsEdit
        {
            get { return (m_access & AnnotationsAndFieldsEditPermission) == AnnotationsAndFieldsEditPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | AnnotationsAndFieldsEditPermission;
                }
                else
                {
                    m_access = m_access & ~AnnotationsAndFieldsEditPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow only fill in an a interactive form fields and signing.
        /// </summary>
        public bool EnableFormsFill
        {
            get { return (m_access & FormsFillPermission) == FormsFillPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | FormsFillPermission;
                }
                else
                {
                    m_access = m_access & ~FormsFillPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow assemble the document.
        /// </summary>
        public bool EnableDocumentAssembly
        {
            get { return (m_access & DocumentAssemblyPermission) == DocumentAssemblyPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | DocumentAssemblyPermission;
                }
                else
                {
                    m_access = m_access & ~DocumentAssemblyPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow content extraction.
        /// </summary>
        public bool EnableContentExtraction
        {
            get { return (m_access & ContentExtractionPermission) == ContentExtractionPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | ContentExtractionPermission;
                }
                else
                {
                    m_access = m_access & ~ContentExtractionPermission;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow extraction of text and graphics for the purposes of accessibility.
        /// </summary>
        public bool EnableContentExtractionForAccessibility
        {
            get { return (m_access & AccessibilityExtractionPermission) == AccessibilityExtractionPermission; }
            set
            {
                if (value)
                {
                    m_access = m_access | AccessibilityExtractionPermission;
                }
                else
                {
                    m_access = m_access & ~AccessibilityExtractionPermission;
                }
            }
        }

        #endregion

        #region protected properties

        /// <summary>
        /// The /R value. Together with KeySize it chooses between the single-pass and the
        /// 50-round/20-pass derivations.
        /// </summary>
        internal int Revision
        {
            get { return m_revision; }
            set { m_revision = value; }
        }

        internal bool CheckActivity
        {
            get { return m_checkActivity; }
            set { m_checkActivity = value; }
        }

        /// <summary>
        /// Raw /P value. Only its lowest 32 bits enter the file key.
        /// </summary>
        internal long Permissions
        {
            get { return m_access; }
            set { m_access = value; }
        }

        #endregion

        /// <summary>
        /// Calculates the encryption keys from the passwords and security handler parameters.
        /// </summary>
        internal override void ComputeKeys()
        {
            // Null tells DeriveKeys to compute the O value from the owner password instead of
            // copying one.
            DeriveKeys(null);
        }

        /// <summary>
        /// The order of steps matters. ComputeOwnerKey needs both padded passwords,
        /// ComputeEncryptionKey hashes the finished ownerKey, and ComputeUserKey encrypts with the
        /// resulting m_objectKey. A non-null key is an existing O value whose first 32 bytes are
        /// copied verbatim.
        /// </summary>
        internal virtual void DeriveKeys(byte[] key)
        {
            md5Hash = new Md5Hash();

            PadPasswords();
            ComputeOwnerKey(key);
            ComputeEncryptionKey();
            ComputeUserKey();

            // The per-object key covers the file key plus 5 bytes of object number and generation,
            // capped by MD5's 16 bytes: 16+5 gives 16 and 5+5 gives 10.
            if (m_keySize == 128)
                m_objectKeyLength = 16;
            else
                m_objectKeyLength = 10;
        }

        /// <summary>
        /// Each result is the first bytes of the password followed by the leading padding bytes.
        /// For a 3-byte password, bytes 0..2 hold the password and bytes 3..31 hold padding bytes
        /// 0..28.
        /// </summary>
        private void PadPasswords()
        {
            // pad the user password
            if (m_userPasswordBytes == null)
                Array.Copy(m_padding, 0, m_paddedUserPassword, 0, 32);
            else
            {
                // Passwords longer than 32 bytes are cut to their first 32 bytes.
                Array.Copy(m_userPasswordBytes, 0, m_paddedUserPassword, 0, Math.Min(m_userPasswordBytes.Length, 32));
                if (m_userPasswordBytes.Length < 32)
                    Array.Copy(m_padding, 0, m_paddedUserPassword, m_userPassword.Length, 32 - m_userPasswordBytes.Length);
            }

            // pad the owner password
            byte[] oKey = m_ownerPassword != null ? WinAnsiEncoding.Instance.Encode(m_ownerPassword) : null;
            // A null or empty owner password is padded exactly like an absent user password, so
            // the owner digest then depends on the padding alone.
            if (oKey == null || oKey.Length == 0)
            {
                Array.Copy(m_padding, 0, m_paddedOwnerPassword, 0, 32);
            }
            else
            {
                Array.Copy(oKey, 0, m_paddedOwnerPassword, 0, Math.Min(oKey.Length, 32));
                if (m_ownerPassword.Length < 32)
                    Array.Copy(m_padding, 0, m_paddedOwnerPassword, m_ownerPassword.Length, 32 - m_ownerPassword.Length);
            }
        }

        private void ComputeEncryptionKey()
        {
            // compute encryption key
            m_objectKey = new byte[m_keySize == 128 ? 16 : 5];

            // File key input, in order: the 32-byte padded user password, the 32-byte O value, 4
            // permission bytes, the document ID, and four 0xFF bytes only when metadata is left
            // unencrypted.
            MemoryStream stream = new MemoryStream();
            stream.Write(m_paddedUserPassword, 0, m_paddedUserPassword.Length);
            stream.Write(ownerKey, 0, ownerKey.Length);

            long perm = Permissions;
            byte[] permBytes = new byte[4];
            // The low 32 bits are stored least significant byte first. A /P of -4 and the default
            // 0xFFFFFFFC both give the bytes FC FF FF FF here.
            permBytes[0] = (byte)perm;
            permBytes[1] = (byte)(perm >> 8);
            permBytes[2] = (byte)(perm >> 16);
            permBytes[3] = (byte)(perm >> 24);
            stream.Write(permBytes, 0, 4);

            // Without a document ID this part simply contributes no bytes.
            if (documentID != null)
                stream.Write(documentID, 0, documentID.Length);
            if (!m_encryptMetadata)
            {
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
            }

            byte[] hash = md5Hash.ComputeHash(stream.ToArray());
            // The digest is cut to 5 or 16 bytes before strengthening, so each later round
            // rehashes only that key-sized prefix.
            Array.Copy(hash, 0, m_objectKey, 0, m_objectKey.Length);
            if (m_keySize == 128 || m_revision == 3)
            {
                // For 128-bit or revision 3 keys, fifty more MD5 rounds run, each over the current
                // key bytes and copied back into the same array.
                for (int k = 0; k < 50; ++k)
                {
                    Array.Copy(md5Hash.ComputeHash(m_objectKey), 0, m_objectKey, 0, m_objectKey.Length);
                    md5Hash.Reset();
                }
            }
        }

        private void ComputeOwnerKey(byte[] key)
        {
            if (key == null)
            {
                // The digest of the padded owner password is the only secret input to the RC4 key
                // that encrypts the padded user password.
                byte[] digest = md5Hash.ComputeHash(m_paddedOwnerPassword);
                if (m_keySize == 128 || m_revision == 3)
                {
                    for (int k = 0; k < 50; ++k)
                    {
                        digest = md5Hash.ComputeHash(digest);
                    }
                }
                // 40-bit keys use the first 5 digest bytes and 128-bit keys the first 16.
                byte[] key2 = new byte[m_keySize == 128 ? 16 : 5];
                Array.Copy(digest, 0, key2, 0, key2.Length);
                SetupRC4(key2, 0, key2.Length);
                // The owner key is the padded user password encrypted with a key derived only from
                // the owner password. That is what lets ValidateOwnerPassword recover the user password.
                EncryptRC4(m_paddedUserPassword, 0, ownerKey.Length, ownerKey);
                if (m_keySize == 128 || m_revision == 3)
                {
                    // XOR rounds 1..19 follow the initial pass, which is round 0. ValidateOwnerPassword
                    // replays them in reverse.
                    for (int k = 1; k < 20; ++k)
                    {
                        // Round k uses the digest prefix with every byte XORed by k. In round 3,
                        // for example, a digest byte of 0x10 becomes 0x13.
                        for (int j = 0; j < key2.Length; ++j)
                            key2[j] = (byte)(digest[j] ^ k);
                        SetupRC4(key2, 0, key2.Length);
                        EncryptRC4(ownerKey, 0, ownerKey.Length, ownerKey);
                    }
                }
            }
            else
            {
                // Only the first 32 bytes of the supplied O value are used.
                Array.Copy(key, 0, ownerKey, 0, ownerKey.Length);
            }
        }

        private void ComputeUserKey()
        {
            // calculate user hash according to revision 
            if (m_keySize == 128 || m_revision == 3)
            {
                // For 128-bit or revision 3 keys, the MD5 of the padding bytes and document ID is
                // RC4-encrypted with the file key. It then goes through 19 more passes whose keys
                // are the file key bytes XORed with 1 to 19.
                MemoryStream md5 = new MemoryStream();
                md5.Write(m_padding, 0, m_padding.Length);
                if (documentID != null)
                    md5.Write(documentID, 0, documentID.Length);
                byte[] digest = md5Hash.ComputeHash(md5.ToArray());
                Array.Copy(digest, 0, userKey, 0, 16);

                SetupRC4(m_objectKey, 0, m_objectKey.Length);
                // All 32 bytes are encrypted, but only the first 16 matter, because the loop below
                // rewrites the last 16.
                EncryptRC4(userKey, 0, userKey.Length, userKey);

                // do the xor loop
                for (int k = 1; k < 20; k++)
                {
                    for (int j = 0; j < m_objectKey.Length; j++)
                        digest[j] = (byte)(m_objectKey[j] ^ k);

                    // digest is reused as a key buffer, and only its first m_objectKey.Length
                    // bytes (5 or 16) form each pass's key.
                    SetupRC4(digest, 0, m_objectKey.Length);
                    EncryptRC4(userKey, 0, 16, userKey);
                }

                // fill the rest with arbitrary padding
                Random R = new Random();
                for (int j = 16; j < 32; j++)
                    userKey[j] = (byte)R.Next(256);
            }
            else
            {
                // Revision 2: U is the padding bytes RC4-encrypted once with the file key, and
                // ValidateUserPassword compares all 32 bytes of it.
                SetupRC4(m_objectKey, 0, m_objectKey.Length);
                EncryptRC4(m_padding, 0, m_padding.Length, userKey);
            }
        }

        /// <summary>
        /// Get encryption key for pdf object with specified id.
        /// </summary>
        /// <param name="objectID">Pdf object number.</param>
        /// <param name="generationNumber">Pdf object generation number.</param>
        /// <param name="salt">Salt. Should be NULL for all objects except object stream.</param>
        /// <returns>Pdf object encryption key.</returns>
        protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
        {

            // The object number takes 3 bytes and the generation 2, least significant byte first,
            // and higher bytes are dropped. Object 12, generation 0 gives 0C 00 00 00 00.
            byte[] extra = new byte[5];
            extra[0] = (byte)objectID;
            extra[1] = (byte)(objectID >> 8);
            extra[2] = (byte)(objectID >> 16);
            extra[3] = (byte)generationNumber;
            extra[4] = (byte)(generationNumber >> 8);

            MemoryStream stream = new MemoryStream();
            stream.Write(m_objectKey, 0, m_objectKey.Length);
            stream.Write(extra, 0, extra.Length);
            if (salt != null)
                stream.Write(salt, 0, salt.Length);

            // The key is the first m_objectKeyLength bytes of MD5(file key, these 5 bytes, salt).
            // m_objectKey, m_objectKeyLength and md5Hash must already be set by DeriveKeys.
            byte[] key = md5Hash.ComputeHash(stream.ToArray());
            byte[] result = new byte[m_objectKeyLength];
            Array.Copy(key, 0, result, 0, m_objectKeyLength);

            return result;
        }

        /// <summary>
        /// Sets the RC4 key.
        /// </summary>
        /// <param name="key">decryption key.</param>
        protected void SetupRC4(byte[] key, int offset, int length)
        {
            // index1 walks the key cyclically: with length 5 it visits key bytes 0,1,2,3,4,0,…
            // over the 256 swaps. A length of 0 makes the modulo throw.
            int index1 = 0;
            int index2 = 0;

            // Starts from the identity permutation before mixing in the key.
            for (int k = 0; k < 256; ++k)
                stateRC4[k] = (byte)k;

            for (int i = 0; i < 256; ++i)
            {
                index2 = (key[index1 + offset] + stateRC4[i] + index2) & 0xff;
                byte temp = stateRC4[i];
                stateRC4[i] = stateRC4[index2];
                stateRC4[index2] = temp;
                index1 = (index1 + 1) % length;
            }
        }

        /// <summary>
        /// Encrypt or decrypt data with the RC4 algotithm.
        /// </summary>
        /// <param name="dataIn">sorce data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="length">Data length.</param>
        /// <param name="dataOut">Encrypted or decrypted data.</param>
        protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
        {
            // length becomes the exclusive end index in dataIn.
            length += offset;
            byte v;
            // i and j restart at 0 on every call while stateRC4 keeps the permutation left by the
            // previous call. That is why each independent pass in this class is preceded by its
            // own SetupRC4.
            int i = 0, j = 0;
            for (int x = offset; x < length; x++)
            {
                i = (i + 1) & 0xff;
                j = (stateRC4[i] + j) & 0xff;

                v = stateRC4[i];
                stateRC4[i] = stateRC4[j];
                stateRC4[j] = v;
                // Output starts at index 0 of dataOut whatever the offset. With offset 0 and the
                // same array for input and output, the transform runs in place, as the owner and
                // user key code relies on.
                dataOut[x - offset] = (byte)(dataIn[x] ^ stateRC4[(stateRC4[i] + stateRC4[j]) & 0xff]);
            }
        }

        /// <summary>
        /// Verifies the user password. 
        /// </summary>
        /// <param name="userValue">U value of the encryption dictionary.</param>
        /// <param name="ownerValue">O value of the encryption dictionary.</param>
        /// <returns>Returns true if password validation was successfull, otherwise false.</returns>
        internal bool ValidateUserPassword(byte[] userValue, byte[] ownerValue)
        {

            // Starts true and flips on the first byte mismatch.
            bool isValid = true;
            if (m_keySize == 256)
            {
                byte[] vsalt = new byte[8];
                byte[] ksalt = new byte[8];
                // U bytes 32..39 are the validation salt and bytes 40..47 the key salt. This
                // requires U to be at least 48 bytes, which ReadEncryptionDictionary enforces for 256-bit
                // keys.
                Array.Copy(userValue, 32, vsalt, 0, 8);
                Array.Copy(userValue, 40, ksalt, 0, 8);

                // A null password counts as empty. SaslPrep runs before UTF-8 encoding, the bytes
                // are capped at 127, and SHA-256 is taken over password plus 8-byte validation
                // salt.
                string pass = m_userPassword ?? "";
                string pass2 = SaslPrep.Prepare(pass);
                byte[] bb = System.Text.Encoding.UTF8.GetBytes(pass2);
                int len = bb.Length > 127 ? 127 : bb.Length;
                byte[] passwordBytes = new byte[len + 8];
                System.Array.Copy(bb, 0, passwordBytes, 0, len);
                System.Array.Copy(vsalt, 0, passwordBytes, len, 8);

                Sha256Hash xalg256 = new Sha256Hash();
                byte[] hash = xalg256.ComputeHash(passwordBytes);

                // Revision 6 feeds that digest into the iterated hash, which must see the same
                // 127-byte-capped password.
                if (m_revision == 6)
                {
                    if (len < bb.Length)
                    {
                        byte[] cc = new byte[len];
                        System.Buffer.BlockCopy(bb, 0, cc, 0, len);
                        bb = cc;
                    }
                    hash = ComputeStrongHash(bb, hash, null);
                }
                // Only the first 32 bytes of U, its hash part, are compared.
                for (int k = 0; k < 32; k++)
                {
                    if (userValue[k] != hash[k])
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            else
            {
                // Passing the stored O value makes DeriveKeys copy it rather than derive it from
                // the owner password, so U is recomputed against the document's own O.
                DeriveKeys(ownerValue);
                // 128-bit and revision 3 keys compare 16 bytes because the rest of U is random
                // fill. Revision 2 compares all 32.
                int length = (m_keySize == 128 || m_revision == 3) ? 16 : 32;
                for (int k = 0; k < length; k++)
                {
                    if (userValue[k] != userKey[k])
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Verifies the owner password. 
        /// </summary>
        /// <param name="userValue">U value of the encryption dictionary.</param>
        /// <param name="ownerValue">O value of the encryption dictionary.</param>
        /// <returns>Returns true if password validation was successfull, otherwise false.</returns>
        internal bool ValidateOwnerPassword(byte[] userValue, byte[] ownerValue)
        {
            // Without an O value there is nothing to decrypt or compare, so the owner check fails.
            if (ownerValue == null)
                return false;

            if (m_keySize == 256)
            {
                byte[] vsalt = new byte[8];
                byte[] ksalt = new byte[8];
                Array.Copy(ownerValue, 32, vsalt, 0, 8);
                Array.Copy(ownerValue, 40, ksalt, 0, 8);

                string pass = m_ownerPassword ?? "";
                string pass2 = SaslPrep.Prepare(pass);
                byte[] bb = System.Text.Encoding.UTF8.GetBytes(pass2);
                int len = bb.Length > 127 ? 127 : bb.Length;
                // Hash input is the password (at most 127 bytes), the owner validation salt from O
                // bytes 32..39, and the first 48 bytes of U. A 10-byte password gives a 66-byte
                // buffer.
                byte[] passwordBytes = new byte[len + 8 + 48];
                System.Array.Copy(bb, 0, passwordBytes, 0, len);
                System.Array.Copy(vsalt, 0, passwordBytes, len, 8);
                System.Array.Copy(userValue, 0, passwordBytes, len + 8, 48);

                Sha256Hash xalg256 = new Sha256Hash();
                byte[] hash = xalg256.ComputeHash(passwordBytes);
                if (m_revision == 6)
                {
                    // The iterated hash appends u in full on every repetition, so U is cut to 48
                    // bytes to match the SHA-256 input above.
                    if (userValue.Length > 48)
                    {
                        byte[] extra2 = new byte[48];
                        System.Buffer.BlockCopy(userValue, 0, extra2, 0, 48);
                        userValue = extra2;
                    }
                    if (len < bb.Length)
                    {
                        byte[] cc = new byte[len];
                        System.Buffer.BlockCopy(bb, 0, cc, 0, len);
                        bb = cc;
                    }
                    hash = ComputeStrongHash(bb, hash, userValue);
                }

                bool isValid = true;
                for (int k = 0; k < 32; k++)
                {
                    if (ownerValue[k] != hash[k])
                    {
                        isValid = false;
                        break;
                    }
                }
                return isValid;
            }
            else
            {
                // Pre-256 owner check: rebuild the owner-derived RC4 key, decrypt O to recover the
                // padded user password, then run the user check with it.
                md5Hash = new Md5Hash();

                PadPasswords();
                byte[] digest = md5Hash.ComputeHash(m_paddedOwnerPassword);

                if (m_keySize == 128 || m_revision == 3)
                {
                    for (int k = 0; k < 50; ++k)
                    {
                        digest = md5Hash.ComputeHash(digest);
                    }
                }

                byte[] key2 = new byte[m_keySize == 128 ? 16 : 5];
                Array.Copy(digest, 0, key2, 0, key2.Length);

                byte[] usr = new byte[32];

                // A 40-bit revision 2 O was made with a single RC4 pass. Since RC4 decryption is
                // the same operation, one pass recovers it.
                if (m_keySize == 40 && m_revision != 3)
                {
                    SetupRC4(key2, 0, key2.Length);
                    EncryptRC4(ownerValue, 0, usr.Length, usr);
                }
                else
                {
                    Array.Copy(ownerValue, 0, usr, 0, usr.Length);
                    // Passes run from 19 down to 0, undoing ComputeOwnerKey's rounds in reverse.
                    // Pass 0 XORs with 0 and so uses the plain digest prefix of the initial
                    // encryption.
                    for (int j = 19; j >= 0; j--)
                    {
                        for (int t = 0; t < key2.Length; t++)
                            key2[t] = (byte)(digest[t] ^ j);
                        SetupRC4(key2, 0, key2.Length);
                        EncryptRC4(usr, 0, usr.Length, usr);
                    }
                }

                // The recovered 32 bytes become the user password bytes, so PadPasswords inside
                // DeriveKeys copies them without appending padding. The UserPassword string itself
                // is not changed.
                m_userPasswordBytes = usr;

                // The owner password is accepted exactly when the recovered user password
                // reproduces U.
                return ValidateUserPassword(userValue, ownerValue);
            }
        }

        /// <summary>
        /// Calculates the password hash for AESV3 security handler.
        /// </summary>
        /// <param name="password">Document password.</param>
        /// <param name="k">Initial hash value.</param>
        /// <param name="u">U value. It is need only if O key should be validated.</param>
        /// <returns>Password hash.</returns>
        protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
        {
            // Hash chosen per round by index: 0 for SHA-256, 1 for SHA-384, 2 for SHA-512.
            PasswordHashAlgorithm[] x = new PasswordHashAlgorithm[3];
            x[0] = new Sha256Hash();
            x[1] = new Sha384Or512Hash(384);
            x[2] = new Sha384Or512Hash(512);

            byte[] kSalt = new byte[16];
            byte[] k1 = new byte[16];

            int digest = 0;
            // Both buffers are far larger than the biggest repeat block, which is 64 × (127 + 64 +
            // 48) = 15,296 bytes.
            byte[] dataForRep = new byte[65536];

            int len = 1;
            byte[] data = new byte[65536];
            // Runs at least 64 rounds, then continues while the last byte of the newest AES output
            // exceeds i − 32. After round 63, for example, it stops if that byte is 32 or less.
            for (int i = 0; i < 64 || i - 32 < data[len - 1]; i++)
            {
                digest = 0;
                // Builds 64 copies of password, current k and u. k is 32 bytes in the first round
                // and 32, 48 or 64 bytes later, depending on the previous hash.
                for (int j = 0; j < 64; j++)
                {
                    System.Buffer.BlockCopy(password, 0, dataForRep, digest, password.Length);
                    digest += password.Length;
                    System.Buffer.BlockCopy(k, 0, dataForRep, digest, k.Length);
                    digest += k.Length;
                    if (u != null)
                    {
                        System.Buffer.BlockCopy(u, 0, dataForRep, digest, u.Length);
                        digest += u.Length;
                    }
                }
                // len is always a multiple of 64, so the 16-byte block loop below covers it
                // exactly.
                len = digest;

                // Bytes 0..15 and 16..31 of the current k are passed to the CBC cipher as kSalt
                // and k1, so every round uses a new cipher setup.
                System.Buffer.BlockCopy(k, 0, kSalt, 0, 16);
                System.Buffer.BlockCopy(k, 16, k1, 0, 16);

                AesCbcCipher contextAesCbc = new AesCbcCipher();
                contextAesCbc.Init(true, k1, kSalt);

                digest = 0;
                for (; digest < len; digest += 16)
                {
                    contextAesCbc.ProcessBlock(dataForRep, digest, data, digest);
                }

                // compute mod 3 from first 16 bytes of e value
                int colIndex = 0;
                // The hash is picked by the sum of the first 16 output bytes modulo 3. Since 256 ≡
                // 1 (mod 3), this equals those bytes read as one number mod 3. Sixteen bytes of 1
                // sum to 16, giving index 1 and SHA-384.
                for (int mod3x = 0; mod3x < 16; mod3x++)
                {
                    colIndex = colIndex % 3;
                    colIndex += data[mod3x] % 3;
                    colIndex = colIndex % 3;
                }

                // The hash of the whole encrypted buffer becomes k for the next round and for the
                // loop test.
                k = x[colIndex].ComputeHash(data, 0, len);
            }
            // SHA-384 and SHA-512 results are cut to 32 bytes, the length both validators compare.
            if ((k.Length) > 32)
            {
                byte[] b = new byte[32];
                System.Buffer.BlockCopy(k, 0, b, 0, 32);
                k = b;
            }
            return k;
        }

        #region internal functions

        /// <summary>
        /// Encrypts provided data. This handler returns the data unchanged.
        /// </summary>
        /// <param name="data">Data for encryption.</param>
        /// <param name="objectID">Pdf object number.</param>
        /// <param name="generationNumber">Pdf object generation number.</param>
        /// <returns>Returns encrypted data.</returns>
        internal override byte[] Encrypt(byte[] data, int objectID, int generationNumber)
        {
            // Returns the same array reference, not a copy.
            return data;
        }

        /// <summary>
        /// Decrypts provided data. This handler returns the data unchanged.
        /// </summary>
        /// <param name="data">Data for decryption.</param>
        /// <param name="objectID">Pdf object number.</param>
        /// <param name="generationNumber">Pdf object generation number.</param>
        /// <returns>Returns decrypted data.</returns>
        internal override byte[] DecryptCore(byte[] data, int objectID, int generationNumber)
        {
            return data;
        }

        internal override PdfCosDictionaryContainer CreateEncryptionDictionary()
        {
            PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Filter] = PdfNames.Standard;
            // The key length is written in bits, as held in KeySize.
            dictionary[PdfNames.Length] = new PdfCosNumber(m_keySize);
            // O and U are written as the raw computed byte arrays, so ComputeKeys must run
            // before this.
            dictionary[PdfNames.O] = new PdfCosString(ownerKey);
            dictionary[PdfNames.U] = new PdfCosString(userKey);
            // The cast keeps the low 32 bits, so the default permissions appear as -4.
            dictionary[PdfNames.P] = new PdfCosNumber((int)Permissions);

            return dictionary;
        }

        internal static PdfSecurityHandler FromEncryptionDictionary(PdfCosDictionaryContainer dictionary, byte[] documentID, string password)
        {
            if (dictionary == null)
            {
                return new NoSecurityHandler();
            }
            byte[] userKey, ownerKey, userEncryptedKey, ownerEncryptedKey, permsValue;
            PdfStandardSecurityHandler security = ReadEncryptionDictionary(dictionary, documentID, password, out userKey, out ownerKey,
                out userEncryptedKey, out ownerEncryptedKey, out permsValue);

            // The user check runs first. Its result is kept and later passed to DecryptFileKey for
            // 256-bit keys.
            bool test = security.ValidateUserPassword(userKey, ownerKey);

            if (!test)
            {
                // The owner check runs only after the user check fails. For pre-256 keys it ends
                // in ValidateUserPassword, which leaves the handler's keys derived from the
                // recovered user password.
                bool ownerPasswordIsCorrect = security.ValidateOwnerPassword(userKey, ownerKey);
                if (!ownerPasswordIsCorrect)
                    throw (new PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password."));
            }

            if (security.KeySize == 256)
            {
                ((security as PdfAesSecurityHandler)).DecryptFileKey(test, userKey, userEncryptedKey, ownerKey, ownerEncryptedKey, permsValue);
            }

            return security;
        }

        internal static PdfStandardSecurityHandler ReadEncryptionDictionary(PdfCosDictionaryContainer dictionary, byte[] documentID,
            string password, out byte[] userKey, out byte[] ownerKey,
            out byte[] userEncryptedKey, out byte[] ownerEncryptedKey, out byte[] permsValue)
        {
            // Only the /Standard filter is accepted, and the name is compared including its
            // leading slash.
            string filter = dictionary.GetEntryAsString("/Filter", "");
            if (filter != "/Standard")
                throw new PdfEncryptionException("Unknown encryption filter.");

            int V = dictionary.GetEntryAsInt("/V", -1);
            int R = dictionary.GetEntryAsInt("/R", -1);
            // Only these V/R combinations are accepted, and every other pair throws.
            if (!(V == 1 && R == 2 ||
                V == 1 && R == 3 ||
                V == 2 && R == 3 ||
                V == 2 && R == 2 ||
                V == 5 && R == 5 ||
                V == 5 && R == 6 ||
                V == 4 && R == 4))
            {
                throw new PdfEncryptionException("Unknown encryption algorithm.");
            }

            // A missing /P gives -1, which has every permission bit set. The numeric value is
            // truncated to long.
            long access = (long)dictionary.GetEntryAsNumber("/P", -1d);
            // -1 marks a missing /Length, which is resolved after the handler is chosen.
            int length = dictionary.GetEntryAsInt("/Length", -1);

            userKey = dictionary.GetEntryAsBytes("/U", null);
            if (userKey == null)
            {
                throw new PdfEncryptionException("/U key is mising.");
            }

            ownerKey = dictionary.GetEntryAsBytes("/O", null);
            userEncryptedKey = dictionary.GetEntryAsBytes("/UE", null);
            ownerEncryptedKey = dictionary.GetEntryAsBytes("/OE", null);
            permsValue = dictionary.GetEntryAsBytes("/Perms", null);

            PdfStandardSecurityHandler security = null;

            // V 4 and V 5 look up the crypt filter named by /StmF inside /CF. /AESV2 or /AESV3
            // selects the AES handler and any other /CFM selects RC4. A missing /CF or filter
            // entry throws below.
            if (V == 4 && R == 4 || V == 5 && R == 6 || V == 5 && R == 5)
            {
                string stdCF = dictionary.GetEntryAsString("/StmF", "");

                PdfCosDictionary cfDict = dictionary[PdfNames.CF] as PdfCosDictionary;
                if (cfDict != null)
                {
                    PdfCosDictionary stdCFDict = cfDict[stdCF] as PdfCosDictionary;
                    if (stdCFDict != null)
                    {
                        string cfm = stdCFDict.GetEntryAsString("/CFM", "");
                        if (cfm == "/AESV2" || cfm == "/AESV3")
                        {
                            security = new PdfAesSecurityHandler();
                            if (R == 6)
                            {
                                (security as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
                            }
                        }
                        else
                        {
                            security = new PdfRc4SecurityHandler();
                        }
                    }
                }
                if (security == null)
                {
                    throw new PdfEncryptionException("Unknown encryption algorithm.");
                }
                // Assigned before KeySize, so the 40-to-128 bump in EncryptMetadata cannot
                // override the key size chosen below.
                security.EncryptMetadata = dictionary.GetEntryAsBool("/EncryptMetadata", true);
            }
            else
            {
                security = new PdfRc4SecurityHandler();
            }

            security.Permissions = access;
            security.Revision = R;
            // The single supplied password is stored in both roles so both validators can try it.
            security.UserPassword = password;
            security.OwnerPassword = password;
            security.DocumentID = documentID;
            // V 1 always uses 40-bit keys, whatever /Length says.
            if (V == 1)
            {
                security.KeySize = 40;
            }
            else
            {
                // A missing /Length means 128 bits for V=4, 256 for V=5 and 40 otherwise.
                security.KeySize = length != -1 ? length : (V == 4 ? 128 : (V == 5 ? 256 : 40));
            }

            // 256-bit handlers need at least 48 bytes in U and O, and the others need 32. O may be
            // absent, which is checked again in ValidateOwnerPassword.
            int minKeyLength = security.KeySize == 256 ? 48 : 32;
            if (userKey.Length < minKeyLength || (ownerKey != null && ownerKey.Length < minKeyLength))
            {
                throw new PdfEncryptionException("Invalid /U or /O key length.");
            }
            return security;
        }

        #endregion
    }
}
