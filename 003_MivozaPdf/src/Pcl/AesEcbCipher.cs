using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// AES in ECB mode on single 16-byte blocks (the /Perms value).
	/// </summary>
	internal class AesEcbCipher
	{
		private ICryptoTransform transform;

		internal void Initialize(bool encrypt, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				this.transform = encrypt ? aes.CreateEncryptor(key, null) : aes.CreateDecryptor(key, null);
			}
		}

		internal void ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
		{
			this.transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
		}
	}
}
