using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 성냥갑 아이템
/// </summary>
public class MatchBox : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;

    /// <summary>
    /// 성냥갑 파괴
    /// 성냥갑 파괴 애니메이션
    /// </summary>
    public void Open()
    {
        // Subscribed on every Open call. Any Spine event during the open animation destroys the
        // object.
        animation.state.Event += OnEvent;
        animation.loop = false;
        animation.AnimationName = "Open_Box";
    }

    /// <summary>
    /// 성냥갑 파괴 - Event
    /// 스켈레톤 애니메이션 이벤트
    /// </summary>
    /// <param name="entry">현재 재생하고 있는 Track 엔트리</param>
    /// <param name="e">이벤트 정보</param>
    private void OnEvent(TrackEntry entry, Spine.Event e)
    {
        // Destroys the animation's GameObject, which need not be this component's.
        Destroy(animation.gameObject);
    }
}
