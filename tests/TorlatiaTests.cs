// TORLATIA: JSON, the object pool, GFPacket and GFNet over UDP against the GFS stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TORLATIA.Lang;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TorlatiaTests
{
    [Fact]
    public void Json_BuildsParsesAndPrints()
    {
        JsonObject built = new JsonObject().Put("items", new JsonArray()
            .Add(new JsonValue("a")).Add(new JsonValue(2)).Add(new JsonObject()).Add(null));
        Assert.Equal("{\"items\":[\"a\",\"2\",{},null]}", built.ToJsonString());
        Assert.Equal("{\n  \"items\":[\n    \"a\",\n    \"2\",\n    {},\n    null\n  ]\n}", built.ToJsonStringPretty());

        JsonObject parsed = (JsonObject)Json.Parse(" {\"n\": -1.5e3, \"ok\" : true, \"gone\":null,\r\n\t\"arr\":[1, [], {\"k\":\"v\"}]} ");
        Assert.True(parsed.Size() == 3 && parsed.GetDouble("n") == -1500.0 && parsed.GetBoolean("ok"));
        JsonArray arr = (JsonArray)parsed.Get("arr");
        Assert.True(((JsonValue)arr.Get(0)).GetInt() == 1 && arr.Get(1).Type == JsonType.ARRAY);
        Assert.Equal("v", ((JsonObject)arr.Get(2)).GetString("k"));
        Assert.Equal("x", ((JsonValue)Json.Parse("\"x\"")).GetString());
    }

    [Fact]
    public void Json_MalformedTextThrowsFormatException()
    {
        string[] bad =
        {
            "", "@", "{} x", "{1:2}", "{\"a\" 1}", "{\"a\":1 \"b\":2}", "[1 2]", "tru",
            "\"abc", "\"a\nb\"", "\"\\x\"", "\"\\u12G4\"", "\"\\u12", "-", "1.", "1e+",
        };
        foreach (string text in bad)
        {
            Exception e = Record.Exception(() => Json.Parse(text));
            Assert.True(e is FormatException, "no FormatException for <" + text + ">: " + e);
        }
        Assert.Throws<ArgumentNullException>(() => Json.Parse(null));
    }

    [Fact]
    public void Json_EscapesRoundTrip()
    {
        string s = "q\" b\\ s/ \n\r\t\b\f \u0001\u001f é 😀";
        string text = new JsonObject().Put("k\"\n", s).ToJsonString();
        Assert.Equal("{\"k\\\"\\n\":\"q\\\" b\\\\ s/ \\n\\r\\t\\b\\f \\u0001\\u001f é 😀\"}", text);
        Assert.Equal(s, ((JsonValue)((JsonObject)Json.Parse(text)).Get("k\"\n")).GetString());
        Assert.Equal("/é😀", ((JsonValue)Json.Parse("\"\\/\\u00E9\\ud83d\\ude00\"")).GetString());
    }

    private static XObjectPool Pool(int max, int create, string name)
    {
        Engine.Reset();
        GameObject prefab = new GameObject("Bullet");
        prefab.AddComponent<Image>();
        Engine.RegisterAsset("Bullet", prefab);
        return new XObjectPool(prefab, max, create, name);
    }

    private static string Active(XObjectPool pool) => string.Join(",", pool.Cast<GameObject>().Select(o => o.name).OrderBy(n => n));

    [Fact]
    public void XObjectPool_ActivatesDeactivatesAddsEnumeratesAndDisposes()
    {
        XObjectPool pool = Pool(4, 2, "B");
        Assert.Equal("", Active(pool));
        GameObject a = pool.ActivateObj();
        GameObject b = pool.ActivateObj();
        Assert.True(a.activeSelf && b.activeSelf && a != b && a.GetComponent<Image>() != null);
        pool.AddObject();
        GameObject c = pool.ActivateObj();
        Assert.Equal("B_0,B_1,B_2", Active(pool));

        pool.Deactivate(a);
        Assert.False(a.activeSelf);
        Assert.Equal(2, pool.Cast<GameObject>().Count());

        pool.Dispose();
        Engine.Step(1f / 30);
        Assert.True(a == null && b == null && c == null);
    }

    [Fact]
    public void XObjectPool_ExhaustedPoolGivesPlaceholder_DeactivateRestoresObject()
    {
        XObjectPool pool = Pool(1, 1, "C");
        GameObject x = pool.ActivateObj();
        GameObject placeholder = pool.ActivateObj();
        Assert.True(placeholder != null && placeholder != x);
        pool.AddObject();
        Assert.Equal("C_0", Active(pool));

        pool.Deactivate(placeholder);
        Assert.True(x.activeSelf);
        x.transform.SetParent(null);
        x.transform.localScale = new Vector3(2, 2, 2);
        pool.Deactivate(x);
        Assert.False(x.activeSelf);
        Assert.Same(pool.group.transform, x.transform.parent);
        Assert.Equal(Vector3.one, x.transform.localScale);

        Assert.Same(x, pool.ActivateObj());
        pool.DeactivateAll();
        Assert.Equal("", Active(pool));
    }

    [Fact]
    public void GFPacket_HeaderLayout_WithAndWithoutSessionKey()
    {
        GFPacket p = new GFPacket('R', 0x1A, 0x2B, new JsonObject().Put("a", "b"), false, false, false, false);
        byte[] bytes = p.Serialize();
        Assert.Equal("R000000000000001A000000000000002B00009{\"a\":\"b\"}", Encoding.ASCII.GetString(bytes));
        GFPacket q = GFPacket.Deserialize(bytes, false, false, false, false, false, false);
        Assert.Equal(('R', 0x1AL, 0x2BL, "b"), (q.GetPkind(), q.GetPser(), q.GetRser(), ((JsonObject)q.GetJsn()).GetString("a")));

        p.SetSessKey(0xABCDEF);
        bytes = p.Serialize();
        Assert.Equal("R00ABCDEF0000001A000000000000002B00009{\"a\":\"b\"}", Encoding.ASCII.GetString(bytes));
        q = GFPacket.Deserialize(bytes, false, false, false, false, false, true);
        Assert.Equal((0xABCDEFL, 0x1AL, 0x2BL), (q.GetSessKey(), q.GetPser(), q.GetRser()));

        Assert.Throws<GFNetException>(() => GFPacket.Deserialize(bytes[..^1], false, false, false, false, false, true));
        Assert.Null(GFPacket.Deserialize(bytes[..38], true, false, false, false, false, true).GetJsn());

        bytes = new GFPacket('H', 3, 0, null, false, false, false, false, 0x10).Serialize();
        Assert.Equal("H0000001000000003000000000000000000000", Encoding.ASCII.GetString(bytes));
    }

    [Theory]
    [InlineData(false, true, "zipStr")]
    [InlineData(true, false, "encStr")]
    [InlineData(true, true, "encZipStr")]
    public void GFPacket_ZippedOrEncryptedBodyReadsBack(bool enc, bool zip, string key)
    {
        string plain = "{\"msg\":[\"한글 \\\"q\\\"\",\"7\"]}";
        byte[] bytes = new GFPacket('E', 5, 0, Json.Parse(plain), enc, false, zip, enc && zip, 0x77).Serialize();
        JsonObject wire = (JsonObject)Json.Parse(Encoding.UTF8.GetString(bytes, 38, bytes.Length - 38));
        Assert.True(wire.Size() == 1 && wire.Get(key) != null, "body on the wire: " + wire.ToJsonString());
        GFPacket q = GFPacket.Deserialize(bytes, false, enc, false, zip, enc && zip, true);
        Assert.Equal(plain, q.GetJsn().ToJsonString());

        // read from a stream, the body is the decoded one
        bytes = new GFPacket('E', 5, 0, Json.Parse(plain), enc, false, zip, enc && zip).Serialize();
        q = GFPacket.Receive(new System.IO.MemoryStream(bytes), 1000, null, enc, false, zip, enc && zip);
        Assert.Equal(plain, Encoding.UTF8.GetString(q.GetBody()));
    }

    private static GFPacket Pkt(long ser) => new GFPacket('E', ser, 0, null, false, false, false, false);

    [Fact]
    public void ReceiveBuffer_OrdersBySerialAndDropsDuplicates()
    {
        SortedCollection<GFPacket> buf = new SortedCollection<GFPacket>();
        Assert.True(buf.Add(Pkt(3)) && buf.Add(Pkt(1)) && buf.Add(Pkt(2)));
        Assert.False(buf.Add(Pkt(2)));
        Assert.Equal(1, buf.Min.GetPser());
        Assert.True(buf.Remove(buf.Min) && buf.Min.GetPser() == 2);

        // serials wrap from 0xFFFFFFFF to 1, so the receiver must take 0xFFFFFFFF first
        buf.Clear();
        buf.Add(Pkt(1));
        buf.Add(Pkt(0xFFFFFFFFL));
        Assert.Equal(0xFFFFFFFFL, buf.Min.GetPser());
    }

    [Fact]
    public void StrUtils_HexIsFixedWidthUppercase_ReadsEitherCase()
    {
        Assert.Equal("000FF", Encoding.ASCII.GetString(StrUtils.ToHexBytes(255, 5)));
        Assert.Throws<ArgumentException>(() => StrUtils.ToHexBytes(0x100000, 5));
        Assert.Equal(0xABCDEFFFL, StrUtils.HexToLong(Encoding.ASCII.GetBytes("abCDefFF")));
        Assert.Equal(0xABL, StrUtils.HexToLong(Encoding.ASCII.GetBytes("xxABxx"), 2, 2));
        Assert.ThrowsAny<FormatException>(() => StrUtils.HexToLong(Encoding.ASCII.GetBytes("0G")));
    }

    // The GFS stand-in as a child process, with its stdout lines.
    private sealed class Server : IDisposable
    {
        public readonly int Port;
        public readonly Handler Out = new Handler();
        private readonly Process proc;

        public Server(string args = "")
        {
            proc = Process.Start(new ProcessStartInfo("dotnet", "GfsServer.dll 0 0 " + args)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            });
            proc.OutputDataReceived += (s, e) => Out.Add(e.Data ?? "");
            proc.BeginOutputReadLine();
            Assert.True(Out.Wait(l => l.Count > 0, 10000), "GfsServer did not start");
            Port = int.Parse(Out.Log[0].Split(' ')[1]);
        }

        public bool Got(string part) => Out.Wait(l => l.Any(s => s.Contains(part)), 3000);

        public void Dispose()
        {
            proc.Kill();
            proc.WaitForExit(5000);
            proc.Dispose();
        }
    }

    private sealed class Handler : IGFNetEventHandler
    {
        public readonly List<string> Log = new List<string>();

        public void Add(string entry)
        {
            lock (Log)
            {
                Log.Add(entry);
                Monitor.PulseAll(Log);
            }
        }

        public bool Wait(Func<List<string>, bool> done, int ms)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
            lock (Log)
            {
                while (!done(Log) && DateTime.UtcNow < end)
                {
                    Monitor.Wait(Log, end - DateTime.UtcNow);
                }
                return done(Log);
            }
        }

        public void ConnectionClosed() => Add("closed");

        public void EventReceived(JsonObject evt) => Add("event " + evt.ToJsonString());

        public Json RequestReceived(JsonObject req) => null;

        public void ExceptionOccurred(Exception e) => Add("exception " + e.Message);
    }

    private static GFNet Connect(int port, Handler h, int timeout, bool enc = false, bool zip = false)
    {
        GFNet net = GFNet.Create("127.0.0.1", port, GFNetType.UDP, h, timeout, false, enc, zip);
        net.Connect(new JsonObject().Put("svcaId", "test"), r => h.Add("connected " + (r as JsonObject)?.GetString("svcaId")));
        Assert.True(h.Wait(l => l.Count > 0, 5000), "connect never answered");
        return net;
    }

    private static readonly JsonObject Req = new JsonObject().Put("requests", new JsonArray().Add(new JsonObject()
        .Put("svcId", "GAME").Put("funcId", "GetScore").Put("params", new JsonObject().Put("name", "Tori \"T\""))));

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void GFNet_ConnectsRequestsExchangesEventsAndCloses(bool enc, bool zip)
    {
        using Server server = new Server();
        Handler h = new Handler();
        GFNet net = Connect(server.Port, h, 5000, enc, zip);

        JsonObject res = null;
        net.Request(Req, r => { res = (JsonObject)r; h.Add("response"); });
        net.SendEvent(new JsonObject().Put("chat", "hi 한"));
        Assert.True(h.Wait(l => l.Count == 3, 5000), "missing response or event");
        Assert.Equal(new[] { "connected test", "response", "event {\"chat\":\"hi 한\"}" }, h.Log);
        Assert.True(res.GetBoolean("success"));
        JsonObject result = (JsonObject)((JsonArray)res.Get("results")).Get(0);
        Assert.Equal("Tori \"T\"", ((JsonObject)result.Get("params")).GetString("name"));

        net.Close();
        Assert.True(h.Wait(l => l.Contains("closed"), 5000), "ConnectionClosed not called");
        Assert.True(server.Got("<- Q"));
        Assert.Throws<GFNetException>(() => net.SendEvent(new JsonObject()));
    }

    [Fact]
    public void GFNet_LostPacketIsResentAndDeliveredInOrderOnce()
    {
        using Server server = new Server("--drop 2");
        Handler h = new Handler();
        GFNet net = Connect(server.Port, h, 5000);
        net.Request(Req, r => h.Add("response"));
        net.SendEvent(new JsonObject().Put("n", 1));
        net.SendEvent(new JsonObject().Put("n", 2));
        Assert.True(h.Wait(l => l.Count >= 4, 5000), "lost response not recovered");
        Assert.True(server.Got("-> resend #2"));
        net.SendEvent(new JsonObject().Put("n", 3));
        Assert.True(h.Wait(l => l.Count >= 5, 5000));
        Assert.Equal(new[] { "connected test", "response", "event {\"n\":\"1\"}", "event {\"n\":\"2\"}", "event {\"n\":\"3\"}" }, h.Log);
        net.Close();
    }

    [Fact]
    public void GFNet_BalancerReplyInPiecesIsReadWhole_UnansweredConnectTimesOut()
    {
        using Server server = new Server();
        int udpPort = int.Parse(server.Out.Log[0].Split(' ')[2]);
        TcpListener balancer = new TcpListener(IPAddress.Loopback, 0);
        balancer.Start();
        new Thread(() =>
        {
            using TcpClient client = balancer.AcceptTcpClient();
            NetworkStream s = client.GetStream();
            byte[] len = new byte[5];
            StrUtils.Read(s, len);
            StrUtils.Read(s, new byte[StrUtils.HexToLong(len)]);
            byte[] body = Encoding.ASCII.GetBytes("{\"ipAddr\":\"127.0.0.1\",\"portNo\":" + udpPort + "}");
            byte[] reply = StrUtils.ToHexBytes(body.Length, 5).Concat(body).ToArray();
            try
            {
                foreach (byte[] piece in new[] { reply[..3], reply[3..12], reply[12..] })
                {
                    s.Write(piece);
                    Thread.Sleep(100);
                }
            }
            catch (System.IO.IOException)
            {
            }
        }) { IsBackground = true }.Start();
        Handler h = new Handler();
        GFNet net = Connect(((IPEndPoint)balancer.LocalEndpoint).Port, h, 5000);
        Assert.Equal("connected test", h.Log[0]);
        net.Close();
        balancer.Stop();

        // a listener whose queue is full never answers a connect
        using Socket full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        full.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        full.Listen(0);
        using Socket queued = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        queued.Connect(full.LocalEndPoint);
        Socket late = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        bool? connected = null;
        Thread connect = new Thread(() => connected = late.ConnectTimeouted("127.0.0.1", ((IPEndPoint)full.LocalEndPoint).Port, 500));
        connect.IsBackground = true;
        connect.Start();
        Assert.True(connect.Join(5000) && connected == false, "connect did not time out");
    }

    [Fact]
    public void GFNet_IdleConnectionReconnectsWithTheFirstRequest()
    {
        using Server server = new Server();
        GFNet net = GFNet.Create("127.0.0.1", server.Port, GFNetType.UDP, new Handler(), 2000);
        net.Connect(new JsonObject().Put("svcaId", "test").Put("userKey", "u1"), r => { });
        Assert.True(server.Out.Wait(l => l.Count(s => s.StartsWith("<- C") && s.Contains("\"userKey\":\"u1\"")) >= 2, 15000),
            "no reconnect with the first request");
        net.Close();
    }

    [Fact]
    public void GFNet_SendsHeartbeat()
    {
        using Server server = new Server();
        GFNet net = Connect(server.Port, new Handler(), 5000);
        // the heartbeat period is a fixed 10 s: once the checker has started, set its last check back
        FieldInfo lastCheck = typeof(GFNet).GetField("lastCheck", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(SpinWait.SpinUntil(() => (long)lastCheck.GetValue(net) != 0, 3000));
        lastCheck.SetValue(net, (long)Environment.TickCount - 10000);
        Assert.True(server.Got("<- H"), "no heartbeat");
        net.Close();
    }
}
