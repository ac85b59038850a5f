using System;
using UnityEngine;

/// <summary>
/// 패드 / 키보드 입력 설정, 조이스틱이 연결되어 있는 동안 패드 사용
/// </summary>
public class SteamInputSetting : ScriptableObject
{
    private Action<bool> onChanged;

    public bool IsPad { get; private set; }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="onChanged">패드 사용 여부가 바뀔 때 호출</param>
    public void Initialize(Action<bool> onChanged)
    {
        this.onChanged = onChanged;
        // The starting state is set without calling onChanged.
        IsPad = IsJoystickConnected();
    }

    public bool IsPadOrKeyboard(bool padValue, bool keyboardValue)
    {
        return IsPad ? padValue : keyboardValue;
    }

    /// <summary>
    /// 축 입력, 매 프레임 호출되므로 패드 연결 변경도 여기서 확인
    /// </summary>
    /// <param name="axis">축 이름</param>
    public float GetAxisRaw(string axis)
    {
        // Pad state is refreshed only through this call. While no axis is read, IsPad can lag
        // behind.
        bool isPad = IsJoystickConnected();
        if (isPad != IsPad)
        {
            IsPad = isPad;
            onChanged?.Invoke(isPad);
        }
        return Input.GetAxisRaw(axis);
    }

    private static bool IsJoystickConnected()
    {
        foreach (string name in Input.GetJoystickNames())
        {
            // Unity keeps an empty name for a slot whose joystick was unplugged, so only a
            // non-empty name counts.
            if (!string.IsNullOrEmpty(name))
            {
                return true;
            }
        }
        return false;
    }
}
