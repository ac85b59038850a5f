/*
 * Holds one game role's profile strings: role name, ID, balance, VIP level, role level, party,
 * creation time and server. They are set in a single SetRoleInfo call, and UserData keeps one
 * instance through SetGameRoleInfo. Every getter returns null until that call.
 */
using UnityEngine;

public class GameRoleData<Template> where Template : MonoBehaviour
{
    private string serverName;
    private string serverID;
    private string gameRoleName;
    private string gameRoleID;
    private string gameRoleBalance;
    private string vipLevel;
    private string gameRoleLevel;
    private string partyName;
    private string roleCreateTime;

    /// <summary>
    /// The role fields come first and the server name and ID come last, unlike the field order, so
    /// callers must pass arguments in this order.
    /// </summary>
    public void SetRoleInfo(string rn, string ri, string rb, string vl, string rl, string pn, string rt, string sn, string si)
    {
        gameRoleName = rn;
        gameRoleID = ri;
        gameRoleBalance = rb;
        vipLevel = vl;
        gameRoleLevel = rl;
        partyName = pn;
        roleCreateTime = rt;
        serverName = sn;
        serverID = si;
    }

    public string GetRoleName()
    {
        return gameRoleName;
    }

    public string GetRoleID()
    {
        return gameRoleID;
    }

    public string GetRoleBalance()
    {
        return gameRoleBalance;
    }

    public string GetVipLevel()
    {
        return vipLevel;
    }

    public string GetRoleLevel()
    {
        return gameRoleLevel;
    }

    public string GetPartyName()
    {
        return partyName;
    }

    public string GetRoleCreateTime()
    {
        return roleCreateTime;
    }

    public string GetServerName()
    {
        return serverName;
    }

    public string GetServerID()
    {
        return serverID;
    }
}
