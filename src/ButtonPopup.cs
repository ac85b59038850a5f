/*
 * Sets up a two-button confirmation popup for one of three popup types, taking its text and button
 * sprites from the current language suffix in GameData. SetButtonPopup fills in the text, both
 * button images with their positions and the notify code each button sends, and it stores the
 * listener. Button1, Button2 and ButtonClose then report those codes to that listener. Setting
 * runs through DefaultPopup.Init after SetButtonPopup, and it installs an escape handler only when
 * none was supplied earlier through SetOnBack.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

[RequireComponent(typeof(FocusController))]
public class ButtonPopup : DefaultPopup
{
    /// <summary>
    /// SetButtonPopup sets this, and every button handler reads it.
    /// </summary>
    private PopupListener listener;
    /// <summary>
    /// These are the notify codes that Button1 and Button2 send, chosen per popup type in
    /// SetButtonPopup.
    /// </summary>
    private int btn1_type;
    private int btn2_type;

    public Text text;

    public Image btn1;
    public Image btn2;

    public override void Setting()
    {
        base.Setting();

        FocusController focus = GetComponent<FocusController>();
        // An OnBack set through SetOnBack before Init, such as the pause popup's handler, is kept;
        // otherwise escape acts like the close button.
        if (focus.OnBack == null)
        {
            focus.OnBack = () =>
            {
                if (Singleton<Controller>.Instance.GetButtonDownEscape())
                {
                    ButtonClose();
                }
            };
        }
    }

    public void SetButtonPopup(int popupType, PopupListener l)
    {
        // A popup type not listed here leaves the prefab's text and sprites and both button codes
        // unchanged, but the listener is still stored.
        switch (popupType)
        {
            case POPUP_TYPE_EXIT: // 종료
                // A suffix other than C, E, J or K leaves the prefab's text, while the sprite
                // paths still append the suffix, e.g. PopupBtn/Btn_Exit_ plus the suffix.
                switch (Singleton<GameData>.Instance.language_suffix)
                {
                    case "C":
                        text.text = "要结束游戏吗？";
                        break;
                    case "E":
                        text.text = "Do you want to end the game?";
                        break;
                    case "J":
                        text.text = "ゲームを終了しますか";
                        break;
                    case "K":
                        text.text = "게임을 종료하시겠습니까?";
                        break;
                }
                btn1_type = POPUP_NOTIFY_EXIT;
                btn1.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Exit_" + Singleton<GameData>.Instance.language_suffix);
                btn1.rectTransform.localPosition = new Vector3(0, -120, 0);
                // SetNativeSize resizes the image to the newly loaded sprite, so buttons with
                // different art keep their own proportions.
                btn1.SetNativeSize();
                btn2_type = POPUP_NOTIFY_CLOSE;
                btn2.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Continue_" + Singleton<GameData>.Instance.language_suffix);
                btn2.rectTransform.localPosition = new Vector3(250, -120, 0);
                btn2.SetNativeSize();
                break;
            case POPUP_TYPE_RESTART: // 각 챕터 재도전
                switch (Singleton<GameData>.Instance.language_suffix)
                {
                    case "C":
                        text.text = "已完成的数据会丢失.\n要重新开始此章节吗？";
                        break;
                    case "E":
                        text.text = "The data that we've played in the past is gone.\nDo you want to play this chapter again from the beginning?";
                        break;
                    case "J":
                        text.text = "既にプレーしたデータは消えます\nこのチャプターを最初からプレーしますか?";
                        break;
                    case "K":
                        text.text = "기존에 플레이했던 데이터는 사라지게 됩니다.\n이 챕터를 처음부터 다시 플레이하시겠습니까?";
                        break;
                }
                btn1_type = POPUP_NOTIFY_RESTART;
                btn1.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Start_" + Singleton<GameData>.Instance.language_suffix);
                btn1.rectTransform.localPosition = new Vector3(110, -130, 0);
                btn1.SetNativeSize();
                btn2_type = POPUP_NOTIFY_CLOSE;
                btn2.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Cancle_" + Singleton<GameData>.Instance.language_suffix);
                btn2.rectTransform.localPosition = new Vector3(300, -130, 0);
                btn2.SetNativeSize();
                break;
            case POPUP_TYPE_PAUSE: // 일시정지
                switch (Singleton<GameData>.Instance.language_suffix)
                {
                    case "C":
                        text.text = "要重新开始吗？";
                        break;
                    case "E":
                        text.text = "Would you like to start the game all over again?";
                        break;
                    case "J":
                        text.text = "ゲームを最初から進行しますか";
                        break;
                    case "K":
                        text.text = "게임을 처음부터 다시 시작하겠습니까?";
                        break;
                }
                // In the pause popup the first button sends BACK, which the game scene turns into
                // a return to the title, and the second sends REPLAY.
                btn1_type = POPUP_NOTIFY_BACK;
                btn1.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Title_" + Singleton<GameData>.Instance.language_suffix);
                btn1.rectTransform.localPosition = new Vector3(0, -120, 0);
                btn1.SetNativeSize();
                btn2_type = POPUP_NOTIFY_REPLAY;
                btn2.sprite = Resources.Load<Sprite>("PopupBtn/Btn_Replay_" + Singleton<GameData>.Instance.language_suffix);
                btn2.rectTransform.localPosition = new Vector3(230, -120, 0);
                btn2.SetNativeSize();
                break;
        }
        listener = l;
    }

    /// <summary>
    /// This reports CLOSE whatever the popup type; the listener decides how to close the popup.
    /// </summary>
    public void ButtonClose()
    {
        listener.Notify(POPUP_NOTIFY_CLOSE, null, null);
    }

    public void Button1()
    {
        listener.Notify(btn1_type, null, null);
    }

    public void Button2()
    {
        listener.Notify(btn2_type, null, null);
    }

    /// <summary>
    /// This replaces the escape handler, and it must run before Init so that Setting leaves it in
    /// place.
    /// </summary>
    public void SetOnBack(System.Action OnBack)
    {
        GetComponent<FocusController>().OnBack = OnBack;
    }
}
