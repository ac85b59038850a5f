/*
 * Two exception types for network failures; the timeout type derives directly from Exception, so a
 * catch (GFNetException) clause does not catch it.
 */
using System;

namespace TORLATIA.Net.CSGFNet
{
  public class GFNetException : Exception
  {
    public GFNetException(String msg, Exception e) : base(msg, e) { }
		public GFNetException(String msg) : base(msg) { }
  }

}

namespace TORLATIA.Net.CSGFNet
{
  public class GFNetTimeoutException : Exception
  {
    public GFNetTimeoutException(String msg, Exception e) : base(msg, e) { }
		public GFNetTimeoutException(String msg) : base(msg) { }
  }

}
