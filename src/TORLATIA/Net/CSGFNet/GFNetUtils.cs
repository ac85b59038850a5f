/*
 * Socket extension for connecting within a time limit: it returns false if the connect has not
 * finished within timeout milliseconds, and otherwise completes the connect, rethrowing any
 * connect error.
 */
using System;
using System.Net.Sockets;

namespace TORLATIA.Net.CSGFNet
{
  public static class GFNetUtils
  {
    private static bool Wait(System.IAsyncResult ar, int timeout)
    {
      return ar.AsyncWaitHandle.WaitOne(timeout, true);
    }

    public static bool ConnectTimeouted(this Socket sock, String addr, int port, int timeout)
    {
      System.IAsyncResult ar = sock.BeginConnect(addr, port, null, null);
      if (!Wait(ar, timeout))
        return false;
      sock.EndConnect(ar);
      return true;
    }
  }
}
