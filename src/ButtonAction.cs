/*
 * Forwards pointer press and release on this UI element to GameManager's StartAction and
 * StopAction, using the GameObject's name as the action key.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Action 버튼 액션
/// </summary>
public class ButtonAction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameManager mgr;

    public void OnPointerDown(PointerEventData data)
    {
        mgr.StartAction(gameObject.name);
    }

    public void OnPointerUp(PointerEventData data)
    {
        mgr.StopAction(gameObject.name);
    }
}
