using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7) over UTF-8 text. The key and IV are hashed from the two given strings to the
/// sizes AES needs.
/// </summary>
public class CryptManager
{
	byte[] key;
	byte[] iv;

	public CryptManager(string key, string iv)
	{
		this.key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		this.iv = MD5.HashData(Encoding.UTF8.GetBytes(iv));
	}

	/// <summary>
	/// base64 chooses Base64 text for the cipher bytes; otherwise they are written as hex.
	/// </summary>
	public string Encrypt(string json_string, bool base64)
	{
		using (Aes aes = create())
		{
			byte[] plain = Encoding.UTF8.GetBytes(json_string);
			byte[] cipher = aes.EncryptCbc(plain, iv);
			return base64 ? Convert.ToBase64String(cipher) : Convert.ToHexString(cipher);
		}
	}

	public string Decrypt(string json_string, bool base64)
	{
		using (Aes aes = create())
		{
			string text = json_string.Trim();
			byte[] cipher = base64 ? Convert.FromBase64String(text) : Convert.FromHexString(text);
			return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
		}
	}

	Aes create()
	{
		Aes aes = Aes.Create();
		aes.Key = key;
		return aes;
	}
}
