using System;
using UnityEngine;

/// <summary>
/// 앱 포커스 변경을 전달
/// </summary>
public class ApplicationStateManager : MonoBehaviour
{
    public static event Action<bool> AfterApplicationFocus;

    /// <summary>
    /// Unity calls this with true on gaining focus and false on losing it.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        AfterApplicationFocus?.Invoke(focus);
    }
}
