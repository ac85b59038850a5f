/*
 * Context subtype that only declares scene, Spine animation and physics references, plus a public
 * hold point and match animation.
 */
using UnityEngine;
using Spine.Unity;

public class Character : Context
{
    // 참조
    private GameManager gameMgr;
    private GameObject stage;
    private Transform camera;
    private Transform transform;

    // 컴포넌트
    private SkeletonAnimation animation;
    private PolygonCollider2D collider;
    private Rigidbody2D rigidbody;

    public GameObject holdPoint;
    public SkeletonAnimation matchAnimation;

}
