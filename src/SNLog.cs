/*
 * Keeps recent text lines in a static list and draws them in red on screen. A single persistent
 * object is created on the first Log or DebugLog call made while playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SNLog : MonoBehaviour
{
	public static void reset()
	{
		mLines.Clear();
	}

	public static void Log1(string text)
	{
	}

	public static void Log(string text)
	{
		// Calls made outside play mode are ignored, so nothing is stored and no object is created
		// in the editor.
		if (!Application.isPlaying)
		{
			return;
		}

		// Dropping the oldest line before adding the new one keeps the list at most 21 entries
		// long.
		if (mLines.Count > 20)
		{
			mLines.RemoveAt(0);
		}

		mLines.Add(text);

		if (mInstance == null)
		{
			GameObject go = new GameObject("Debug_Log_text");
			mInstance = go.AddComponent<SNLog>();
			DontDestroyOnLoad(go);
		}
	}

	//
	// DEBUG_LOG()
	//
	public static void DebugLog(string text)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (mLines.Count > 20)
		{
			mLines.RemoveAt(0);
		}

		mLines.Add(text);

		if (mInstance == null)
		{
			GameObject go = new GameObject("Debug_Log_text");
			mInstance = go.AddComponent<SNLog>();
			DontDestroyOnLoad(go);
		}
	}

	void OnGUI()
	{
		GUI.color = Color.red;
		GUI.skin.label.fontSize = GUI.skin.button.fontSize = GUI.skin.box.fontSize = 24;

		int size = mLines.Count;
		for (int i = 0; i < size; ++i)
		{
			GUILayout.Label(mLines[i]);
		}
	}

	static List<string> mLines = new List<string>();
	static SNLog mInstance = null;
}
