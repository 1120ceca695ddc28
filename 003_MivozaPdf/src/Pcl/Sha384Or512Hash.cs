using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// SHA-384 or SHA-512, chosen by the digest size in bits.
	/// </summary>
	internal class Sha384Or512Hash : PasswordHashAlgorithm
	{
		private int bits;

		internal Sha384Or512Hash(int bits)
		{
			this.bits = bits;
		}

		internal override byte[] ComputeHash(byte[] data, int offset, int count)
		{
			ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(data, offset, count);
			return this.bits == 384 ? SHA384.HashData(span) : SHA512.HashData(span);
		}
	}
}
