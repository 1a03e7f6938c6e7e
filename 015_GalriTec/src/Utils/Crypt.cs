using System;
using System.Security.Cryptography;
using System.Text;

namespace GalriTec.Utils
{
	// Reversible encryption of short secrets (passwords kept in settings files): TripleDES keyed
	// by a hash of the given key, the result as Base64 text.
	public static class Crypt
	{
		public static string Encrypt(string text, string key)
		{
			byte[] data = Encoding.UTF8.GetBytes(text ?? "");
			using (ICryptoTransform transform = CreateAlgorithm(key).CreateEncryptor())
				return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
		}

		public static string Decrypt(string text, string key)
		{
			byte[] data = Convert.FromBase64String(text);
			using (ICryptoTransform transform = CreateAlgorithm(key).CreateDecryptor())
				return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
		}

		private static TripleDES CreateAlgorithm(string key)
		{
			TripleDES algorithm = TripleDES.Create();
			byte[] hash;
			using (MD5 md5 = MD5.Create())
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
			algorithm.Key = hash;
			algorithm.IV = new byte[8];
			algorithm.Mode = CipherMode.CBC;
			algorithm.Padding = PaddingMode.PKCS7;
			return algorithm;
		}
	}
}
