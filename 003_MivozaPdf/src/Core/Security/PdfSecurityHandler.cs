using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Base class of the handlers that encrypt a PDF file while it is written and decrypt it while
	/// it is read.
	/// </summary>
	public abstract class PdfSecurityHandler
	{
		/// <summary>
		/// First element of the file /ID; it takes part in the key derivation.
		/// </summary>
		protected byte[] documentID;

		internal byte[] ObjectIdentifier
		{
			set { this.documentID = value; }
		}

		internal byte[] DocumentID
		{
			get { return this.documentID; }
			set { this.documentID = value; }
		}

		/// <summary>
		/// Computes the keys; called once the passwords and the document id are set.
		/// </summary>
		internal void Initialize()
		{
			this.ComputeKeys();
		}

		internal virtual void ComputeKeys()
		{
		}

		/// <summary>
		/// Builds the /Encrypt dictionary; null when the handler does not encrypt.
		/// </summary>
		internal virtual PdfCosDictionaryContainer CreateEncryptionDictionary()
		{
			return null;
		}

		internal byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return this.DecryptCore(data, objectNumber, generationNumber);
		}

		internal Stream Decrypt(PdfBlockStream data, int objectNumber, int generationNumber)
		{
			return this.DecryptCore(data, objectNumber, generationNumber);
		}

		// encrypt
		internal abstract byte[] Encrypt(byte[] data, int objectNumber, int generationNumber);

		internal abstract Stream Encrypt(Stream data, int objectNumber, int generationNumber);

		// decrypt
		internal abstract byte[] DecryptCore(byte[] data, int objectNumber, int generationNumber);

		internal abstract Stream DecryptCore(Stream data, int objectNumber, int generationNumber);

		/// <summary>
		/// Encrypts the whole source stream into the destination.
		/// </summary>
		internal abstract void EncryptStream(Stream source, Stream destination, int objectNumber, int generationNumber);

		/// <summary>
		/// Starts encrypting one object in pieces: BeginEncrypt, then EncryptPart per piece, then
		/// EndEncrypt to write what is left.
		/// </summary>
		internal virtual void BeginEncrypt(int objectNumber, int generationNumber)
		{
		}

		internal virtual void EncryptPart(byte[] buffer, int offset, int count, Stream destination)
		{
			destination.Write(buffer, offset, count);
		}

		internal virtual void EndEncrypt(Stream destination)
		{
		}
	}
}
