/*
 * Callbacks for a closed connection, incoming events and requests, and exceptions; RequestReceived
 * returns a Json value.
 */
using System;
using TORLATIA.Net.JsonBase;

namespace TORLATIA.Net.CSGFNet
{
  public interface IGFNetEventHandler
  {
    void ConnectionClosed();

    void EventReceived(JsonObject evt);

    Json RequestReceived(JsonObject req);

    void ExceptionOccurred(Exception e);
  }
}
