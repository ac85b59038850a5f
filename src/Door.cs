using UnityEngine;
using Spine;
using Spine.Unity;

public class Door : MonoBehaviour
{
    // 스켈레톤 애니메이션
    public SkeletonAnimation animation;

    // 연결된 레버
    public Lever masterLever;
    public bool isReverse;

    private void Start()
    {
        animation.state.Event += OnEvent;
    }

    /// <summary>
    /// 애니메이션 이벤트 호출용 함수
    /// </summary>
    /// <param name="entry">현재 재생하고 있는 Track 엔트리</param>
    /// <param name="e">이벤트 정보</param>
    private void OnEvent(TrackEntry entry, Spine.Event e)
    {
        var current = entry.ToString();
        // The looped door sound started in Open or Close is stopped only by the End event of
        // either animation.
        if(current == "Open" || current == "Close")
        {
            var data = e.Data.ToString();
            if(data == "End")
            {
                SoundManager.Instance.StopEffectSound("Effect_Door");
            }
        }
    }

    /// <summary>
    /// 레버 상태 검사
    /// </summary>
    /// <returns>레버가 문을 잠궜는지 여부</returns>
    public bool IsLock()
    {
        if(masterLever == null)
        {
            return false;
        }

        // The door is locked when the lever state disagrees with isReverse. An open lever locks a
        // reversed door, and a closed lever locks a normal one. A door without a lever never
        // locks.
        return (masterLever.isOpen && isReverse) || (!masterLever.isOpen && !isReverse);
    }

    /// <summary>
    /// 문 열림
    /// </summary>
    /// <param name="isWithSound">사운드 출력 여부</param>
    public void Open(bool isWithSound = true)
    {
        if(isWithSound)
        {
            // When isWithSound is false, nothing is started, so the End event's stop has no
            // effect.
            SoundManager.Instance.LoopEffectSound("Effect_Door");
        }

        animation.AnimationName = "Open";
    }

    /// <summary>
    /// 문 닫힘
    /// </summary>
    /// <param name="isWithSound">사운드 출력 여부</param>
    public void Close(bool isWithSound = true)
    {
        if(isWithSound)
        {
            SoundManager.Instance.LoopEffectSound("Effect_Door");
        }

        animation.AnimationName = "Close";
    }
}
