/// <summary>
/// 네트워크 매니저
/// </summary>
public class NetManager : Singleton<NetManager>
{
}
