using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 이어하기 포인트
/// </summary>
public class ContinuePoint : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;

    // 구분용 인덱스
    public int index;

    /// <summary>
    /// 생존자가 도착했을 때 발생하는 기능
    /// </summary>
    public void Arrive()
    {
        animation.loop = false;
        // Default is set first so that Goal is a new name and restarts on every arrival.
        animation.AnimationName = "Default";
        animation.AnimationName = "Goal";
    }
}
