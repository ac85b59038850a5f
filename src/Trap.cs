/*
 * Holdable trap with two states. When locked, its PolygonCollider2D is off and Trap_Lock plays.
 * When unlocked, the collider is on and Trap_Default plays.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 덫
/// </summary>
public class Trap : HoldObject
{
    // 컴포넌트
    public SkeletonAnimation animation;
    public PolygonCollider2D collider;

    public enum TrapType
    {
        LockAndUnlock, Moveable
    }
    public TrapType trapType;

    public enum LockState
    {
        Lock, Unlock
    }
    public LockState lockState;

    /// <summary>
    /// 덫 활성화
    /// </summary>
    public void Activate()
    {
        // Releases a Survivor found among its parents through LeaveFromTrap before locking.
        Survivor survivor = GetComponentInParent<Survivor>();
        if(survivor != null)
        {
            survivor.LeaveFromTrap();
        }

        lockState = LockState.Lock;
        animation.AnimationName = "Trap_Lock";
        collider.enabled = false;

        if(trapType == TrapType.Moveable)
        {
            // Moveable traps also disable the first Collider2D on this object, which may be the
            // same collider as above.
            GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// 덫 ON
    /// </summary>
    public void Lock()
    {
        lockState = LockState.Lock;
        animation.AnimationName = "Trap_Lock";
        collider.enabled = false;
    }

    /// <summary>
    /// 덫 OFF
    /// </summary>
    public void Unlock()
    {
        lockState = LockState.Unlock;
        animation.AnimationName = "Trap_Default";
        collider.enabled = true;
    }
}
