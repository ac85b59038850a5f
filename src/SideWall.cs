using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 옆 벽
/// </summary>
public class SideWall : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;

    /// <summary>
    /// 벽 트리거
    /// </summary>
    public BoxCollider2D sideTrigger;

    /// <summary>
    /// 박스 장애물 판단
    /// </summary>
    public Obstacle boxObstacle;

    private void Start()
    {
        animation.state.Event += OnEvent;
    }

    /// <summary>
    /// 옆 벽 기능 변경
    /// </summary>
    public void Push()
    {
        // After Push, the linked obstacle counts as a Box and the side trigger stops reporting
        // contacts.
        boxObstacle.obstacleType = Obstacle.ObstacleType.Box;
        animation.AnimationName = "Fall";
        sideTrigger.enabled = false;
    }

    /// <summary>
    /// 애니메이션 이벤트 함수
    /// </summary>
    /// <param name="entry">현재 재생하고 있는 Track 엔트리</param>
    /// <param name="e">이벤트 정보</param>
    private void OnEvent(TrackEntry entry, Spine.Event e)
    {
        var current = entry.ToString();
        // The breakdown sound plays once, at the End event of the Fall animation.
        if (current == "Fall")
        {
            var data = e.Data.ToString();
            if (data == "End")
            {
                SoundManager.Instance.PlayEffectSound("Effect_Column_Breakdown");
            }
        }
    }
}
