// Stand-in for the AESEncryption helper that decrypts the game server's replies: AES-256-CBC, PKCS7, base64 text,
// with a fixed key and IV derived here from "WildCatsResourceCheck".
using System;
using System.Security.Cryptography;
using System.Text;

public static class AESEncryption {
	static readonly byte[] s_key = SHA256.HashData(Encoding.UTF8.GetBytes("WildCatsResourceCheck"));
	static readonly byte[] s_iv = MD5.HashData(Encoding.UTF8.GetBytes("WildCatsResourceCheck"));

	public static string AES_encrypt(string input) {
		using (Aes aes = Aes.Create()) {
			aes.Key = s_key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(input ?? ""), s_iv, PaddingMode.PKCS7));
		}
	}

	// "" for empty or malformed input
	public static string AES_decrypt(string input) {
		if (string.IsNullOrEmpty(input))
			return "";
		try {
			using (Aes aes = Aes.Create()) {
				aes.Key = s_key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(input), s_iv, PaddingMode.PKCS7));
			}
		}
		catch (FormatException) {
			return "";
		}
		catch (CryptographicException) {
			return "";
		}
	}
}
