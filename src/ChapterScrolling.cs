/*
 * Scrolls a horizontal grid of chapter items a whole screen at a time, so the item focused by the
 * required FocusController stays visible. Start measures one grid step and records the start
 * positions of the first item and the grid. On each focus change, Update finds the screen the item
 * is on, sets a new target x and restarts an eased move toward it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(FocusController))]
public class ChapterScrolling : MonoBehaviour
{
    [Tooltip("한 화면에 보여지는 아이템 최대 갯수")]
    [SerializeField]
    private int countOfItemsInScreen = 3;
    [SerializeField]
    private RectTransform target;

    [Header("Animation")]
    [Range(0, 1)]
    [SerializeField]
    private float duration = 0.1f;

    [SerializeField]
    private AnimationCurve animationCuve;
    private float initialTargetPosX;
    private float initialItemPosX;

    private float widthPerItems;
    private float scrollingTime;
    private int index;
    private GridLayoutGroup gridLayoutGroup;
    private FocusController controller;
    private Vector2 targetPos;
    private Vector2 currentVelocity;
    private Selectable current;

    private void Start()
    {
        gridLayoutGroup = target.GetComponent<GridLayoutGroup>();
        // This is the distance from one cell's start to the next; for example, a cell width of 200
        // plus spacing of 20 gives 220.
        widthPerItems = gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x;
        controller = GetComponent<FocusController>();
        initialItemPosX = controller.FirstFocused.GetComponent<RectTransform>().anchoredPosition.x;

        var rt = target.GetComponent<RectTransform>();

        targetPos = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y);
        initialTargetPosX = targetPos.x;
    }

    private void Update()
    {
        if (controller.Current != current) // 새로운 아이템이 선택되었을 때
        {
            current = controller.Current;

            var itemPos = GetAnchoredPosition(current).x;
            // Finds the item's column from the first item, then its screen by integer division:
            // with a step of 220, an item 660 right of the first is column 3, which is screen 1 at
            // 3 items per screen.
            index = (int)((itemPos - initialItemPosX) / widthPerItems);

            int value = index / countOfItemsInScreen;

            // Shifts one screen width per screen (660 for screen 1) and keeps the larger of the
            // two expressions; with start x 0 and grid width 1000, screen 1 gives max(-340, -660)
            // = -340.
            var x = Mathf.Max(-(initialTargetPosX + target.sizeDelta.x - (widthPerItems * countOfItemsInScreen * value)), initialTargetPosX - (widthPerItems * countOfItemsInScreen * value));
            targetPos = new Vector2(x, targetPos.y);
            scrollingTime = 0;
        }

        scrollingTime += 1f / duration * Time.deltaTime;
        scrollingTime = Mathf.Min(1, scrollingTime);

        // Lerps from the current position, not the start, so each frame closes a fraction of the
        // remaining gap set by the curve.
        target.anchoredPosition = Vector2.Lerp(target.anchoredPosition, targetPos, animationCuve.Evaluate(scrollingTime));
    }

    private Vector2 GetAnchoredPosition(Selectable selectable)
    {
        return selectable.GetComponent<RectTransform>().anchoredPosition;
    }
}
