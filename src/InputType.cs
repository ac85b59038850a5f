/// <summary>
/// 이동 타입, Survivor.Move / Stop 에 전달
/// </summary>
public enum MoveType
{
    None = 0,
    /// <summary>
    /// Each value equals its Context action code, so a cast turns one into the other.
    /// </summary>
    Left = Context.ACTION_MOVE_LEFT,
    Right = Context.ACTION_MOVE_RIGHT,
    Up = Context.ACTION_MOVE_UP,
    Down = Context.ACTION_MOVE_DOWN
}

/// <summary>
/// 행동 타입, Survivor.Action 에 전달
/// </summary>
public enum ActionType
{
    None = 0,
    Action_Press = Context.ACTION_HOLD,
    Action_Hide = Context.ACTION_HIDE,
    Action_Match = Context.ACTION_MATCH
}

/// <summary>
/// 방향 버튼 스프라이트 인덱스, ButtonManager.buttons
/// </summary>
public enum NextDirectionType
{
    /// <summary>
    /// Order matters because the value is used as a sprite index, with None at 0.
    /// </summary>
    None, Left, Right, Up, Down
}
