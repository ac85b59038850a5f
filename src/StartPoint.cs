/*
 * Stage start marker that GameManager locates, hands to Survivor, then hides.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class StartPoint : Context
{
    // 출력 종류
    public AppearType appearType;
}
