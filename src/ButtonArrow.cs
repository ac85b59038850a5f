/*
 * Forwards pointer press and release on this UI element to GameManager's StartMove and StopMove,
 * using the GameObject's name as the direction key.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Direction 버튼 액션
/// </summary>
public class ButtonArrow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameManager mgr;

    public void OnPointerDown(PointerEventData data)
    {
        mgr.StartMove(gameObject.name);
    }

    public void OnPointerUp(PointerEventData data)
    {
        mgr.StopMove(gameObject.name);
    }
}
