using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 장애물 - 부모 클래스
/// </summary>
public class Obstacle : Context
{
    /// <summary>
    /// 장애물 종류
    /// View : 장애물이 아닌 보이기 위한 요소
    /// Ladder : 사다리
    /// Lever : 레버
    /// Trap : 덫
    /// Box : Hold를 할 수 있는 상자
    /// MatchBox : 성냥갑 아이템
    /// SignPost : 표지판
    /// SideWall : 옆 벽
    /// Zombie : 좀비
    /// ZombieBody : 좀비의 몸통
    /// </summary>
    public enum ObstacleType
    {
        /// <summary>
        /// Unity stores enum fields by value, so inserting in the middle shifts existing
        /// selections.
        /// </summary>
        None, Box, Trap, SideWall, Zombie, SignPost, Lever, Ladder, Bottom,
        LadderTop, Elevator, Crawl, MatchBox, ZombieBody, ZombieLie, ContinuePoint,
        Camera
    }
    public ObstacleType obstacleType;
}
