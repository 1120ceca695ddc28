using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// MD5, used by the RC4 and AES-128 key derivation.
	/// </summary>
	internal class OptionsToken
	{
		internal byte[] ReplaceDeployment(byte[] data)
		{
			return MD5.HashData(data);
		}

		/// <summary>
		/// Resets the hash state; each ReplaceDeployment call already hashes from a fresh state.
		/// </summary>
		internal void SortStream()
		{
		}
	}
}
