/*
 * Drives pad or keyboard focus over uGUI Selectables. Each frame, if FocusOrder reports that the
 * focused object is front-most at its own position, it pulses that object's scale. It also moves
 * focus along the Selectable's navigation links on a direction press and clicks the object's
 * Button on select. The Current setter owns the scale bookkeeping, so subclasses choose the
 * starting item by overriding SetFirstFocused.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusController : MonoBehaviour
{
    public System.Action OnBack;

    [Header("Animation")]
    [SerializeField]
    private Vector2 minMaxScaleMultiplier = new Vector2(0.85f, 1.15f);
    [Range(1f, 4f)]
    [SerializeField]
    private float animationSpeedMultiplier = 1f;
    [Tooltip("첫번재로 선택되는 오브젝트")]
    [SerializeField]
    private Button firstFocused;
    [SerializeField]
    private AnimationCurve focusedCurve;

    private FocusOrder focusOrder;
    private bool isTurboMode;

    public Button FirstFocused
    {
        get
        {
            return firstFocused;
        }
    }

    public Selectable Current
    {
        get
        {
            return current;
        }

        protected set
        {
            // Null, unchanged or inactive targets are ignored, so a press with no navigation
            // neighbour keeps focus in place. The old item's scale is restored before the new
            // item's scale is recorded.
            if (current != value && value != null && value.gameObject.activeInHierarchy)
            {
                focusTime = 0;
				if (current != null) current.transform.localScale = originalScale;

                current = value;
                originalScale = current.transform.localScale;
            }
        }
    }

    protected Vector2 originalScale;
    protected Selectable current;

    // 커서에 함수형 곡선 적용을 위한 시간판단 변수
    private float focusTime;

    protected virtual void Start()
    {
        focusOrder = FindObjectOfType<FocusOrder>();
        isTurboMode = LocalDataManager.GetTurboMode();
        SetFirstFocused();
    }

    protected virtual void SetFirstFocused()
    {
        Current = firstFocused;
    }


    void Update()
    {
        if (!focusOrder.IsMyTurn(current.transform)) return;

        FocusUpdate();

        // Only one direction is handled per frame, checked in the order right, left, up, down.
        if (Singleton<Controller>.Instance.GetButtonDown_Right())
        {
            Current = current.navigation.selectOnRight;
        }
        else if (Singleton<Controller>.Instance.GetButtonDown_Left())
        {
            Current = current.navigation.selectOnLeft;
        }
        else if (Singleton<Controller>.Instance.GetButtonDown_Up())
        {
            Current = current.navigation.selectOnUp;
        }
        else if (Singleton<Controller>.Instance.GetButtonDown_Down())
        {
            Current = current.navigation.selectOnDown;
        }

        if (Singleton<Controller>.Instance.GetButtonDownSelect())
        {
            Current.GetComponent<Button>().onClick.Invoke();
        }
        OnBack?.Invoke();
    }

    private void FocusUpdate()
    {
        // Uses unscaled time, so the pulse keeps running when Time.timeScale is 0; in turbo mode
        // it runs three times faster.
        focusTime += (Time.unscaledDeltaTime * (isTurboMode ? Context.TURBO_TIMESCALE : Context.NORMAL_TIMESCALE)
                      * animationSpeedMultiplier);

        // Wraps the time into [0, 2), so the curve is sampled over two units per cycle.
        // LerpUnclamped lets curve values outside 0 to 1 go past the min and max; with (0.85,
        // 1.15), a value of 0.5 gives 1.0 times the original scale.
        focusTime = Mathf.Repeat(focusTime, 2);

        current.transform.localScale = (Vector2.LerpUnclamped(originalScale * minMaxScaleMultiplier.x, originalScale * minMaxScaleMultiplier.y, focusedCurve.Evaluate(focusTime)));
    }
}
