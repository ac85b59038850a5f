/*
 * Names a transport kind whose Instantiate builds a fresh connection object. The private
 * constructor leaves UDP, which makes a new GFNetUDP per call, as the only kind.
 */
using System;

namespace TORLATIA.Net.CSGFNet
{
  public class GFNetType
  {
    public static readonly GFNetType UDP = new GFNetType("UDP", () => new GFNetUDP());

    private String stype;
    private Func<GFNet> factory;

    private GFNetType(String stype, Func<GFNet> factory)
    {
      this.stype = stype;
      this.factory = factory;
    }

    public GFNet Instantiate()
    {
      return factory();
    }

    public String GetSType()
    {
      return stype;
    }
  }
}
