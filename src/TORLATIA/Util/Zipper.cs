/*
 * GZip compression of text in a given charset, with Base64 wrappers. Decode returns raw bytes, so
 * the caller decodes them with the same charset that was used to encode.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TORLATIA.Util
{
  public static class Zipper
  {
    public static byte[] Encode(string text, Encoding charset)
    {
      MemoryStream outp = new MemoryStream();
      using (GZipStream zip = new GZipStream(outp, CompressionMode.Compress))
      {
        byte[] buf = charset.GetBytes(text);
        zip.Write(buf, 0, buf.Length);
      }
      // The GZip stream has to be closed before ToArray so its final block and trailer are
      // written; MemoryStream.ToArray still works after the stream is closed.
      return outp.ToArray();
    }

    public static string EncodeB64(string text, Encoding charset)
    {
      return Convert.ToBase64String(Encode(text, charset));
    }

    public static byte[] Decode(byte[] zipped)
    {
      MemoryStream outp = new MemoryStream();
      // Data that isn't valid GZip throws InvalidDataException.
      using (GZipStream zip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
      {
        zip.CopyTo(outp);
      }
      return outp.ToArray();
    }

    public static byte[] DecodeB64(string text)
    {
      return Decode(Convert.FromBase64String(text));
    }
  }
}
