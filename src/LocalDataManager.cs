/*
 * Saves game progress. Lever and match-box states go straight through to CacheData. The continue
 * point, continue position, carried-over match count, cleared chapter, continue stage and turbo
 * flag are read from and written to Unity PlayerPrefs under fixed keys. Each getter supplies its
 * own default, so a fresh install reads as point 0, position (0,0,0), match count 0, chapter "0"
 * and stage "1_1".
 */
using UnityEngine;

/// <summary>
/// 진행 상황 저장, 레버와 성냥갑 상태는 CacheData 에 저장
/// </summary>
public static class LocalDataManager
{
    private const string KEY_CONTINUE_POINT = "ContinuePoint";
    private const string KEY_CONTINUE_LOC = "ContinueLoc";
    private const string KEY_MATCH_COUNT = "MatchCountFromPrevStage";
    private const string KEY_CLEAR_CHAPTER = "ClearChapter";
    private const string KEY_CONTINUE_STAGE = "ContinueStage";
    private const string KEY_TURBO_MODE = "TurboMode";

    public static void SetLever(string key, bool isOpen)
    {
        CacheData.SetLeverState(key, isOpen);
    }

    public static bool GetLeverState(string key)
    {
        return CacheData.GetLeverState(key);
    }

    public static void ClearLever()
    {
        CacheData.ClearLeverState();
    }

    public static void SetMatchBox(string key)
    {
        // Only a true state is ever recorded here; a box becomes unset again only through
        // ClearMatchBox.
        CacheData.SetMatchState(key, true);
    }

    public static bool GetMatchBox(string key)
    {
        return CacheData.GetMatchState(key);
    }

    public static void ClearMatchBox()
    {
        CacheData.ClearMatchState();
    }

    public static void SetContinuePoint(int point)
    {
        PlayerPrefs.SetInt(KEY_CONTINUE_POINT, point);
    }

    public static int GetContinuePoint()
    {
        return PlayerPrefs.GetInt(KEY_CONTINUE_POINT, 0);
    }

    public static void SetContinueLoc(Vector3 loc)
    {
        // The vector is split across three float keys, made by appending X, Y and Z to the base
        // key, so all three are written together.
        PlayerPrefs.SetFloat(KEY_CONTINUE_LOC + "X", loc.x);
        PlayerPrefs.SetFloat(KEY_CONTINUE_LOC + "Y", loc.y);
        PlayerPrefs.SetFloat(KEY_CONTINUE_LOC + "Z", loc.z);
    }

    public static Vector3 GetContinueLoc()
    {
        // A component that was never saved reads as 0, so an unsaved location comes back as the
        // origin.
        return new Vector3(PlayerPrefs.GetFloat(KEY_CONTINUE_LOC + "X"), PlayerPrefs.GetFloat(KEY_CONTINUE_LOC + "Y"),
            PlayerPrefs.GetFloat(KEY_CONTINUE_LOC + "Z"));
    }

    public static void SetMatchCountFromPrevStage(int count)
    {
        PlayerPrefs.SetInt(KEY_MATCH_COUNT, count);
    }

    public static int GetMatchCountFromPrevStage()
    {
        return PlayerPrefs.GetInt(KEY_MATCH_COUNT, 0);
    }

    public static void SetClearChapter(string chapter)
    {
        PlayerPrefs.SetString(KEY_CLEAR_CHAPTER, chapter);
    }

    public static string GetClearChapter()
    {
        return PlayerPrefs.GetString(KEY_CLEAR_CHAPTER, "0");
    }

    public static void SetContinueStage(string stage)
    {
        PlayerPrefs.SetString(KEY_CONTINUE_STAGE, stage);
    }

    public static string GetContinueStage()
    {
        return PlayerPrefs.GetString(KEY_CONTINUE_STAGE, "1_1");
    }

    public static bool GetTurboMode()
    {
        // No setter exists here; turbo counts as on only when the stored int is exactly 1, so 0, 2
        // or a missing key all read as off.
        return PlayerPrefs.GetInt(KEY_TURBO_MODE, 0) == 1;
    }
}
