using UnityEngine;

/// <summary>
/// 성냥갑을 담는 객체, 스테이지 안의 인덱스와 성냥개비 개수
/// </summary>
public class Match : MonoBehaviour
{
    public int matchIndex;
    /// <summary>
    /// Defaults to one stick. Set a higher count on boxes that hold more.
    /// </summary>
    public int count = 1;
}
