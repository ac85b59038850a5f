/*
 * Interface with two parameterless hooks, invoked as loading begins and as it ends.
 */
using UnityEngine;

/// <summary>
/// ローディング画面表示時の開始・終了を指定する
/// </summary>
public interface PreLoadingListener  {
	void PreLoadingStart ();
	void PreLoadingEnd ();
}
