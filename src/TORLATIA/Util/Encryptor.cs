/*
 * Turns bytes into Base64 text and back with AES, under a key hashed from a number. Each
 * encryption draws a new IV, so the same input and key give different text each time.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TORLATIA.Util
{
  // AES-256-CBC; the key is SHA-256 of the packet serial, a random IV precedes the cipher text.
  public static class Encryptor
  {
    private const int IVSZ = 16;

    private static byte[] DeriveKey(long key)
    {
      using (SHA256 sha = SHA256.Create())
      {
        // The number is appended in decimal to a fixed prefix and the ASCII bytes are hashed,
        // which yields the 32 bytes AES-256 needs.
        return sha.ComputeHash(Encoding.ASCII.GetBytes("GFPacket:" + key));
      }
    }

    public static string EncryptB64(byte[] bytes, long key)
    {
      using (Aes aes = Aes.Create())
      {
        aes.Key = DeriveKey(key);
        aes.GenerateIV();
        MemoryStream outp = new MemoryStream();
        outp.Write(aes.IV, 0, IVSZ);
        // Disposing the CryptoStream writes the final padded block, so the output is read only
        // after this using ends; 20 input bytes pad to 32, and with the 16-byte IV that makes 48
        // bytes, or 64 Base64 characters.
        using (CryptoStream cs = new CryptoStream(outp, aes.CreateEncryptor(), CryptoStreamMode.Write))
        {
          cs.Write(bytes, 0, bytes.Length);
        }
        return Convert.ToBase64String(outp.ToArray());
      }
    }

    public static byte[] DecryptB64(string text, long key)
    {
      byte[] data = Convert.FromBase64String(text);
      if (data.Length < IVSZ)
        throw new CryptographicException("encrypted data too short.");
      using (Aes aes = Aes.Create())
      {
        aes.Key = DeriveKey(key);
        byte[] iv = new byte[IVSZ];
        Array.Copy(data, iv, IVSZ);
        aes.IV = iv;
        using (ICryptoTransform dec = aes.CreateDecryptor())
        {
          // A wrong key or altered data usually fails the padding check and throws
          // CryptographicException.
          return dec.TransformFinalBlock(data, IVSZ, data.Length - IVSZ);
        }
      }
    }
  }
}
