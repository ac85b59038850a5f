/*
 * Single callback that is given the Json result of a response.
 */
using TORLATIA.Net.JsonBase;

namespace TORLATIA.Net.CSGFNet
{
  public interface IResponseHandler
  {
    void ResponseReceived(Json result);
  }
}
