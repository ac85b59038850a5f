// Example of TORLATIA's GFNet: connect through the balancer, send a request and an event,
// print the response and the event that comes back, then close.
// usage: GfNetClient <balancerAddr> <balancerPort> [--enc] [--zip]
using System;
using System.Threading;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;

namespace GfNetClient
{
  class Handler : IGFNetEventHandler
  {
    public ManualResetEventSlim eventReceived = new ManualResetEventSlim();
    public ManualResetEventSlim closed = new ManualResetEventSlim();

    public void ConnectionClosed()
    {
      Console.WriteLine("connection closed");
      closed.Set();
    }

    public void EventReceived(JsonObject evt)
    {
      Console.WriteLine("event: " + evt.ToJsonString());
      eventReceived.Set();
    }

    public Json RequestReceived(JsonObject req)
    {
      return null;
    }

    public void ExceptionOccurred(Exception e)
    {
      Console.WriteLine("exception: " + e);
    }
  }

  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("usage: GfNetClient <balancerAddr> <balancerPort> [--enc] [--zip]");
        return 2;
      }
      bool enc = Array.IndexOf(args, "--enc") >= 0;
      bool zip = Array.IndexOf(args, "--zip") >= 0;
      const int timeout = 10000;

      Handler handler = new Handler();
      GFNet net = GFNet.Create(args[0], int.Parse(args[1]), GFNetType.UDP, handler, timeout, false, enc, zip);

      ManualResetEventSlim connected = new ManualResetEventSlim();
      Json conres = null;
      net.Connect(new JsonObject().Put("svcaId", "example"), res => { conres = res; connected.Set(); });
      if (!connected.Wait(timeout + 5000) || conres == null)
      {
        Console.WriteLine("connect failed");
        return 1;
      }
      Console.WriteLine("connected: " + conres.ToJsonString());

      ManualResetEventSlim answered = new ManualResetEventSlim();
      JsonObject req = new JsonObject().Put("requests", new JsonArray()
        .Add(new JsonObject().Put("svcId", "GAME").Put("funcId", "GetScore")
          .Put("params", new JsonObject().Put("chapter", 3).Put("name", "Tori \"T\""))));
      net.Request(req, res => { Console.WriteLine("response: " + res.ToJsonStringPretty()); answered.Set(); });
      net.SendEvent(new JsonObject().Put("chat", "hello"));

      bool ok = answered.Wait(timeout) & handler.eventReceived.Wait(timeout);
      net.Close();
      handler.closed.Wait(2000);
      Console.WriteLine(ok ? "done" : "no answer");
      return ok ? 0 : 1;
    }
  }
}
