using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// MD5, used by the RC4 and AES-128 key derivation.
	/// </summary>
	internal class Md5Hash
	{
		internal byte[] ComputeHash(byte[] data)
		{
			return MD5.HashData(data);
		}

		/// <summary>
		/// Resets the hash state; each ComputeHash call already hashes from a fresh state.
		/// </summary>
		internal void Reset()
		{
		}
	}
}
