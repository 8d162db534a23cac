/*
 * Encrypts ASCII text with Rijndael in CBC mode using a 256-bit block and ISO10126 padding, and
 * decrypts it again. ENCRYPT derives the IV from getRandomIV combined with MCP.secretKey and
 * returns Base64 of ciphertext, then "::", then the IV's ASCII bytes. DECRYPT recovers that IV
 * through getIVForDecryption and treats everything before the trailing 34 bytes as ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
 
public class Crypto_JAS
{

	public static string key = "key";
	

	public static string ENCRYPT(string input)
	{
		string temp = input.ToString();

		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Padding = PaddingMode.ISO10126;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;
		rijndael.BlockSize = 256;


		byte[] keys = Encoding.ASCII.GetBytes (key);
		// The IV is a fresh random hex string joined to MCP.secretKey and passed through
		// MCP.Md5Sum; it travels in plain form after the separator.
		byte[] ivs = Encoding.ASCII.GetBytes (MCP.Md5Sum(getRandomIV() + MCP.secretKey));

		ICryptoTransform encryptor = rijndael.CreateEncryptor (keys, ivs);

		MemoryStream memoryStream = new MemoryStream();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

		byte[] plainTextData = Encoding.ASCII.GetBytes (temp);
		byte[] separator = Encoding.ASCII.GetBytes ("::");

		cryptoStream.Write (plainTextData, 0, plainTextData.Length);
		cryptoStream.FlushFinalBlock ();
		byte[] cipherTextData = memoryStream.ToArray ();
		// Layout is ciphertext, the two separator bytes, then the IV bytes, filled in that order
		// by the three loops below.
		byte[] merge = new byte[cipherTextData.Length + separator.Length + ivs.Length];

		for (int i = 0; i < cipherTextData.Length; i++) 
		{
			merge [i] = cipherTextData [i];
		}

		for (int j = 0; j < separator.Length; j++) 
		{
			merge [j + cipherTextData.Length] = separator [j];
		}

		for (int k = 0; k < ivs.Length; k++) 
		{
			merge [k + cipherTextData.Length + separator.Length] = ivs [k];
		}

		return Convert.ToBase64String(merge);
	}

	public static string DECRYPT(string input)
	{
		string temp = input.ToString();

		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Padding = PaddingMode.ISO10126;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;
		rijndael.BlockSize = 256;

		byte[] keys = Encoding.ASCII.GetBytes(key);
		byte[] ivs = getIVForDecryption(temp);

		ICryptoTransform encryptor = rijndael.CreateDecryptor (keys, ivs);

		// The 34 trailing bytes are the 2-byte "::" separator plus a 32-byte IV, matching the
		// 256-bit block size.
		byte[] cipherData = new byte[Convert.FromBase64String(temp).Length - 34];

		for (int i = 0; i < Convert.FromBase64String(temp).Length - 34; i++) 
		{
			cipherData [i] = Convert.FromBase64String(temp) [i];
		}

		MemoryStream memoryStream = new MemoryStream(cipherData);
		CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Read);

		// The buffer is as long as the ciphertext, which is enough because padding only ever adds
		// bytes; the loop repeats because Read may return fewer bytes than asked.
		byte[] plainTextData = new byte[cipherData.Length];

		int total = 0;
		int read;
		while ((read = cryptoStream.Read (plainTextData, total, plainTextData.Length - total)) > 0)
		{
			total += read;
		}

		return Encoding.ASCII.GetString(plainTextData, 0, total);
	}

	/// <summary>
	/// Sixteen random bytes become 32 lowercase hex characters, so bytes 0A FF give "0aff".
	/// </summary>
	public static string getRandomIV()
	{
		byte[] num = new byte[16];
		System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
		rng.GetBytes(num);
		string hasilRng = BitConverter.ToString(num);

		return hasilRng.Replace("-",string.Empty).ToLower();
	}

	public static byte[] getIVForDecryption(String encryptedString)
	{
		encryptedString = Encoding.UTF8.GetString(Convert.FromBase64String(encryptedString));

		int counter = 0;
		int counter2 = 0;

		// Scans from the end for the second colon, leaving counter2 at the first separator
		// character; with no colon, counter2 ends at 0 and the result starts at index 2.
		for (int i = encryptedString.Length - 1; i >= 0; i--)
		{
			counter2 = i;

			if (encryptedString [i] == System.Convert.ToChar(":")) 
			{
				counter++;

				if (counter == 2)
				{
					break;
				}
			}
		}
		return Encoding.ASCII.GetBytes(encryptedString.Substring (counter2 + 2, encryptedString.Length - (counter2 + 2)));
	}
}
