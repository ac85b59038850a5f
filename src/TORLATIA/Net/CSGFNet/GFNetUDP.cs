/*
 * Runs the network protocol over a UDP socket with its own reliability layer: each packet carries
 * a sequence number, a background GFReceiver thread reorders incoming packets and hands them on
 * strictly in order, and gaps trigger resend requests answered from a short history of sent
 * packets. ConnectPrivate starts the receiver, sends a connect packet and blocks on a semaphore
 * until ConnAccept stores the reply and session key. The receiver thread and senders share the
 * socket, sequence state and buffers, guarded by locks on the instance and on sndbuf. ClosePrivate
 * sends a close packet, waits for the disconnect, stops the thread and resets sequence state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Reflection;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace TORLATIA.Net.CSGFNet
{
  public class GFNetUDP : GFNet
  {
    private Socket sock;
    /// <summary>
    /// Number of recently sent packets kept in sndbuf to answer resend requests; a request for
    /// anything older goes unanswered.
    /// </summary>
    private const int SNDBUFSZ = 20; // maximum history retry size
    /// <summary>
    /// Sequence number of the last packet handed on. It is reset to 0 by ClosePrivate, so the first
    /// packet expected afterwards is 1.
    /// </summary>
    private long rcvseq;
    private ThreadWrapper receiver;
    private bool connected;
    /// <summary>
    /// Reply JSON from the connect handshake, set by ConnAccept and returned by ConnectPrivate.
    /// </summary>
    private Json conres;
    private IPEndPoint endpoint;
    /// <summary>
    /// Session key taken from the accept packet. 0 means none, which also selects the header layout
    /// GFPacket.Serialize writes.
    /// </summary>
    private long sessKey;
    internal static string clsname;

    static GFNetUDP()
    {
      clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;
    }

    /// <summary>
    /// Recently sent packets, newest first, capped at SNDBUFSZ.
    /// </summary>
    private LinkedList<GFPacket> sndbuf = new LinkedList<GFPacket>();
    /// <summary>
    /// Packets that arrived ahead of a gap, kept ordered so the lowest one can be taken with Min.
    /// </summary>
    private SortedCollection<GFPacket> rcvbuf = new SortedCollection<GFPacket>();
    /// <summary>
    /// Starts with 0 permits, so ConnectPrivate blocks until ConnAccept releases it or the wait
    /// times out; at most 10 releases can be pending.
    /// </summary>
    private Semaphore consem = new Semaphore(0, 10);
    public GFNetUDP()
      : base()
    {
      sessKey = 0;
    }

		/// <summary>
		/// Pairs a byte buffer with a remote endpoint: it is either built around outgoing data, or
		/// created as an empty buffer that Receive fills.
		/// </summary>
		class DatagramPacket
    {
      private byte[] buffer;
      private EndPoint ep;
      private int length;

      private GFNetUDP net;

      public DatagramPacket(byte[] data, EndPoint ep, GFNetUDP net)
      {
        this.buffer = data;
        this.length = data.Length;
        this.ep = ep;
        this.net = net;
      }

      public DatagramPacket(byte[] data, GFNetUDP net)
      {
        this.buffer = data;
        // Placeholder endpoint that ReceiveFrom replaces with the sender's address.
        this.ep = new IPEndPoint(IPAddress.Any, 0);
        this.length = 0;
        this.net = net;
      }


      public byte[] GetData()
      {
        return buffer;
      }

      public EndPoint GetEndPoint()
      {
        return ep;
      }

      public void Receive(Socket s)
      {
        // Blocks until a datagram arrives, rewriting ep with the sender; if the socket's receive
        // timeout elapses first, it throws instead.
        length = s.ReceiveFrom(buffer, ref ep);
        if (net.isDebug)
          Console.WriteLine("UDP packet length: " + length);
      }

      public int Length
      {
        get
        {
          return length;
        }
      }
    }

    private DatagramPacket CreateDatagram(GFPacket pkt)
    {
      // Stamps the current session key just before serializing, so a buffered packet resent later
      // carries the key in effect at resend time.
      pkt.SetSessKey(sessKey);
      return new DatagramPacket(pkt.Serialize(), endpoint, this);
    }

    private GFPacket CreatePacket(DatagramPacket pkt)
    {
      // Incoming datagrams are always parsed with the session-key header layout, and a body
      // shorter than its declared length throws.
      return GFPacket.Deserialize(pkt.GetData(), false, isEnc, isDebug, isZip, isEncZip, true);
    }

    private void ProcessPacket(GFPacket pkt)
    {
      // rcvseq advances before dispatch, so later ordering checks already expect the following
      // sequence number.
      rcvseq = pkt.GetPser();
      PacketRcvProc(pkt);
    }

    /// <summary>
    /// Background loop that reads datagrams, reorders them by sequence number and requests a resend
    /// while a gap remains.
    /// </summary>
    class GFReceiver : ThreadWrapper
    {
      internal static string clsname;

      static GFReceiver()
      {
        clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;
      }

      private GFNetUDP sudp;
      public GFReceiver(GFNetUDP sudp)
      {
        this.sudp = sudp;
      }
      public override string ToString()
      {
        return clsname;
      }

      /// <summary>
      /// Sequence numbers wrap after 0xffffffff straight to 1, skipping 0.
      /// </summary>
      private long GetNextSeq()
      {
        if (sudp.rcvseq == 0xffffffff)
          return 0x1;
        return sudp.rcvseq + 1;
      }

      private bool IsNextPacket(GFPacket pkt)
      {
        return (pkt.GetPser() == GetNextSeq());
      }

      /// <summary>
      /// Decides whether a packet is the next expected one or later, allowing for wraparound. A
      /// difference below -0xf0000000 means the counter wrapped: for example, with next 0xffffffff,
      /// packet 2 gives about -0xfffffffd and so counts as later. A difference above 0xf0000000
      /// counts as earlier.
      /// </summary>
      private bool IsAfterPacket(GFPacket pkt)
      {
        long incr = pkt.GetPser() - GetNextSeq();
        if (incr < -0xf0000000)
          return true;
        if (incr > 0xf0000000)
          return false;
        return (incr >= 0);
      }

      public override void Run()
      {
        try
        {
          while (sudp.brunning)
          {
            var temppkt = new DatagramPacket(new byte[MAXPKTSZ], sudp);
            try
            {
              temppkt.Receive(sudp.sock);
              GFPacket pkt = sudp.CreatePacket(temppkt);

              // Packets older than the next expected one were already handled and go to the else
              // branch.
              if (IsAfterPacket(pkt))
              { // process this
                // drop duplicated pkt #, or put into received buffer
                sudp.rcvbuf.Add(pkt);

                // sort buffer using PacketNumber
                GFPacket min = sudp.rcvbuf.Min;
                // Drains rcvbuf from its lowest entry: the next expected packet is processed,
                // stale ones are discarded, and the loop stops at the first gap. For example, with
                // rcvseq 5 and buffer {6, 7}, it processes 6 then 7 and empties the buffer; with
                // rcvseq 6 and buffer {8}, it stops at once.
                while (IsNextPacket(min) || !IsAfterPacket(min))
                {
                  sudp.rcvbuf.Remove(min);
                  if (IsNextPacket(min))
                  {
                    // An in-order arrival resets the resend counter.
                    sudp.resendscnt = 0;
                    if (sudp.connected)
                    {
                      // Once connected, processing holds the same instance lock SendBase takes, so
                      // dispatch never interleaves with a send.
                      lock (sudp)
                        sudp.ProcessPacket(min);
                    }
                    else
                      sudp.ProcessPacket(min);
                  }
                  if (sudp.rcvbuf.Count <= 0)
                    break;
                  min = sudp.rcvbuf.Min;
                }

                // packet loss detection
                if (sudp.rcvbuf.Count > 0)
                { // packet loss is likely...
                  // Anything left after draining lies beyond a gap, so a T packet asks for
                  // sequence GetNextSeq(); with rcvseq 6 and 8 buffered it requests 7. This
                  // repeats on every later arrival while the gap lasts.
                  var rqpkt = new GFPacket('T', sudp.NextSeq(), GetNextSeq(), null,
                    sudp.isEnc, sudp.isDebug, sudp.isZip, sudp.isEncZip, sudp.sessKey);
                  sudp.SendInternal(rqpkt); // send re-request packet.
                  sudp.resendscnt++;
                }
              }
              else
              {
                if (sudp.isDebug)
                  Console.WriteLine("this packet processed already. dropped." + this);
              }
            }
            catch (Exception e)
            {
              // Closing the socket during shutdown makes ReceiveFrom throw; with brunning already
              // false, the thread just exits.
              if (!sudp.brunning)
                return;

              // Receive errors, including receive timeouts and malformed packets, lead to
              // Reconnect while reconcnt is at most 5. Beyond that, the error is reported through
              // evtHdr and the thread ends.
              if (sudp.reconcnt > 5)
              {
                Console.WriteLine("Socket Exception: " + e.StackTrace + ":" + this);
                sudp.evtHdr.ExceptionOccurred(e);
                return;
              }
              try
              {
                sudp.Reconnect();
              }
              catch (GFNetException)
              {
                // Clearing isSuspended lets the finally block below close the connection if it is
                // still marked running.
                sudp.isSuspended = false;
                sudp.evtHdr.ExceptionOccurred(e);
                return;
              }
            }
          }
        }
        finally
        {
          // Any exit while still running and not suspended closes the connection through
          // ConnClose.
          if (sudp.brunning && !sudp.isSuspended)
            sudp.ConnClose(null);
        }
      }
    }

    internal override long GetSessionKey()
    {
      return sessKey;
    }

    /// <summary>
    /// Blocks until the receiver thread ends; errors from Join are ignored.
    /// </summary>
    internal override void WaitClose()
    {
      if (receiver != null)
      {
        try
        {
          receiver.Join();
        }
        catch (Exception)
        {
        }
      }
    }

    public override String ToString()
    {
      return clsname;
    }

    internal override Json ConnectPrivate(string host, int port, Json reqjsn)
    {
      if (sock != null)
      { // close previous socket
        ClosePrivate();
      }

      conres = null;
      try
      {
        try
        {
          // A literal address is used directly. Otherwise DNS is queried and the first address of
          // the configured family is chosen, failing if there is none.
          endpoint = new IPEndPoint(IPAddress.Parse(host), port);
        }
        catch (Exception)
        {
          IPHostEntry ip;
          ip = Dns.GetHostEntry(host);
          IPAddress addr = Array.Find(ip.AddressList, a => a.AddressFamily == (isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork));
          if (addr == null)
            throw new GFNetException("unknown host name");
          endpoint = new IPEndPoint(addr, port);
        }

        sock = new Socket(isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork,
          SocketType.Dgram, ProtocolType.Udp);
        // These timeouts make a blocked ReceiveFrom throw, which the receiver treats as an error
        // and answers with Reconnect.
        sock.ReceiveTimeout = GetTimeout();
        sock.SendTimeout = GetTimeout();
        // Binds to any local address with port 0, so the system picks a free port.
        sock.Bind(new IPEndPoint(isIPv6 ? IPAddress.IPv6Any : IPAddress.Any, 0));
        var reqpkt = new GFPacket('C', NextSeq(), 0, reqjsn,
          isEnc, isDebug, isZip, isEncZip, sessKey);
        reqspkt = reqpkt;

        // The receiver starts before the connect packet goes out, so the accept reply can be read
        // as soon as it arrives.
        receiver = new GFReceiver(this);
        receiver.Start();

        // connect packet
        SendInternal(reqpkt);
        // Waits up to timeout for ConnAccept. connected stays false if no reply came or the reply
        // carried no JSON.
        consem.WaitOne(timeout);

        // response
        if (!connected)
          throw new GFNetException("connect timed out.");
      }
      catch (GFNetException e)
      {
        throw e;
      }
      catch (Exception e)
      {
        // Any other failure closes the socket and stops the receiver before the error is wrapped.
        ClosePrivate();
        throw new GFNetException("connect failed.", e);
      }
      return conres;
    }

    internal override void ClosePrivate()
    {
      if (sock != null)
      {
        int waitcnt = 0;
        try
        {
          var clspkt = new GFPacket('Q', NextSeq(), 0, null,
            isEnc, isDebug, isZip, isEncZip, sessKey);
          SendInternal(clspkt);
        }
        catch (GFNetException)
        { // ignore
        }
        while (connected)
        {
          // Polls connected every 100 ms, up to 50 times (about 5 seconds), for the disconnect
          // that ConnClose signals; if that time runs out, it forces connected to false.
          if (waitcnt < 50) // maximum waiting time; 5sec
          {
            Thread.Sleep(100);
            waitcnt++;
          }
          else
          {
            Console.WriteLine("close waiting timed out", this);
            connected = false;
            break; // time out
          }
        }
        // brunning goes false before the socket closes, so the receiver, woken by the failing
        // ReceiveFrom, exits instead of reconnecting.
        brunning = false;
        sock.Close();
        sock = null;
      }
      else
        brunning = false;
      connected = false;
      if (receiver != null)
      {
        try
        {
          receiver.Join();
        }
        catch (Exception)
        {
        }
        finally
        {
          receiver = null;
        }
      }
      // Both buffers and rcvseq are reset, so a new connection starts expecting sequence 1 with no
      // stale packets.
      sndbuf.Clear();
      rcvbuf.Clear();
      rcvseq = 0; // sequence # reset
    }

    private void SendBase(GFPacket data) // common send routine
    {
      try
      {
        // The lock keeps the session-key stamp and SendTo of concurrent senders from interleaving,
        // and, once connected, also excludes packet processing in the receiver.
        lock (this)
        {
          DatagramPacket temppkt = CreateDatagram(data);
          sock.SendTo(temppkt.GetData(), endpoint);
        }
      }
      catch (GFNetException e)
      {
        throw e;
      }
      catch (Exception e)
      {
        throw new GFNetException("send failed.", e);
      }
    }

    internal override void SendPrivate(GFPacket data)
    {
      // If the send throws, the packet is never buffered.
      SendBase(data);
      lock (sndbuf)
      { // send buffering
        // The newest packet goes first, and trimming drops the oldest, so at most SNDBUFSZ (20)
        // remain.
        sndbuf.AddFirst(data);
        while (sndbuf.Count > SNDBUFSZ)
        {
          sndbuf.RemoveLast();
        }
      }
    }

    internal override Json ConnAccept(GFPacket pkt)
    {
      // Ignored unless running. A reply without JSON still wakes the waiter but leaves connected
      // false.
      if (brunning)
      {
        conres = pkt.GetJsn();
        if (conres != null)
        {
          sessKey = pkt.GetSessKey();
          connected = true;
        }
        try
        {
          // Release throws if 10 permits are already pending; that error is logged and otherwise
          // ignored.
          consem.Release(); // wakeup waiting ACCEPT message
        }
        catch (Exception e)
        {
          Console.WriteLine(e.StackTrace);
        }
      }
      return null;
    }

    internal override Json ConnClose(GFPacket pkt)
    {
      try
      {
        // Every step is best effort: failures while notifying or closing are swallowed, so sessKey
        // and brunning are still reset below.
        connected = false;
        InformClosed();
      }
      catch (Exception)
      {
      }
      try
      {
        isSuspended = false;
        Close();
      }
      catch (Exception)
      {
      }
      // With sessKey back at 0, later packets serialize with the 16-wide sequence field and no
      // key.
      sessKey = 0;
      brunning = false;
      return null;
    }

    /// <summary>
    /// Resends the buffered packet whose sequence equals the request's rser. It goes through
    /// SendBase, so the packet is not buffered again; a packet older than the last SNDBUFSZ sends
    /// is not found, and nothing is sent.
    /// </summary>
    internal override Json ResendRequest(GFPacket pkt)
    {
      try
      {
        lock (sndbuf)
        {
          var it = sndbuf.GetEnumerator();
          while (it.MoveNext())
          {
            GFPacket p = it.Current;
            if (p.GetPser() == pkt.GetRser())
            {
              SendBase(p);
              break;
            }
          }
        }
      }
      catch (GFNetException)
      { // ignore
      }
      return null;
    }
  }//class GFNetUDP
}//namespace CSGFNet
