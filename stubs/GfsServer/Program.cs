// Stand-in for the GFS game server (the real one is not available). It speaks what
// TORLATIA.Net.CSGFNet.GFNet / GFNetUDP send, on 127.0.0.1:
//   a TCP balancer (5 hex digits of length + {"proto","svcaId"} -> {"ipAddr","portNo"}),
//   then GFPacket datagrams: C->D, R->S (echoes each request), E->E (echo), H ignored, Q->Q, T->resend.
// The client's enc/zip flags are detected from the body keys encStr/zipStr/encZipStr and mirrored.
// usage: GfsServer <balancerPort> <udpPort> [--drop N] [--debug]   (port 0 = pick a free one)
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace GfsServer
{
  class Session
  {
    public long sessKey;
    public EndPoint ep;
    public long serial;
    public bool isEnc;
    public bool isZip;
    public LinkedList<KeyValuePair<long, byte[]>> sndbuf = new LinkedList<KeyValuePair<long, byte[]>>();
  }

  static class Program
  {
    // datagram header: kind(1) sessKey(8) serial(8) rser(16) blen(5)
    private const int HDR_BLEN = 33;
    private const int HDR_SIZE = 38;
    private const int SNDBUFSZ = 20;
    private static readonly Encoding charset = Encoding.UTF8;

    private static Socket udp;
    private static Dictionary<long, Session> sessions = new Dictionary<long, Session>();
    private static Random rnd = new Random();
    private static long dropSerial = -1; // first sending of this serial is "lost" (kept in the send buffer)
    private static bool isDebug;

    static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("usage: GfsServer <balancerPort> <udpPort> [--drop N] [--debug]");
        return 2;
      }
      for (int i = 2; i < args.Length; i++)
      {
        if (args[i] == "--drop" && i + 1 < args.Length)
          dropSerial = long.Parse(args[++i]);
        else if (args[i] == "--debug")
          isDebug = true;
      }

      TcpListener balancer = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
      balancer.Start();
      udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
      udp.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(args[1])));
      int udpPort = ((IPEndPoint)udp.LocalEndPoint).Port;
      Console.WriteLine("ports " + ((IPEndPoint)balancer.LocalEndpoint).Port + " " + udpPort);

      Thread bt = new Thread(() => Balance(balancer, udpPort));
      bt.IsBackground = true;
      bt.Start();

      byte[] buf = new byte[65536];
      while (true)
      {
        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
        int len = udp.ReceiveFrom(buf, ref from);
        byte[] data = new byte[len];
        Array.Copy(buf, data, len);
        try
        {
          Handle(data, from);
        }
        catch (Exception e)
        {
          Console.WriteLine("bad packet from " + from + ": " + e.Message);
        }
      }
    }

    private static void Balance(TcpListener balancer, int udpPort)
    {
      while (true)
      {
        try
        {
          using (TcpClient client = balancer.AcceptTcpClient())
          using (NetworkStream s = client.GetStream())
          {
            byte[] buf = new byte[5];
            StrUtils.Read(s, buf);
            buf = new byte[StrUtils.HexToLong(buf)];
            StrUtils.Read(s, buf);
            JsonObject req = (JsonObject)Json.Parse(charset.GetString(buf));
            Console.WriteLine("balancer <- " + req.ToJsonString());

            JsonObject res = new JsonObject().Put("ipAddr", "127.0.0.1").Put("portNo", udpPort);
            buf = charset.GetBytes(res.ToJsonString());
            StrUtils.Write(s, StrUtils.ToHexBytes(buf.Length, 5));
            StrUtils.Write(s, buf);
          }
        }
        catch (Exception e)
        {
          Console.WriteLine("balancer: " + e.Message);
        }
      }
    }

    private static void Handle(byte[] data, EndPoint from)
    {
      if (data.Length < HDR_SIZE)
        throw new Exception("short packet (" + data.Length + " bytes)");
      long blen = StrUtils.HexToLong(data, HDR_BLEN, 5);
      bool hasBody = blen > 0 && data.Length >= HDR_SIZE + blen;
      bool isEnc = false, isZip = false;
      if (hasBody)
      { // the body's keys tell the client's enc/zip flags
        JsonObject outer = (JsonObject)Json.Parse(charset.GetString(data, HDR_SIZE, (int)blen));
        bool encZip = outer.Get("encZipStr") != null;
        isEnc = encZip || outer.Get("encStr") != null;
        isZip = encZip || outer.Get("zipStr") != null;
      }
      GFPacket pkt = GFPacket.Deserialize(data, false, isEnc, isDebug, isZip, isEnc && isZip, true);
      Console.WriteLine("<- " + pkt.GetPkind() + " #" + pkt.GetPser() + " rser " + pkt.GetRser()
        + (pkt.GetJsn() != null ? " " + pkt.GetJsn().ToJsonString() : ""));

      Session s;
      if (pkt.GetPkind() == GFPacket.GFN_PKT_CONN)
      {
        s = new Session();
        do
          s.sessKey = rnd.Next(1, int.MaxValue);
        while (sessions.ContainsKey(s.sessKey));
        sessions[s.sessKey] = s;
      }
      else if (!sessions.TryGetValue(pkt.GetSessKey(), out s))
      {
        Console.WriteLine("unknown session " + pkt.GetSessKey() + ", dropped.");
        return;
      }
      s.ep = from;
      if (hasBody)
      {
        s.isEnc = isEnc;
        s.isZip = isZip;
      }

      switch (pkt.GetPkind())
      {
        case GFPacket.GFN_PKT_CONN:
          JsonObject result = new JsonObject().Put("sessKey", s.sessKey)
            .Put("svcaId", ((JsonObject)pkt.GetJsn()).GetString("svcaId"));
          Send(s, GFPacket.GFN_PKT_ACCEPT, pkt.GetPser(), new JsonObject().Put("resCode", "0").Put("result", result));
          break;
        case GFPacket.GFN_PKT_REQUEST:
          JsonArray results = new JsonArray();
          JsonArray reqs = (JsonArray)((JsonObject)pkt.GetJsn()).Get("requests");
          for (int i = 0; reqs != null && i < reqs.Size(); i++)
          {
            JsonObject r = (JsonObject)reqs.Get(i);
            JsonObject res = new JsonObject().Put("svcId", r.GetString("svcId"))
              .Put("funcId", r.GetString("funcId")).Put("success", true);
            if (r.Get("params") != null)
              res.Put("params", r.Get("params"));
            results.Add(res);
          }
          Send(s, GFPacket.GFN_PKT_RESPONSE, pkt.GetPser(),
            new JsonObject().Put("success", true).Put("resCode", "0").Put("results", results));
          break;
        case GFPacket.GFN_PKT_EVENT:
          Send(s, GFPacket.GFN_PKT_EVENT, 0, pkt.GetJsn());
          break;
        case GFPacket.GFN_PKT_CLOSE:
          Send(s, GFPacket.GFN_PKT_CLOSE, pkt.GetPser(), null);
          sessions.Remove(s.sessKey);
          break;
        case GFPacket.GFN_PKT_RESENDRQ:
          foreach (KeyValuePair<long, byte[]> p in s.sndbuf)
          {
            if (p.Key == pkt.GetRser())
            {
              Console.WriteLine("-> resend #" + p.Key);
              udp.SendTo(p.Value, s.ep);
            }
          }
          break;
        case GFPacket.GFN_PKT_CHECK:
          break;
        default:
          Console.WriteLine("unknown packet kind '" + pkt.GetPkind() + "', dropped.");
          break;
      }
    }

    private static void Send(Session s, char kind, long rser, Json jsn)
    {
      s.serial = s.serial == 0xFFFFFFFFL ? 1 : s.serial + 1;
      byte[] data = new GFPacket(kind, s.serial, rser, jsn, s.isEnc, isDebug, s.isZip, s.isEnc && s.isZip, s.sessKey).Serialize();
      s.sndbuf.AddFirst(new KeyValuePair<long, byte[]>(s.serial, data));
      if (s.sndbuf.Count > SNDBUFSZ)
        s.sndbuf.RemoveLast();
      if (s.serial == dropSerial)
      {
        Console.WriteLine("-> " + kind + " #" + s.serial + " dropped (simulated loss)");
        return;
      }
      Console.WriteLine("-> " + kind + " #" + s.serial + " rser " + rser + (jsn != null ? " " + jsn.ToJsonString() : ""));
      udp.SendTo(data, s.ep);
    }
  }
}
