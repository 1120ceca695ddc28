using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// AES in CBC mode without padding, processed one 16-byte block at a time; the chaining
	/// carries over from block to block.
	/// </summary>
	internal class AesCbcCipher
	{
		private ICryptoTransform transform;

		internal void Init(bool encrypt, byte[] iv, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				this.transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
			}
		}

		internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
		{
			this.transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
		}
	}
}
