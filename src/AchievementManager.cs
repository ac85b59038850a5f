using SteamModule;
using UnityEngine;

/// <summary>
/// 업적 매니저
/// </summary>
public static class AchievementManager
{
    // 업적 관리 인터페이스
    private static Achievement achievement;

    /// <summary>
    /// 업적 달성
    /// </summary>
    /// <param name="id">업적의 이름</param>
    public static void TryUnlock(AchievementName id)
    {
        GetAchievement().TryUnlock(id.ToString());
    }

    /// <summary>
    /// 업적 달성 해제
    /// </summary>
    /// <param name="id">업적의 이름</param>
    public static void TryLock(AchievementName id)
    {
        GetAchievement().TryLock(id.ToString());
    }

    /// <summary>
    /// Creates the Steam-backed implementation on first use, so nothing touches Steam until an
    /// achievement is first locked or unlocked.
    /// </summary>
    private static Achievement GetAchievement()
    {
        if (achievement == null)
        {
            achievement = new SteamAchievement();
        }

        return achievement;
    }
}
