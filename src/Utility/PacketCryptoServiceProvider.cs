using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
	/// <summary>
	/// AES-256-CBC (PKCS7) as Base64 text. A key string's UTF-8 bytes give the AES key (their SHA-256)
	/// and the IV (their MD5), so the same text under the same key always gives the same cipher text:
	/// the table rows keep their encrypted fields this way, each under its row's key bytes, and the
	/// packets (already compressed bytes) travel this way under the protocol key.
	/// </summary>
	public static class PacketCryptoServiceProvider
	{
		static readonly byte[] PacketKey = Encoding.UTF8.GetBytes("PacketCryptoServiceProvider");

		static Aes Create(byte[] key)
		{
			Aes aes = Aes.Create();
			aes.Key = SHA256.HashData(key);
			aes.IV = MD5.HashData(key);
			return aes;
		}

		public static string Encrypt(string plainText, byte[] key)
		{
			byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
			using (Aes aes = Create(key))
				return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
		}

		public static string Decrypt(string cipherText, byte[] key)
		{
			using (Aes aes = Create(key))
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV));
		}

		/// <summary>A packet: the first len bytes of data under the protocol key.</summary>
		public static string Encrypt(byte[] data, int len)
		{
			using (Aes aes = Create(PacketKey))
				return Convert.ToBase64String(aes.EncryptCbc(new ReadOnlySpan<byte>(data, 0, len), aes.IV));
		}

		public static byte[] DecryptBytes(string packet)
		{
			using (Aes aes = Create(PacketKey))
				return aes.DecryptCbc(Convert.FromBase64String(packet), aes.IV);
		}
	}
}
