using System;
using System.Security.Cryptography;
using System.Text;

// AES (CBC, PKCS7) of the packed request parameters; the text travels as base64.
// The game server decrypts with AESDec of this same class.
public class Encrypt
{
	private const string kKey	= "FruitGameAESKey0123456789abcdef!";	// 32 bytes : AES-256
	private const string kIV	= "FruitGameIV_2014";					// 16 bytes

	public static string AESEnc(string plain)
	{
		using (Aes aes = CreateAes())
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] src = Encoding.UTF8.GetBytes(plain);
			return Convert.ToBase64String(encryptor.TransformFinalBlock(src, 0, src.Length));
		}
	}

	public static string AESDec(string cipher)
	{
		using (Aes aes = CreateAes())
		using (ICryptoTransform decryptor = aes.CreateDecryptor())
		{
			byte[] src = Convert.FromBase64String(cipher);
			return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(src, 0, src.Length));
		}
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.ASCII.GetBytes(kKey);
		aes.IV = Encoding.ASCII.GetBytes(kIV);
		return aes;
	}
}
