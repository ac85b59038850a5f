using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Hold 가능한 박스
/// </summary>
public class Box : HoldObject
{
    /// <summary>
    /// 이동 가능 여부
    /// Climb : 올라타기만 가능
    /// Crawl : 기어가기만 가능
    /// ClimbAndCrawl : 올라타고 기어가기 가능
    /// </summary>
    public enum ClimbType
    {
        /// <summary>
        /// Chooses which of climbing and crawling the box allows; ClimbAndCrawl permits both.
        /// </summary>
        Climb, Crawl, ClimbAndCrawl
    }
    /// <summary>
    /// 박스 이동 타입
    /// </summary>
    public ClimbType climbType;

    /// <summary>
    /// 박스의 높이
    /// </summary>
    public int climbHeight;

    public enum BreakType
    {
        Breakable, NonBreakble
    }
    public BreakType breakType;
}
