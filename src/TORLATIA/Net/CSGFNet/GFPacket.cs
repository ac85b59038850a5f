/*
 * Builds, serializes and parses the packets of the network protocol. A packet has a one-byte kind,
 * a sequence number, a reply sequence number and a JSON body. The constructor turns the JSON into
 * body bytes, optionally zipped and/or encrypted with the sequence number and wrapped in a small
 * JSON object, and BuildBody reverses those steps on receipt. Serialize and Deserialize write and
 * read a fixed 38-byte header whose layout depends on whether a session key is present, while Send
 * and Receive move packets over a stream. CompareTo orders packets by sequence number with
 * wraparound.
 */
using System;
using System.IO;
using System.Text;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace TORLATIA.Net.CSGFNet
{
  public class GFPacket : IComparable
  {
    /// <summary>
    /// Packet kinds carried in the first header byte; the UDP transport sends C to connect, T to
    /// request a resend and Q to close.
    /// </summary>
    public const char GFN_PKT_CONN = 'C';
    public const char GFN_PKT_ACCEPT = 'D';
    public const char GFN_PKT_EVENT = 'E';
    public const char GFN_PKT_REQUEST = 'R';
    public const char GFN_PKT_RESPONSE = 'S';
    public const char GFN_PKT_RESENDRQ = 'T';
    public const char GFN_PKT_CHECK = 'H';
    public const char GFN_PKT_CLOSE = 'Q';

    /// <summary>
    /// Header field widths in bytes: 16 for each sequence number and 5 for the body length, so 38 =
    /// 1 kind byte + 16 + 16 + 5. The session-key layout splits the first 16 into 8 for the key and
    /// 8 for the sequence.
    /// </summary>
    private const int GFN_HDR_SERNO = 16;
    private const int GFN_HDR_BODY = 5;
    private const int GFN_HDR_SIZE = 38;
    private static Encoding charset = GFNet.NETCHARSET;
    private char pkind;
    private long pser;
    private long rser;
    private long sessKey;
    private Json jsn;
    /// <summary>
    /// Body length as written in the header; it is updated together with body whenever body is
    /// replaced.
    /// </summary>
    private int blen;
    private byte[] body;

    public GFPacket(char pkind, long pser, long rser, Json jsn, bool isEnc, bool isDebug, bool isZip, bool isEncZip)
      : this(pkind, pser, rser, jsn, isEnc, isDebug, isZip, isEncZip, 0)
    {
    }

    /// <summary>
    /// Body pipeline: in encrypt-zip mode the JSON text is zipped and then encrypted into an
    /// encZipStr field. Otherwise it is optionally zipped into a zipStr field, then optionally
    /// encrypted into an encStr field, and with neither it is sent as plain text. Encryption is
    /// keyed with pser, so the receiver must decrypt with the same sequence number.
    /// </summary>
    public GFPacket(char pkind, long pser, long rser, Json jsn, bool isEnc, bool isDebug, bool isZip, bool isEncZip, long sessKey)
    {
      this.pkind = pkind;
      this.pser = pser;
      this.rser = rser;
      this.jsn = jsn;
      this.sessKey = sessKey;
      
      String str = null;
      try
      {
        // A null jsn leaves body null and blen 0, so only the header is sent.
        if (jsn != null)
        { // JSON is existing
          str = jsn.ToJsonString(); // body is set in bytes
        }
        // In debug mode body starts as the plain text, and the zip or encryption steps below
        // overwrite it when they apply.
        if (isDebug)
        { // use string as body;
          if (str != null)
          {
            body = charset.GetBytes(str);
            blen = body.Length;
          }
          else
          {
            blen = 0;
            body = null;
          }
        }
        if (jsn != null)
        {
          if (isEncZip)
          {
            String zipstr = Encryptor.EncryptB64(Zipper.Encode(str, charset), pser);
            JsonObject jobj = new JsonObject();
            jobj.Put("encZipStr", zipstr);
            str = jobj.ToJsonString();
            body = charset.GetBytes(str);
            blen = body.Length;
            if (isDebug) {
              try
              {
                Console.WriteLine("send encrypted zip..."+"["+charset.GetString(Serialize())+"]");
              }
              catch (Exception) {}
            }
          }else {
            if (isZip)
            {
              String zipped = Zipper.EncodeB64(str, charset);
              JsonObject jobj = new JsonObject();
              jobj.Put("zipStr", zipped);
              str = jobj.ToJsonString();
              body = charset.GetBytes(str);
              blen = body.Length;
              if (isDebug) {
                try
                {
                  Console.WriteLine("send zipped..."+"["+charset.GetString(Serialize())+"]");
                }
                catch (Exception) {}
              }
            }
            if (isEnc)
            {
              // Encrypts whatever str holds at this point, which is the zip wrapper when isZip is
              // set, so zipping happens inside the encryption.
              String encstr = Encryptor.EncryptB64(charset.GetBytes(str), pser);
              JsonObject jobj = new JsonObject();
              jobj.Put("encStr", encstr);
              str = jobj.ToJsonString();
              body = charset.GetBytes(str);
              blen = body.Length;
              if (isDebug) {
                try
                {
                  Console.WriteLine("send encrypted..."+"["+charset.GetString(Serialize())+"]");
                }
                catch (Exception) {}
              }
            }else {
              // Skipped when the zip or debug step already filled body.
              if (body == null) {
                body = charset.GetBytes(str);
                blen = body.Length;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any failure in the pipeline, not only a charset problem, is reported with this message.
        throw new GFNetException("unsupported charset: " + charset, e);
      }
    }

    public long GetSessKey()
    {
      return sessKey;
    }

    public void SetSessKey(long sessKey) {
      this.sessKey = sessKey;
    }

    protected GFPacket()
    {
    }

    /// <summary>
    /// A non-zero session key switches to the layout with 8 bytes of key and 8 of sequence. Both
    /// layouts give the same 38-byte header, so the reader must be told which one applies through
    /// hasSessKey.
    /// </summary>
    public byte[] Serialize()
    {
      try
      {
        MemoryStream bo = new MemoryStream();
        bo.WriteByte((byte)pkind);
        if (sessKey == 0) {
          StrUtils.Write(bo, StrUtils.ToHexBytes(pser, GFN_HDR_SERNO));
        }
        else {
          StrUtils.Write(bo, StrUtils.ToHexBytes(sessKey, 8));
          StrUtils.Write(bo, StrUtils.ToHexBytes(pser, 8));
        }
        StrUtils.Write(bo, StrUtils.ToHexBytes(rser, GFN_HDR_SERNO));
        StrUtils.Write(bo, StrUtils.ToHexBytes(blen, GFN_HDR_BODY));
        // Body bytes follow the header directly; a packet without a body is exactly 38 bytes.
        if (blen > 0 && body != null)
          StrUtils.Write(bo, body);
        return bo.ToArray();
      }
      catch (Exception e)
      {
        throw new GFNetException("write failed.", e);
      }
    }

    /// <summary>
    /// Undoes the sender's pipeline. The raw body is parsed as JSON; then an encZipStr field is
    /// decrypted with pser and unzipped, or else an encStr field is decrypted and a zipStr field
    /// unzipped, reparsing jsn after each step. A body that is not a JSON object fails the casts
    /// and surfaces as a JSON parse failure.
    /// </summary>
    private static void BuildBody(GFPacket pkt, byte[] body, int offset, int len, bool isEnc, bool isDebug, bool isZip, bool isEncZip)
    {
      try
      {
        String enccZipStr = charset.GetString(body, offset, len);
        pkt.jsn = Json.Parse(enccZipStr);
        
        if (isEncZip)
        {
          String encZipStr = ((JsonObject) pkt.jsn).GetString("encZipStr");
          if (encZipStr != null) {
            if (isDebug) {
              try
              {
                pkt.body = charset.GetBytes(enccZipStr);
                pkt.blen = pkt.body.Length;
                Console.WriteLine("recv encrypted zip..."+"["+charset.GetString(pkt.Serialize())+"]");
              }
              catch (Exception) {}
            }
            
            byte[] zipbin = Encryptor.DecryptB64(encZipStr, pkt.pser);
            pkt.body = Zipper.Decode(zipbin);
            pkt.blen = pkt.body.Length;
            pkt.jsn = Json.Parse(charset.GetString(pkt.body));
          }
        }else {
          if (isEnc)
          {
            String encStr = ((JsonObject)pkt.jsn).GetString("encStr");
            if (encStr != null)
            {
              if (isDebug) {
                try
                {
                  pkt.body = charset.GetBytes(enccZipStr);
                  pkt.blen = pkt.body.Length;
                  Console.WriteLine("recv encrypted..."+"["+charset.GetString(pkt.Serialize())+"]");
                }
                catch (Exception) {}
              }
    
  
              pkt.body = Encryptor.DecryptB64(encStr, pkt.pser);
              pkt.blen = pkt.body.Length;
              pkt.jsn = JsonParser.Parse(charset.GetString(pkt.body));
            }
          }
          else {
            pkt.body = charset.GetBytes(enccZipStr);
            pkt.blen = pkt.body.Length;
          }
    
          // usingZip only matters together with zippedStr, so a zipStr field is unzipped whether
          // or not isZip is set.
          bool usingZip = isZip;
          string zippedStr = ((JsonObject)pkt.jsn).GetString("zipStr");
          if (zippedStr != null)
            usingZip = true;
          if (usingZip && zippedStr != null)
          {
            if (isDebug) {
              try
              {
                Console.WriteLine("recv zipped..."+"["+charset.GetString(pkt.Serialize())+"]");
              }
              catch (Exception) {}
            }
            
            pkt.body = Zipper.DecodeB64(zippedStr);
            pkt.blen = pkt.body.Length;
            pkt.jsn = JsonParser.Parse(charset.GetString(pkt.body));
          }
        }
        if (isDebug) {
          try
          {
            Console.WriteLine("recving..."+"["+charset.GetString(pkt.Serialize())+"]");
          }
          catch (Exception) {}
        }
      }
      catch (Exception e)
      {
        throw new GFNetException("JSON parse failed.", e);
      }
    }

    /// <summary>
    /// Reads the header at fixed offsets and builds the body only if all declared bytes are
    /// present. With nobody true, a short input is accepted as a header only, which is how Receive
    /// parses its 38-byte header before reading the body; with nobody false, a short input throws.
    /// </summary>
    public static GFPacket Deserialize(byte[] inp, bool nobody, bool isEnc, bool isDebug, bool isZip, bool isEncZip, bool hasSessKey)
    {
      int offset = 0;
      GFPacket pkt = new GFPacket();
      pkt.pkind = (char)inp[offset++];

      if (hasSessKey) {
        pkt.sessKey = StrUtils.HexToLong(inp, offset, 8);
        offset += 8;
        pkt.pser = StrUtils.HexToLong(inp, offset, 8);
        offset += 8;
      }
      else {
        pkt.pser = StrUtils.HexToLong(inp, offset, GFN_HDR_SERNO);
        offset += GFN_HDR_SERNO;
      }
      pkt.rser = StrUtils.HexToLong(inp, offset, GFN_HDR_SERNO);
      offset += GFN_HDR_SERNO;
      pkt.blen = Convert.ToInt32(StrUtils.HexToLong(inp, offset, GFN_HDR_BODY));
      offset += GFN_HDR_BODY;
      if (pkt.blen > 0 && inp.Length >= offset + pkt.blen)
      { // offset is header size.
        BuildBody(pkt, inp, offset, pkt.blen, isEnc, isDebug, isZip, isEncZip);
      }
      else
      {
        if (!nobody && pkt.blen > 0)
        {
          throw new GFNetException("received data truncated.");
        }
        if (pkt.blen == 0) {
          if (isDebug) {
            try
            {
              Console.WriteLine("recving..."+"["+charset.GetString(pkt.Serialize())+"]");
            }
            catch (Exception) {}
          }
        }
        
      }
      return pkt;
    }

    public void Send(Stream s, int timeout)
    {
      try
      {
        byte[] outp = Serialize();
        StrUtils.Write(s, outp);
      }
      catch (GFNetException e)
      {
        throw e;
      }
      catch (Exception e)
      {
        throw new GFNetException("send packet failed.", e);
      }
    }

    /// <summary>
    /// Reads exactly the 38-byte header in the no-session-key layout, then reads blen body bytes
    /// and decodes them. On any other failure, if at least timeout has passed since the call
    /// (measured with Environment.TickCount), the error becomes GFNetTimeoutException.
    /// </summary>
    public static GFPacket Receive(Stream s, long timeout, Object owner, bool isEnc, bool isDebug, bool isZip, bool isEncZip)
    {
      long tim1 = Environment.TickCount;
      try
      {
        byte[] inp = new byte[GFN_HDR_SIZE];
        StrUtils.Read(s, inp);
        // isEnc is passed as true but has no effect here, because a 38-byte input is never long
        // enough for Deserialize to build a body.
        GFPacket pkt = GFPacket.Deserialize(inp, true, true, isDebug, isZip, isEncZip, false);

        byte[] body = null;
        if (pkt.blen > 0)
        {
          body = new byte[pkt.blen];
          StrUtils.Read(s, body);
          pkt.body = body;
          BuildBody(pkt, body, 0, pkt.blen, isEnc, isDebug, isZip, isEncZip);
        }
        return pkt;
      }
      catch (GFNetException e)
      {
        throw e;
      }
      catch (Exception e)
      {
        if (Environment.TickCount - tim1 >= timeout)
        {
          throw new GFNetTimeoutException("recv timeout.", e);
        }
        throw new GFNetException("receive packet failed.", e);
      }
    }

    public char GetPkind()
    {
      return pkind;
    }

    public long GetPser()
    {
      return pser;
    }

    public long GetRser()
    {
      return rser;
    }

    public Json GetJsn()
    {
      return jsn;
    }

    public byte[] GetBody()
    {
      return body;
    }

    /// <summary>
    /// Orders by pser with wraparound: a difference beyond ±0xffffff00 means one side wrapped, so
    /// the order is flipped. For example, comparing 1 with 0xffffffff gives about -0xfffffffe, so
    /// Math.Sign(0xffffffff - 1) = 1 puts packet 1 after.
    /// </summary>
    public int CompareTo(Object o)
    {
      GFPacket tmp = (GFPacket)o;
      long res = GetPser() - tmp.GetPser();
      if (res < -0xffffff00 || res > 0xffffff00)
        return Math.Sign(tmp.GetPser() - GetPser());
      return (int)res;
    }
  }//public class GFPacket
}//namespace TORLATIA.Net.CSGFNNet
