/*
 * Reports whether a UI object is the first GraphicRaycaster hit at its own screen position, so
 * focus input goes to it only when no other graphic, its own children included, is in front of it
 * there. One pointer event and one result list are reused on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FocusOrder : MonoBehaviour
{
    private PointerEventData pointerEventData = new PointerEventData(null);
    private List<RaycastResult> resultList = new List<RaycastResult>();
    private GraphicRaycaster raycaster;

    private void Start()
    {
        raycaster = GetComponent<GraphicRaycaster>();
    }

    public bool IsMyTurn(Transform targetRect)
    {
        resultList.Clear();

        pointerEventData.position = RectTransformUtility.WorldToScreenPoint(null, targetRect.position);
        raycaster.Raycast(pointerEventData, resultList);

        if (resultList.Count == 0) return false;

        return resultList[0].gameObject == targetRect.gameObject;
    }
}
