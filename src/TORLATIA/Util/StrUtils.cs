/*
 * Stream and hex helpers: exact-length reads and writes of byte buffers, and conversion between
 * numbers and fixed-width ASCII hex.
 */
using System;
using System.IO;
using System.Text;

namespace TORLATIA.Util
{
  public static class StrUtils
  {
    public static void Write(Stream s, byte[] buf)
    {
      s.Write(buf, 0, buf.Length);
    }

    public static void Read(Stream s, byte[] buf)
    {
      int off = 0;
      // Stream.Read may return fewer bytes than asked, so this loops until the buffer is full; a
      // stream that ends after 3 of 5 bytes throws.
      while (off < buf.Length)
      {
        int n = s.Read(buf, off, buf.Length - off);
        if (n <= 0)
          throw new EndOfStreamException("stream ended after " + off + " of " + buf.Length + " bytes.");
        off += n;
      }
    }

    public static byte[] ToHexBytes(long value, int digits)
    {
      String hex = value.ToString("X" + digits);
      // X pads to at least digits characters, so longer output means the value doesn't fit: 300
      // with 5 gives 0012C, 1048576 gives 100000 and throws, and any negative value prints 16
      // digits and throws.
      if (hex.Length > digits)
        throw new ArgumentException("value " + value + " does not fit in " + digits + " hex digits.");
      return Encoding.ASCII.GetBytes(hex);
    }

    public static long HexToLong(byte[] buf)
    {
      return HexToLong(buf, 0, buf.Length);
    }

    public static long HexToLong(byte[] buf, int offset, int length)
    {
      long value = 0;
      for (int i = offset; i < offset + length; i++)
      {
        // Each byte is read as one hex digit in either case and shifted in, so 0012C gives 300; a
        // non-hex byte throws FormatException, and an empty range gives 0.
        int d = Convert.ToInt32(((char)buf[i]).ToString(), 16);
        value = (value << 4) | (uint)d;
      }
      return value;
    }

    public static bool IsNull(string s)
    {
      return s == null || s.Trim().Length == 0;
    }
  }
}
