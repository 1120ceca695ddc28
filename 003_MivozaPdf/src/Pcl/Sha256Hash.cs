/*
 * Hashes count bytes of data, starting at offset, with SHA-256 and returns the 32-byte digest as a
 * new array.
 */
using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// SHA-256.
	/// </summary>
	internal class Sha256Hash : PasswordHashAlgorithm
	{
		internal override byte[] ComputeHash(byte[] data, int offset, int count)
		{
			return SHA256.HashData(new ReadOnlySpan<byte>(data, offset, count));
		}
	}
}
