using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 이정표
/// </summary>
public class SignPost : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;
    /// <summary>
    /// 출력 종류
    /// </summary>
    public AppearType disappearType;

    /// <summary>
    /// 생존자가 도착했을 때 발생하는 기능
    /// </summary>
    public void Arrive()
    {
        // Loop is turned off first so that Goal plays once and stops.
        animation.loop = false;
        animation.AnimationName = "Goal";
    }
}
