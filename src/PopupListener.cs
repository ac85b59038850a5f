/*
 * Callback contract for popups, given an integer type, JSON data and the related GameObject.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;

/// <summary>
/// ゲーム中のポップアップのコールバックを受けて処理を行うクラス
/// </summary>
public interface PopupListener  {
	void Notify (int type, Json data, GameObject obj);
}
