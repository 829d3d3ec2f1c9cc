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
			byte[] bytes = new ASCIIEncoding().GetBytes(text);
			byte[] array = sha1.ComputeHash(bytes);
			// The top bit is masked off so the first four digest bytes give a value from 0 to
			// 0x7FFFFFFF. Non-ASCII characters are encoded as '?', so they collide.
			return (uint)(((uint)(array[0] & 127) << 24) + ((uint)array[1] << 16) + ((uint)array[2] << 8) + (uint)array[3]);
		}

		public static string NewGuidText()
		{
			string format = "N";
			// "N" formats the GUID as 32 hex digits without hyphens.
			return Guid.NewGuid().ToString(format);
		}
	}
}
