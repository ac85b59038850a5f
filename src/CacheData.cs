using System.Collections.Generic;

/// <summary>
/// Static per-stage puzzle results, shared by every caller and kept for the whole app session.
/// </summary>
public class CacheData
{
	private static Dictionary<string, bool> matchStateDic = new Dictionary<string, bool>();
	private static Dictionary<string, bool> leverStateDic = new Dictionary<string, bool>();

	/// <summary>
	/// 스테이지별 성냥갯비 성공 상태 저장
	/// </summary>
	public static void SetMatchState(string stage, bool state)
	{
		// Overwrites an existing entry, since Add alone would throw on a repeated stage. A null
		// stage throws.
		if (matchStateDic.ContainsKey(stage))
		{
			matchStateDic[stage] = state;
		}
		else
		{
			matchStateDic.Add(stage, state);
		}
	}

	/// <summary>
	/// 스테이지별 성냥갯비 성공 상태 가져오기
	/// </summary>
	public static bool GetMatchState(string stage)
	{
		if (matchStateDic.ContainsKey(stage))
		{
			return matchStateDic[stage];
		}

		// A stage that was never stored reads as not solved.
		return false;
	}

	/// <summary>
	/// 스테이지별 성냥갯비 성공 상태 리셋
	/// </summary>
	public static void ClearMatchState()
	{
		matchStateDic.Clear();
	}

	/// <summary>
	/// 스테이지별 성냥갯비 성공 상태 딕셔너리 가져오기
	/// </summary>
	public static IEnumerable<KeyValuePair<string, bool>> GetMatchStateDic()
	{
		// Returns the live dictionary, not a copy. Setting or clearing while a caller enumerates
		// it throws.
		return matchStateDic;
	}





	/// <summary>
	/// 스테이지별 레버퍼즐 성공 상태 저장
	/// </summary>
	public static void SetLeverState(string stage, bool state)
	{
		if (leverStateDic.ContainsKey(stage))
		{
			leverStateDic[stage] = state;
		}
		else
		{
			leverStateDic.Add(stage, state);
		}
	}

	/// <summary>
	/// 스테이지별 레버퍼즐 성공 상태 가져오기
	/// </summary>
	public static bool GetLeverState(string stage)
	{
		if (leverStateDic.ContainsKey(stage))
		{
			return leverStateDic[stage];
		}

		return false;
	}

	/// <summary>
	/// 스테이지별 레버퍼즐 성공 상태 리셋
	/// </summary>
	public static void ClearLeverState()
	{
		leverStateDic.Clear();
	}

	/// <summary>
	/// 스테이지별 레버퍼즐 성공 상태 딕셔너리 가져오기
	/// </summary>
	public static IEnumerable<KeyValuePair<string, bool>> GetLeverStateDic()
	{
		return leverStateDic;
	}
}
