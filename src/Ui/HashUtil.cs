/*
 * Helpers that create a SHA-1 provider, hash ASCII text to a non-negative 31-bit number, and make
 * compact GUID strings.
 */
using System;
using System.Text;
using System.Security.Cryptography;
namespace App.Ui
{
	internal class HashUtil
	{
		public static SHA1CryptoServiceProvider CreateSha1()
		{
			return new SHA1CryptoServiceProvider();
		}

		public static uint ComputeHashValue(SHA1CryptoServiceProvider sha1, string text)
		{
			// ASCIIEncoding replaces characters outside ASCII with '?', so texts that differ only
			// in such characters hash the same.
			byte[] bytes = new ASCIIEncoding().GetBytes(text);
			byte[] digest = sha1.ComputeHash(bytes);
			// Builds a big-endian value from the first four digest bytes and masks off the top bit
			// so the result stays below 2^31; for example, bytes FF 01 02 03 give 0x7F010203.
			return ((uint)(digest[0] & 127) << 24) + ((uint)digest[1] << 16) + ((uint)digest[2] << 8) + digest[3];
		}

		public static string NewGuidText()
		{
			// The "N" format gives 32 hex digits with no hyphens or braces.
			return Guid.NewGuid().ToString("N");
		}
	}
}
