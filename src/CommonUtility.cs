/*
 * Reads and writes the system clipboard through a static property of Unity's GUIUtility, which is
 * found by reflection and cached after the first successful lookup.
 */
using UnityEngine;

using System.Reflection;

public class ClipboardHelper
{
	private static PropertyInfo m_systemCopyBufferProperty;

	private static PropertyInfo GetSystemCopyBufferProperty()
	{
		if (m_systemCopyBufferProperty == null)
		{
			// Both public and non-public static members are searched; if none matches, an
			// exception is thrown and the next call tries the lookup again.
			m_systemCopyBufferProperty = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (m_systemCopyBufferProperty == null)
			{
				throw new System.Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
			}
		}

		return m_systemCopyBufferProperty;
	}

	public static string clipBoard
	{
		get { 
			return (string)GetSystemCopyBufferProperty().GetValue(null, null); 
		}
		set {
			GetSystemCopyBufferProperty().SetValue(null, value, null);
		}
	}
}

public class DisableSystemUI
{
	public static void DisableNavUI()
	{
		RuntimePlatform platform = Application.platform;
	}
}
