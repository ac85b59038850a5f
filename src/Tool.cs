using System.Collections;
using UnityEngine;

/// <summary>
/// 공용 기능
/// </summary>
public static class Tool
{
    /// <summary>
    /// 주어진 시간 동안 대기
    /// </summary>
    /// <param name="seconds">대기 시간</param>
    public static IEnumerator Waitamoment(float seconds)
    {
        // Waits only when run as a coroutine or nested in one. WaitForSeconds follows
        // Time.timeScale.
        yield return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// Resources 의 프리팹 로드
    /// </summary>
    /// <param name="name">프리팹 이름</param>
    public static GameObject LoadPrefabs(string name)
    {
        // Returns null when no prefab of that name is under Resources.
        return Resources.Load<GameObject>(name);
    }

    public static float Abs(float value)
    {
        return value < 0 ? -value : value;
    }
}
