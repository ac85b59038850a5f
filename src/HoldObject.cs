/*
 * Base for holdable objects. It names the moved body and its Rigidbody2D, sets a push mode, and
 * puts that body to sleep at Start.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Hold 가능 오브젝트
/// </summary>
public class HoldObject : Context
{
    // 이동되는 본체
    public GameObject main;
    public Rigidbody2D rigidBody;

    public enum PushType
    {
        None, PushOnly, PushAndPull
    }
    public PushType pushType;

    private void Start()
    {
        if (rigidBody != null)
        {
            rigidBody.Sleep();
        }
    }
}
