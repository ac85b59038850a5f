using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 레버 or 스위치
/// </summary>
public class Lever : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;

    /// <summary>
    /// 레버 종류
    /// Switch : On/Off 마다 애니메이션 있음
    /// Lever : Up/Down마다 애니메이션 있음
    /// </summary>
    public enum LeverType
    {
        Switch,
        Lever
    }
    public LeverType leverType;

    // 연결된 문
    public Door door;

    // 레버의 상태 관리
    [HideInInspector]
    public bool isOpen;

    /// <summary>
    /// 문 조종
    /// </summary>
    /// <param name="isWithSound">사운드 출력 여부</param>
    public void Open(bool isWithSound = true)
    {
        // 레버 문을 조종하는 상태 변경
        if (door != null && door.IsLock()) return;

        // Reached only when no door is linked or the door is not locked. Otherwise the state and
        // animation stay unchanged.
        animation.AnimationName = "On";
        isOpen = true;

        if (door != null)
        {
            door.Open(isWithSound);
        }
    }

    /// <summary>
    /// 문 조종
    /// </summary>
    /// <param name="isWithSound">사운드 출력 여부</param>
    public void Close(bool isWithSound = true)
    {
        if (door != null && door.IsLock()) return;

        animation.AnimationName = "Off";
        isOpen = false;

        if (door != null)
        {
            door.Close(isWithSound);
        }
    }

    /// <summary>
    /// 레버 위로 올림
    /// 레버 위로 올림 애니메이션
    /// </summary>
    public void Up()
    {
        // Up and Down only set the state and animation. Unlike Open and Close, they never check
        // the lock or move the door.
        animation.AnimationName = "Up";
        isOpen = false;
    }
    /// <summary>
    /// 레버 아래로 내림
    /// 레버 아래로 내림 애니메이션
    /// </summary>
    public void Down()
    {
        animation.AnimationName = "Down";
        // Down counts as open. This is what SetStage restores and what Door.IsLock reads.
        isOpen = true;
    }
}
