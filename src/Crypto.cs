/*
 * Encrypts and decrypts strings with a Rijndael cipher in CBC mode, using 256-bit blocks and
 * ISO10126 padding. Both methods derive the same 32-byte key from MCP.secretKey and MCP.salt using
 * PBKDF2 with 1000 iterations. Encrypt returns Base64 of the cipher output, and that output starts
 * with the random IV encrypted as its first block. Decrypt expects exactly that layout. Both
 * methods catch any exception, log it and return an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

public class Crypto
{
    // Encrypt
    public static string Encrypt(string plainText)
    {
        // Stays empty if any step below throws, so callers get an empty string instead of an
        // exception.
        string outStr = string.Empty;
        try
        {
            // Read through https://stackoverflow.com/questions/18648084/rfc2898-pbkdf2-with-sha256-as-digest-in-c-sharp
            int iterations = 1000;
            int keySize = 256;
            // Decrypt must read the salt with the same ASCII encoding, or the two methods derive
            // different keys.
            byte[] salt = Encoding.ASCII.GetBytes(MCP.salt);
            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            Rfc2898DeriveBytes _passwordBytes = new Rfc2898DeriveBytes(MCP.secretKey, salt, iterations);
            // 256 / 8 = 32 bytes, which matches the 256-bit key size set below.
            byte[] key = _passwordBytes.GetBytes(keySize / 8);
            RijndaelManaged _symmetricKey = new RijndaelManaged();
            _symmetricKey.BlockSize = 256;
            _symmetricKey.KeySize = 256;
            _symmetricKey.Padding = PaddingMode.ISO10126;
            _symmetricKey.Mode = CipherMode.CBC;

            // The IV comes from the new RijndaelManaged instance, which generates a random one, so
            // each call uses a fresh IV.
            ICryptoTransform _encryptor = _symmetricKey.CreateEncryptor(key, _symmetricKey.IV);
            MemoryStream _memoryStream = new MemoryStream();

            CryptoStream _cryptoStream = new CryptoStream(_memoryStream, _encryptor, CryptoStreamMode.Write);

            // The IV passes through the encryptor as the first plaintext block, so the output
            // begins with its encrypted form, not the raw IV. For a 5-byte input the result is 32
            // bytes for that block plus 32 padded bytes: 64 bytes, or 88 Base64 characters.
            _cryptoStream.Write(_symmetricKey.IV, 0, _symmetricKey.IV.Length);
            _cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // Writes the final padded block; without this call the trailing partial block would be
            // missing from the output.
            _cryptoStream.FlushFinalBlock();

            _memoryStream.Close();
            _cryptoStream.Close();

            // ToArray still returns the buffered bytes after the stream has been closed.
            byte[] cipherTextBytes = _memoryStream.ToArray();
            outStr = Convert.ToBase64String(cipherTextBytes);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(ex.ToString());
        }
        return outStr;
    }

    // Decrypt
    public static string Decrypt(string cipherText)
    {
        string outStr = string.Empty;
        try
        {
            // Read through https://stackoverflow.com/questions/18648084/rfc2898-pbkdf2-with-sha256-as-digest-in-c-sharp
            int iterations = 1000;
            int keySize = 256;
            byte[] _saltBytes = Encoding.ASCII.GetBytes(MCP.salt);
            // Input that is not valid Base64 throws FormatException here, and the catch turns it
            // into an empty result.
            byte[] _cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            
            Rfc2898DeriveBytes _passwordBytes = new Rfc2898DeriveBytes(MCP.secretKey, _saltBytes, iterations);
            byte[] _keyBytes = _passwordBytes.GetBytes(keySize / 8);
            var symmetricKey = new RijndaelManaged();
            symmetricKey.BlockSize = 256;
            symmetricKey.KeySize = 256;
            symmetricKey.Padding = PaddingMode.ISO10126;
            symmetricKey.Mode = CipherMode.CBC;

            // XXX : HACK - this is bad way to separate salt and IV from cipherText.But working.
            byte[] _ivStringBytes = new byte[symmetricKey.IV.Length];
            // The first 32 bytes are used as the IV. CBC decrypts each block as D(C[i]) XOR
            // C[i-1], so using the encrypted IV block from Encrypt as the chaining value recovers
            // the real plaintext from the second block on. Input shorter than 32 bytes throws here
            // and yields an empty string.
            for (int i = 0; i < symmetricKey.IV.Length; i++)
            {
                _ivStringBytes[i] = _cipherTextBytesWithSaltAndIv[i];
            }
            symmetricKey.IV = _ivStringBytes;

            // The remaining bytes are the ciphertext proper, for example 32 of the 64 bytes in the
            // 5-byte example.
            byte[] _cipherTextBytes = new byte[_cipherTextBytesWithSaltAndIv.Length - symmetricKey.IV.Length];
            for (int i = 0; i < _cipherTextBytesWithSaltAndIv.Length - symmetricKey.IV.Length; i++)
            {
                _cipherTextBytes[i] = _cipherTextBytesWithSaltAndIv[symmetricKey.IV.Length + i];
            }

            _cipherTextBytesWithSaltAndIv = _cipherTextBytes;

            // Decrypt
            var decryptor = symmetricKey.CreateDecryptor(_keyBytes, symmetricKey.IV);
            MemoryStream _plainTextMemoryStream = new MemoryStream(_cipherTextBytesWithSaltAndIv);

            symmetricKey.IV = _ivStringBytes;

            CryptoStream _decryptStream = new CryptoStream(_plainTextMemoryStream, decryptor, CryptoStreamMode.Read);
            // The ciphertext length is an upper bound on the plaintext length, because padding
            // only adds bytes.
            byte[] plainTextBytes = new byte[_cipherTextBytes.Length];
            // The count excludes the ISO10126 padding that the decryptor strips, for example 5 for
            // the 32-byte block above.
            int decryptedByteCount = _decryptStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            _plainTextMemoryStream.Close();
            _decryptStream.Close();

            outStr = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount );
            // Strips whitespace and NUL characters from both ends of the decoded text.
            outStr = outStr.Trim('\t', '\r', '\n', '\0', ' ');
        }
        catch (Exception ex)
        {
            // Logs the exception together with the input, wrapped in single quotes.
            UnityEngine.Debug.Log(ex.ToString() + @"'" + cipherText + @"'");
        }
        return outStr;
    }
}
