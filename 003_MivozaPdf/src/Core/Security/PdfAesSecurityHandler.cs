/*
 * Encrypts and decrypts PDF object data with AES in CBC mode, and builds the encryption dictionary
 * that describes the scheme. With 128-bit keys, each object gets its own key from
 * GetObjectEncryptionKey, and key derivation is left to the base class. With 256-bit keys, one
 * random 32-byte file key is used for every object. That file key is wrapped under hashes of the
 * user and owner passwords and stored in the /UE, /OE and /Perms values. DecryptFileKey reverses
 * the wrapping when a file is opened. Data can be encrypted all at once, from a stream, or
 * piecewise through BeginEncrypt, EncryptPart and EndEncrypt, called in that order.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Represents AES CBC security handler.
    /// </summary>
    public class PdfAesSecurityHandler : PdfStandardSecurityHandler
    {
        #region Private members

        /// <summary>
        /// Passed to GetObjectEncryptionKey only when KeySize is 128; the 256-bit path never uses
        /// it and takes key directly.
        /// </summary>
        byte[] objSalt = new byte[] { 0x73, 0x41, 0x6C, 0x54 }; // "sAlT"
        /// <summary>
        /// The 32-byte file key for 256-bit mode, filled by DeriveKeys, SetKey or DecryptFileKey.
        /// </summary>
        byte[] key;
        bool useEnhancedPasswordValidation;
        /// <summary>
        /// A single CBC cipher that SetUpUserKey and then SetUpOwnerKey re-initialise, each with
        /// its own password hash, to wrap the file key.
        /// </summary>
        AesCbcCipher aesSecurityHandler;
        /// <summary>
        /// These stay null until the 256-bit branch of DeriveKeys runs, and
        /// CreateEncryptionDictionary writes only the ones that are set.
        /// </summary>
        byte[] ue;
        byte[] oe;
        byte[] perms;
        /// <summary>
        /// Holds the cipher between BeginEncrypt and EndEncrypt, so only one piecewise encryption
        /// can be in progress per handler.
        /// </summary>
        AesCipher activeCryptoTransform;

        #endregion Private members

        /// <summary>
        /// Gets or sets the encryption key size in bits.
        /// </summary>
        /// <value>
        /// The encryption key size in bits.
        /// </value>
        /// <exception cref="System.ArgumentOutOfRangeException">Valid values for KeySize property are 128 and 256.</exception>
        public override int KeySize
        {
            get
            {
                return base.KeySize;
            }
            set
            {
                // Any other value throws and leaves the previous size unchanged; 128 selects
                // per-object keys and 256 selects the shared file key.
                switch (value)
                {
                    case 128:
                    case 256:
                        base.KeySize = value;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 128 and 256.");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enhanced password validation is used.
        /// </summary>
        /// <value>
        /// <c>true</c> if enhanced password validation is used; otherwise, <c>false</c>.
        /// </value>
        public bool UseEnhancedPasswordValidation
        {
            get
            {
                return useEnhancedPasswordValidation;
            }
            set
            {
                useEnhancedPasswordValidation = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfAesSecurityHandler"/> class.
        /// </summary>
        public PdfAesSecurityHandler() : base()
        {
            // Assigned through the validating override; with this default, DeriveKeys takes the
            // base-class path unless 256 is set later.
            KeySize = 128;

            aesSecurityHandler = new AesCbcCipher();
        }

        /// <summary>
        /// Installs an already known file key without deriving anything, and also supplies the
        /// Md5Hash that the IV generation in the encrypt methods needs.
        /// </summary>
        internal void SetKey(byte[] key)
        {
            this.key = key;
            md5Hash = new Md5Hash();
        }

        internal override void DeriveKeys(byte[] password)
        {
            // For 256 bits, the file key is random rather than derived from a password; the
            // passwords only wrap it.
            if (KeySize == 128)
            {
                base.DeriveKeys(password);
            }
            else
            {
                md5Hash = new Md5Hash();

                this.key = new byte[32];

                using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                {
                    rng.GetBytes(this.key);
                }

                // The order matters: SetUpOwnerKey hashes the finished userKey, so SetUpUserKey
                // must run first or userKey.Length fails on null.
                SetUpUserKey(key);
                SetUpOwnerKey(key);
                SetUpPerms(key);
            }
        }

        void SetUpUserKey(byte[] key)
        {
            // A null password is treated as empty; it is normalised with SaslPrep and then encoded
            // as UTF-8.
            string password = SaslPrep.Prepare(UserPassword ?? "");
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);

            // The encoded password is capped at 127 bytes; for example, a 200-byte password keeps
            // only its first 127 bytes.
            int passwordLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            if (passwordLength < passwordBytes.Length)
            {
                byte[] b = new byte[passwordLength];
                Buffer.BlockCopy(passwordBytes, 0, b, 0, passwordLength);

                passwordBytes = b;
            }

            // compute validation salt and key salt
            Random random = new Random((int)DateTime.Now.Ticks + 1);

            // The first 8 salt bytes act as the validation salt and the last 8 as the key salt,
            // matching the offsets that DecryptFileKey reads back.
            byte[] salt = new byte[16];

            for (int i = 0; i < salt.Length; i++)
            {
                salt[i] = (byte)random.Next(256);
            }

            // compute hash input
            byte[] hashInput = new byte[passwordLength + 8];

            // The validation hash input is the password bytes followed by salt bytes 0 to 7.
            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            Array.Copy(salt, 0, hashInput, passwordLength, 8);

            Sha256Hash hashAlgorithm = new Sha256Hash();

            byte[] hash = hashAlgorithm.ComputeHash(hashInput);

            if (useEnhancedPasswordValidation)
            {
                // The user side passes null as the third argument, while the owner side passes
                // userKey.
                hash = ComputeStrongHash(passwordBytes, hash, null);
            }

            // copy hash and salts to user key
            userKey = new byte[48];

            // userKey is laid out as the hash followed by the 16 salt bytes, so the hash must be
            // exactly 32 bytes for the 48-byte array to fit.
            Array.Copy(hash, 0, userKey, 0, hash.Length);
            Array.Copy(salt, 0, userKey, hash.Length, salt.Length);

            hashInput = new byte[passwordLength + 8];

            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            // A second hash, this time over the password and key salt bytes 8 to 15, becomes the
            // AES key that wraps the file key.
            Array.Copy(salt, 8, hashInput, passwordLength, 8);

            hash = hashAlgorithm.ComputeHash(hashInput);

            if (useEnhancedPasswordValidation)
            {
                hash = ComputeStrongHash(passwordBytes, hash, null);
            }

            // The IV is all zeros, so the 32-byte file key is encrypted as two 16-byte blocks: key
            // bytes 0 to 15 go to ue 0 to 15, and bytes 16 to 31 go to ue 16 to 31.
            byte[] iv = new byte[16];

            aesSecurityHandler.Init(true, iv, hash);

            // compute ue
            this.ue = new byte[32];

            aesSecurityHandler.ProcessBlock(key, 0, this.ue, 0);
            aesSecurityHandler.ProcessBlock(key, 16, this.ue, 16);
        }

        /// <summary>
        /// Mirrors SetUpUserKey, except that every hash input also ends with the full 48-byte
        /// userKey, which ties the owner entry to the user entry.
        /// </summary>
        void SetUpOwnerKey(byte[] key)
        {
            string password = SaslPrep.Prepare(OwnerPassword ?? "");
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);

            int passwordLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            if (passwordLength < passwordBytes.Length)
            {
                byte[] b = new byte[passwordLength];
                Buffer.BlockCopy(passwordBytes, 0, b, 0, passwordLength);

                passwordBytes = b;
            }

            // compute validation salt and key salt
            Random random = new Random((int)DateTime.Now.Ticks + 2);

            byte[] salt = new byte[16];

            for (int i = 0; i < salt.Length; i++)
            {
                salt[i] = (byte)random.Next(256);
            }

            // compute hash input
            byte[] hashInput = new byte[passwordLength + 8 + userKey.Length];

            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            Array.Copy(salt, 0, hashInput, passwordLength, 8);
            Array.Copy(userKey, 0, hashInput, passwordLength + 8, userKey.Length);

            Sha256Hash hashAlgorithm = new Sha256Hash();

            byte[] hash = hashAlgorithm.ComputeHash(hashInput);

            if (useEnhancedPasswordValidation)
            {
                hash = ComputeStrongHash(passwordBytes, hash, userKey);
            }

            // copy hash and salts to owner key
            ownerKey = new byte[48];

            // ownerKey has the same layout as userKey: the 32-byte hash, then the 8-byte
            // validation salt, then the 8-byte key salt.
            Array.Copy(hash, 0, ownerKey, 0, hash.Length);
            Array.Copy(salt, 0, ownerKey, hash.Length, salt.Length);

            hashInput = new byte[passwordLength + 8 + userKey.Length];

            Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
            Array.Copy(salt, 8, hashInput, passwordLength, 8);
            Array.Copy(userKey, 0, hashInput, passwordLength + 8, userKey.Length);

            hash = hashAlgorithm.ComputeHash(hashInput);

            if (useEnhancedPasswordValidation)
            {
                hash = ComputeStrongHash(passwordBytes, hash, userKey);
            }

            byte[] iv = new byte[16];

            aesSecurityHandler.Init(true, iv, hash);

            // compute oe
            this.oe = new byte[32];

            // As with ue, the file key is wrapped in two blocks under the owner-side hash with a
            // zero IV.
            aesSecurityHandler.ProcessBlock(key, 0, this.oe, 0);
            aesSecurityHandler.ProcessBlock(key, 16, this.oe, 16);
        }

        /// <summary>
        /// Builds one 16-byte block: bytes 0 to 7 hold the permissions, byte 8 holds the metadata
        /// flag, bytes 9 to 11 hold fixed letters and bytes 12 to 15 are random; the block is then
        /// encrypted under the file key.
        /// </summary>
        void SetUpPerms(byte[] key)
        {
            byte[] buffer = new byte[16];

            // Sign-extended like /P, so bytes 4 to 7 are 0xFF as the specification asks.
            long p = (int)Permissions;

            // The permissions are written little-endian; for example, Permissions of -4 gives FC
            // FF FF FF FF FF FF FF.
            for (int i = 0; i < 8; i++)
            {
                buffer[i] = (byte)((p >> (8 * i)) & 0xFF);
            }

            // 'T' means metadata is encrypted and 'F' means it is not.
            buffer[8] = EncryptMetadata ? (byte)'T' : (byte)'F';
            buffer[9] = (byte)'a';
            buffer[10] = (byte)'d';
            buffer[11] = (byte)'b';

            Random random = new Random((int)DateTime.Now.Ticks + 2);

            for (int i = 12; i < buffer.Length; i++)
            {
                buffer[i] = (byte)random.Next(256);
            }

            this.perms = new byte[16];

            // ECB mode is used with no IV because the block is exactly one AES block.
            AesEcbCipher ecbCipher = new AesEcbCipher();

            ecbCipher.Initialize(true, key);
            ecbCipher.ProcessBlock(buffer, 0, perms, 0);
        }

        /// <summary>
        /// Builds a 16-byte IV from the managed heap size and the clock, hashed with md5Hash, so
        /// md5Hash must already be assigned before this runs.
        /// </summary>
        internal override byte[] Encrypt(byte[] objectBlob, int objectNumber, int objectGeneration)
        {
            long totalMemoryBytes = GC.GetTotalMemory(false);
            long ticks = DateTime.Now.Ticks + Environment.TickCount; // (DateTime.Now.Ticks + Environment.TickCount)

            #region Concatenate memoryBytes and ticksBytes

            byte[] dataBytes = new byte[16];

            dataBytes[0] = (byte)((totalMemoryBytes >> 7) & 0xFF);
            dataBytes[1] = (byte)((totalMemoryBytes >> 6) & 0xFF);
            dataBytes[2] = (byte)((totalMemoryBytes >> 5) & 0xFF);
            dataBytes[3] = (byte)((totalMemoryBytes >> 4) & 0xFF);

            dataBytes[4] = (byte)((totalMemoryBytes >> 3) & 0xFF);
            dataBytes[5] = (byte)((totalMemoryBytes >> 2) & 0xFF);
            dataBytes[6] = (byte)((totalMemoryBytes >> 1) & 0xFF);
            dataBytes[7] = (byte)(totalMemoryBytes & 0xFF);

            dataBytes[8] = (byte)((ticks >> 7) & 0xFF);
            dataBytes[9] = (byte)((ticks >> 6) & 0xFF);
            dataBytes[10] = (byte)((ticks >> 5) & 0xFF);
            dataBytes[11] = (byte)((ticks >> 4) & 0xFF);

            dataBytes[12] = (byte)((ticks >> 3) & 0xFF);
            dataBytes[13] = (byte)((ticks >> 2) & 0xFF);
            dataBytes[14] = (byte)((ticks >> 1) & 0xFF);
            dataBytes[15] = (byte)(ticks & 0xFF);

            #endregion Concatenate memoryBytes and ticksBytes

            // The MD5 digest is 16 bytes, which equals the AES block size, and is used as the IV.
            dataBytes = md5Hash.ComputeHash(dataBytes); // encrypt the initialization vector

            // With 128 bits the key depends on the object and generation numbers; with 256 bits
            // every object shares the file key.
            byte[] encryptionObjectKey = (KeySize == 128) ? GetObjectEncryptionKey(objectNumber, objectGeneration, objSalt) : key;

            AesCipher cipher = new AesCipher(true, encryptionObjectKey, dataBytes);

            byte[] encryptedData = cipher.Process(objectBlob);

            return encryptedData;
        }

        /// <summary>
        /// Treats the first 16 bytes as the IV and the rest as ciphertext; for example, a 48-byte
        /// input splits into a 16-byte IV and 32 bytes of ciphertext. It returns null when the
        /// input is 16 bytes or shorter, or when Process throws.
        /// </summary>
        internal override byte[] DecryptCore(byte[] data, int objectNumber, int objectGeneration)
        {
            byte[] returnBlob = null;

            if (data.Length > 16)
            {
                byte[] initializationVector = new byte[16];

                Array.Copy(data, 0, initializationVector, 0, initializationVector.Length);

                byte[] blob = new byte[data.Length - initializationVector.Length];

                Array.Copy(data, initializationVector.Length, blob, 0, blob.Length);

                byte[] encryptionObjectKey = (KeySize == 128) ? GetObjectEncryptionKey(objectNumber, objectGeneration, objSalt) : key;

                AesCipher cipher = new AesCipher(false, encryptionObjectKey, initializationVector);

                try
                {
                    returnBlob = cipher.Process(blob);
                }
                catch
                {
                }
            }

            return returnBlob;
        }

        /// <summary>
        /// Prepares the same kind of IV and key as Encrypt, but keeps the cipher in
        /// activeCryptoTransform for EncryptPart and EndEncrypt to use.
        /// </summary>
        internal override void BeginEncrypt(int objectNumber, int objectGeneration)
        {
            long totalMemoryBytes = GC.GetTotalMemory(false);
            long ticks = DateTime.Now.Ticks + Environment.TickCount; // (DateTime.Now.Ticks + Environment.TickCount)

            #region Concatenate memoryBytes and ticksBytes

            byte[] dataBytes = new byte[16];

            dataBytes[0] = (byte)((totalMemoryBytes >> 7) & 0xFF);
            dataBytes[1] = (byte)((totalMemoryBytes >> 6) & 0xFF);
            dataBytes[2] = (byte)((totalMemoryBytes >> 5) & 0xFF);
            dataBytes[3] = (byte)((totalMemoryBytes >> 4) & 0xFF);

            dataBytes[4] = (byte)((totalMemoryBytes >> 3) & 0xFF);
            dataBytes[5] = (byte)((totalMemoryBytes >> 2) & 0xFF);
            dataBytes[6] = (byte)((totalMemoryBytes >> 1) & 0xFF);
            dataBytes[7] = (byte)(totalMemoryBytes & 0xFF);

            dataBytes[8] = (byte)((ticks >> 7) & 0xFF);
            dataBytes[9] = (byte)((ticks >> 6) & 0xFF);
            dataBytes[10] = (byte)((ticks >> 5) & 0xFF);
            dataBytes[11] = (byte)((ticks >> 4) & 0xFF);

            dataBytes[12] = (byte)((ticks >> 3) & 0xFF);
            dataBytes[13] = (byte)((ticks >> 2) & 0xFF);
            dataBytes[14] = (byte)((ticks >> 1) & 0xFF);
            dataBytes[15] = (byte)(ticks & 0xFF);

            #endregion Concatenate memoryBytes and ticksBytes

            dataBytes = md5Hash.ComputeHash(dataBytes); // encrypt the initialization vector

            byte[] encryptionObjectKey = (KeySize == 128) ? GetObjectEncryptionKey(objectNumber, objectGeneration, objSalt) : key;

            activeCryptoTransform = new AesCipher(true, encryptionObjectKey, dataBytes);
        }

        internal override void EncryptPart(byte[] buffer, int offset, int count, Stream destination)
        {
            // A null result means the cipher produced no output for this chunk, so nothing is
            // written.
            byte[] encryptedBuffer = activeCryptoTransform.ProcessBytes(buffer, offset, count);

            if (encryptedBuffer != null)
            {
                destination.Write(encryptedBuffer, 0, encryptedBuffer.Length);
            }
        }

        internal override void EndEncrypt(Stream destination)
        {
            // Flushes whatever output the cipher still holds; skipping this call loses the tail of
            // the data.
            byte[] finalBuffer = activeCryptoTransform.DoFinal();

            if (finalBuffer != null)
            {
                destination.Write(finalBuffer, 0, finalBuffer.Length);
            }
        }

        /// <summary>
        /// Feeds the source to the cipher in chunks of up to 1024 bytes, then calls DoFinal to
        /// write the remaining output.
        /// </summary>
        internal override void EncryptStream(Stream source, Stream destination, int objectNumber, int objectGeneration)
        {
            long totalMemoryBytes = GC.GetTotalMemory(false);
            long ticks = DateTime.Now.Ticks + Environment.TickCount; // (DateTime.Now.Ticks + Environment.TickCount)

            #region Concatenate memoryBytes and ticksBytes

            byte[] dataBytes = new byte[16];

            dataBytes[0] = (byte)((totalMemoryBytes >> 7) & 0xFF);
            dataBytes[1] = (byte)((totalMemoryBytes >> 6) & 0xFF);
            dataBytes[2] = (byte)((totalMemoryBytes >> 5) & 0xFF);
            dataBytes[3] = (byte)((totalMemoryBytes >> 4) & 0xFF);

            dataBytes[4] = (byte)((totalMemoryBytes >> 3) & 0xFF);
            dataBytes[5] = (byte)((totalMemoryBytes >> 2) & 0xFF);
            dataBytes[6] = (byte)((totalMemoryBytes >> 1) & 0xFF);
            dataBytes[7] = (byte)(totalMemoryBytes & 0xFF);

            dataBytes[8] = (byte)((ticks >> 7) & 0xFF);
            dataBytes[9] = (byte)((ticks >> 6) & 0xFF);
            dataBytes[10] = (byte)((ticks >> 5) & 0xFF);
            dataBytes[11] = (byte)((ticks >> 4) & 0xFF);

            dataBytes[12] = (byte)((ticks >> 3) & 0xFF);
            dataBytes[13] = (byte)((ticks >> 2) & 0xFF);
            dataBytes[14] = (byte)((ticks >> 1) & 0xFF);
            dataBytes[15] = (byte)(ticks & 0xFF);

            #endregion Concatenate memoryBytes and ticksBytes

            dataBytes = md5Hash.ComputeHash(dataBytes); // encrypt the initialization vector

            byte[] encryptionObjectKey = (KeySize == 128) ? GetObjectEncryptionKey(objectNumber, objectGeneration, objSalt) : key;

            AesCipher cipher = new AesCipher(true, encryptionObjectKey, dataBytes);

            byte[] buffer = new byte[1024];
            int readbytes;

            do
            {
                readbytes = source.Read(buffer, 0, buffer.Length);

                if (readbytes > 0)
                {
                    byte[] encryptedBuffer = cipher.ProcessBytes(buffer, 0, readbytes);

                    if (encryptedBuffer != null)
                    {
                        destination.Write(encryptedBuffer, 0, encryptedBuffer.Length);
                    }
                }
            }
            while (readbytes >= buffer.Length);

            byte[] finalBuffer = cipher.DoFinal();

            if (finalBuffer != null)
            {
                destination.Write(finalBuffer, 0, finalBuffer.Length);
            }
        }

        /// <summary>
        /// Encrypts the stream into a new in-memory PdfBlockStream and returns it.
        /// </summary>
        internal override Stream Encrypt(Stream objectBlobStream, int objectNumber, int objectGeneration)
        {
            PdfBlockStream returnStream = new PdfBlockStream();

            EncryptStream(objectBlobStream, returnStream, objectNumber, objectGeneration);

            return returnStream;
        }

        /// <summary>
        /// Stream counterpart of the byte-array DecryptCore; it returns null when the data holds
        /// only the IV or less.
        /// </summary>
        internal override Stream DecryptCore(Stream data, int objectNumber, int objectGeneration)
        {
            PdfBlockStream returnStream = null;

            if (data.Length > 16)
            {
                // Rewinds first, because the IV must be read from the very start even if the
                // caller has already moved the position.
                data.Position = 0;

                byte[] initializationVector = new byte[16];

                data.Read(initializationVector, 0, initializationVector.Length);

                byte[] encryptionObjectKey = (KeySize == 128) ? GetObjectEncryptionKey(objectNumber, objectGeneration, objSalt) : key;

                returnStream = new PdfBlockStream();

                AesCipher cipher = new AesCipher(false, encryptionObjectKey, initializationVector);

                byte[] buffer = new byte[1024];
                int readbytes;

                do
                {
                    readbytes = data.Read(buffer, 0, buffer.Length);

                    if (readbytes > 0)
                    {
                        byte[] decryptedBuffer = cipher.ProcessBytes(buffer, 0, readbytes);

                        if (decryptedBuffer != null)
                        {
                            returnStream.Write(decryptedBuffer, 0, decryptedBuffer.Length);
                        }
                    }
                }
                while (readbytes >= buffer.Length);

                byte[] finalBuffer = cipher.DoFinal();

                if (finalBuffer != null)
                {
                    returnStream.Write(finalBuffer, 0, finalBuffer.Length);
                }
            }

            return returnStream;
        }

        /// <summary>
        /// Reverses SetUpUserKey or SetUpOwnerKey: it rebuilds the key-salt hash from the chosen
        /// password and then decrypts the 32-byte file key into key.
        /// </summary>
        internal void DecryptFileKey(bool useUserPassword, byte[] userValue, byte[] userEncryptedKey, byte[] ownerValue, byte[] ownerEncryptedKey, byte[] permsValue)
        {
            byte[] keySalt = new byte[8];
            byte[] decryptedPerms = new byte[16];
            byte[] hashInput = null;
            byte[] encryptedKey = null;

            string password = useUserPassword ? UserPassword : OwnerPassword;

            if (password == null)
            {
                password = "";
            }

            string encodedPassword = SaslPrep.Prepare(password);
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(encodedPassword);

            int passwordLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

            // userValue is cut to 48 bytes (a 32-byte hash plus 16 salt bytes), which is the
            // length the owner hash input expects.
            if (userValue.Length > 48)
            {
                byte[] u = new byte[48];
                Buffer.BlockCopy(userValue, 0, u, 0, 48);

                userValue = u;
            }

            if (passwordLength < passwordBytes.Length)
            {
                byte[] b = new byte[passwordLength];
                Buffer.BlockCopy(passwordBytes, 0, b, 0, passwordLength);

                passwordBytes = b;
            }

            if (useUserPassword)
            {
                encryptedKey = userEncryptedKey;

                // The key salt sits at offset 40, after the 32-byte hash and the 8-byte validation
                // salt.
                Array.Copy(userValue, 40, keySalt, 0, 8);

                hashInput = new byte[passwordLength + 8];

                Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
                Array.Copy(keySalt, 0, hashInput, passwordLength, 8);
            }
            else
            {
                encryptedKey = ownerEncryptedKey;

                Array.Copy(ownerValue, 40, keySalt, 0, 8);

                // The owner input also appends the first 48 bytes of userValue, matching how
                // SetUpOwnerKey appended userKey.
                hashInput = new byte[passwordLength + 8 + 48];

                Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
                Array.Copy(keySalt, 0, hashInput, passwordLength, 8);
                Array.Copy(userValue, 0, hashInput, passwordLength + 8, 48);
            }

            Sha256Hash hashAlgorithm = new Sha256Hash();

            byte[] hash = hashAlgorithm.ComputeHash(hashInput);

            // Revision 6 corresponds to the writer's enhanced validation, since
            // CreateEncryptionDictionary writes /R 6 exactly when useEnhancedPasswordValidation is
            // set.
            if (Revision == 6)
            {
                if (useUserPassword)
                {
                    hash = ComputeStrongHash(passwordBytes, hash, null);
                }
                else
                {
                    hash = ComputeStrongHash(passwordBytes, hash, userValue);
                }
            }

            // A zero IV and CBC decryption of two blocks recover the 32-byte file key from the
            // wrapped value.
            byte[] iv = new byte[16];

            AesCbcCipher aesCipher = new AesCbcCipher();

            aesCipher.Init(false, iv, hash);

            this.key = new byte[32];

            aesCipher.ProcessBlock(encryptedKey, 0, this.key, 0);
            aesCipher.ProcessBlock(encryptedKey, 16, this.key, 16);

            AesEcbCipher ecbCipher = new AesEcbCipher();

            ecbCipher.Initialize(false, this.key);
            ecbCipher.ProcessBlock(permsValue, 0, decryptedPerms, 0);
        }

        internal override PdfCosDictionaryContainer CreateEncryptionDictionary()
        {
            int vnum, rnum;
            string cfm;

            // 256-bit keys give /V 5 with /AESV3 and /R 6 or 5, depending on enhanced validation;
            // 128-bit keys give /V 4, /R 4 and /AESV2.
            if (KeySize == 256)
            {
                vnum = 5;
                rnum = useEnhancedPasswordValidation ? 6 : 5;

                cfm = "/AESV3";
            }
            else
            {
                vnum = 4;
                rnum = 4;
                cfm = "/AESV2";
            }

            PdfCosDictionaryContainer encryptionDictionary = base.CreateEncryptionDictionary();

            // These entries appear only after the 256-bit branch of DeriveKeys has run.
            if (oe != null)
            {
                encryptionDictionary["/OE"] = new Core.Cos.PdfCosString(oe);
            }

            if (ue != null)
            {
                encryptionDictionary["/UE"] = new Core.Cos.PdfCosString(ue);
            }

            if (perms != null)
            {
                encryptionDictionary["/Perms"] = new Core.Cos.PdfCosString(perms);
            }

            encryptionDictionary["/V"] = new Core.Cos.PdfCosNumber(vnum);
            encryptionDictionary["/R"] = new Core.Cos.PdfCosNumber(rnum);

            // Both streams and strings point to the single crypt filter named /StdCF.
            encryptionDictionary["/StmF"] = new Core.Cos.PdfCosName("/StdCF");
            encryptionDictionary["/StrF"] = new Core.Cos.PdfCosName("/StdCF");

            PdfCosDictionary stdCF = new PdfCosDictionary();

            stdCF["/CFM"] = new Core.Cos.PdfCosName(cfm);
            stdCF["/AuthEvent"] = new Core.Cos.PdfCosName("/DocOpen");
            // /Length is given in bits, so it is 128 or 256.
            stdCF["/Length"] = new Core.Cos.PdfCosNumber(KeySize);

            // create CF dictionary

            Core.Cos.PdfCosDictionary cfDictionary = new Core.Cos.PdfCosDictionary();

            cfDictionary["/StdCF"] = stdCF;

            encryptionDictionary["/CF"] = cfDictionary;

            // add EncryptMetadata
            if (!EncryptMetadata)
            {
                // The entry is written only when it is false.
                encryptionDictionary["/EncryptMetadata"] = new Core.Cos.PdfCosBoolean(false);
            }

            return encryptionDictionary;
        }
    }
}
