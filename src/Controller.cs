/*
 * Turns Steam pad and keyboard state into per-frame button queries. Start loads the input setting
 * and relays its pad-change callback. Update samples both raw axes each frame so direction queries
 * can derive press and release edges from axes. Each query passes a pad result and a keyboard
 * result to steamInput.IsPadOrKeyboard.
 */
using System;
using UnityEngine;
using Steamworks;

public class Controller : Singleton<Controller>
{
    /// <summary>
    /// Null until Start loads it, yet IsPad, Update and every query dereference it.
    /// </summary>
    private SteamInputSetting steamInput;

    /// <summary>
    /// Raised with the new pad flag from the callback given to steamInput.Initialize. ButtonManager
    /// subscribes to it.
    /// </summary>
    public event Action<bool> OnChangedToPad;

    public bool IsPad => steamInput.IsPad;

    private void Start()
    {
        steamInput = Resources.Load<SteamInputSetting>("Steam Input Setting");

        steamInput.Initialize(isPad =>
        {
            OnChangedToPad?.Invoke(isPad);
        });
    }

    /// <summary>
    /// Last-frame and this-frame axis values. Comparing them finds the single frame in which an
    /// axis enters or leaves one side of zero.
    /// </summary>
    float preHorizontal;
    float curHorizontal;
    float preVertical;
    float curVertical;

    private void Update()
    {
        // Shifting before reading keeps pre one frame behind cur.
        preHorizontal = curHorizontal;
        curHorizontal = steamInput.GetAxisRaw("Horizontal");

        preVertical = curVertical;
        curVertical = steamInput.GetAxisRaw("Vertical");
    }

    // 버튼 DOWN 정의
    public bool GetButtonDown_Right() => steamInput.IsPadOrKeyboard
    (
        curHorizontal > 0 && !(preHorizontal > 0),
        Input.GetKeyDown(KeyCode.RightArrow)
    );

    /// <summary>
    /// Press edge: pre 0, cur -1 gives true. The next frame, with pre -1 and cur -1, gives false.
    /// </summary>
    public bool GetButtonDown_Left() => steamInput.IsPadOrKeyboard
    (
        curHorizontal < 0 && !(preHorizontal < 0),
        Input.GetKeyDown(KeyCode.LeftArrow)
    );

    public bool GetButtonDown_Up() => steamInput.IsPadOrKeyboard
    (
        curVertical > 0 && !(preVertical > 0),
        Input.GetKeyDown(KeyCode.UpArrow)
    );

    public bool GetButtonDown_Down() => steamInput.IsPadOrKeyboard
    (
        curVertical < 0 && !(preVertical < 0),
        Input.GetKeyDown(KeyCode.DownArrow)
    );

    public bool GetButtonDown_Hide() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton0),
        Input.GetKeyDown(KeyCode.S)
    );

    public bool GetButtonDown_Match() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton2),
        Input.GetKeyDown(KeyCode.A)
    );

    public bool GetButtonDown_Hold() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton1),
        Input.GetKeyDown(KeyCode.D)
    );

    // 버튼 UP 정의
    public bool GetButtonUp_Right() => steamInput.IsPadOrKeyboard
    (
        curHorizontal <= 0 && preHorizontal > 0,
        Input.GetKeyUp(KeyCode.RightArrow)
    );

    /// <summary>
    /// Release edge: pre -1, cur 0 gives true. Going straight from -1 to 1 yields Left release and
    /// Right press in the same frame.
    /// </summary>
    public bool GetButtonUp_Left() => steamInput.IsPadOrKeyboard
    (
        curHorizontal >= 0 && preHorizontal < 0,
        Input.GetKeyUp(KeyCode.LeftArrow)
    );

    public bool GetButtonUp_Up() => steamInput.IsPadOrKeyboard
    (
        curVertical <= 0 && preVertical > 0,
        Input.GetKeyUp(KeyCode.UpArrow)
    );

    public bool GetButtonUp_Down() => steamInput.IsPadOrKeyboard
    (
        curVertical >= 0 && preVertical < 0,
        Input.GetKeyUp(KeyCode.DownArrow)
    );

    public bool GetButtonUp_Hide() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyUp(KeyCode.JoystickButton0),
        Input.GetKeyUp(KeyCode.S)
    );

    public bool GetButtonUp_Match() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyUp(KeyCode.JoystickButton2),
        Input.GetKeyUp(KeyCode.A)
    );

    public bool GetButtonUp_Hold() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyUp(KeyCode.JoystickButton1),
        Input.GetKeyUp(KeyCode.D)
    );

    // 버튼 SELECT 정의
    public bool GetButtonDownSelect() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton0),
        Input.GetKeyDown(KeyCode.Return)
    );

    /// <summary>
    /// In menus, escape on the pad is JoystickButton1, the same button as Hold. The in-game variant
    /// below uses JoystickButton6 or 7.
    /// </summary>
    public bool GetButtonDownEscape() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton1),
        Input.GetKeyDown(KeyCode.Escape)
    );

    public bool GetButtonDownEscapeInGame() => steamInput.IsPadOrKeyboard
    (
        Input.GetKeyDown(KeyCode.JoystickButton6) || Input.GetKeyDown(KeyCode.JoystickButton7),
        Input.GetKeyDown(KeyCode.Escape)
    );

    /// <summary>
    /// Reads Unity's any-key flag directly, with no pad/keyboard choice.
    /// </summary>
    public bool GetButtonDownAnyKey() => Input.anyKeyDown;
    /// <summary>
    /// Constant false, with no input read.
    /// </summary>
    public bool GetAcelerationButton() => false;
}
