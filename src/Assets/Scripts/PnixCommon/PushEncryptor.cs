/*
 * Encrypt XORs the UTF-8 bytes with a repeating key and a position byte (i * 31 masked to 8 bits),
 * then base64-encodes the result. Because transform only XORs, applying it twice gives back the
 * input, so Decrypt undoes Encrypt.
 */
using System;
using System.Text;

namespace PnixCommon
{
	// 데이터 테이블과 저장 파일용 암호화 : 키로 XOR 한 뒤 base64 텍스트로 만든다.
	public class PushEncryptor
	{
		static readonly byte[] m_key = Encoding.UTF8.GetBytes("PnixWildCats");

		static byte[] transform(byte[] src)
		{
			byte[] dst = new byte[src.Length];
			for (int i = 0; i < src.Length; i++)
				dst[i] = (byte)(src[i] ^ m_key[i % m_key.Length] ^ (i * 31 & 0xFF));
			return dst;
		}

		public static string Encrypt(string plain)
		{
			return Convert.ToBase64String(transform(Encoding.UTF8.GetBytes(plain)));
		}

		public static string Decrypt(string cipher)
		{
			return Encoding.UTF8.GetString(transform(Convert.FromBase64String(cipher.Trim())));
		}
	}
}
