using System;
using System.Security.Cryptography;
using System.Text;

public static class CryptoUtils
{
	public static string CalcSHA1Hash(string text)
	{
		return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	// AES of the text's UTF-8 bytes, as Base64. The key and IV come from the password alone, so a
	// text always encrypts the same way: PlayerPrefsCrypto finds keys by their encrypted form.
	// An empty text stays empty both ways.
	public static string ToBase64(string text, string password)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		using (Aes aes = CreateAes(password))
		{
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
		}
	}

	public static string FromBase64(string text, string password)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		using (Aes aes = CreateAes(password))
		{
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
		}
	}

	private static Aes CreateAes(string password)
	{
		byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes(password));
		Aes aes = Aes.Create();
		aes.Key = key;
		aes.IV = MD5.HashData(key);
		return aes;
	}
}
