using UnityEngine;

/// <summary>
/// 객체 판단 관련 태그
/// </summary>
public class Tag : MonoBehaviour
{
    public enum Type
    {
        /// <summary>
        /// Stored by position, so reordering changes existing assignments.
        /// </summary>
        Edge, Land, Box, Trap, Zombie, Survivor, None
    }
    public Type type;
}
