/*
 * Shows a short localized message that closes itself. SetMessagePopup picks the text, font size
 * and notify code for the popup type, and Update counts down closeTime and then sends that code to
 * the listener. The shown listeners close the popup when they receive CLOSE and REWARD_MATCH.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;
using UnityEngine.UI;

public class MessagePopup : DefaultPopup
{
    public Text text;
    private PopupListener listener;

    /// <summary>
    /// This stays 0 for a popup type that SetMessagePopup does not handle.
    /// </summary>
    private int notifyType = 0;

    /// <summary>
    /// Seconds before the first automatic notify.
    /// </summary>
    private float closeTime = 2;

    public void SetMessagePopup(int popupType, PopupListener l)
    {
        switch (popupType)
        {
            case POPUP_TYPE_NOT_OPEN: // 이전 챕터 미완료
                text.fontSize = 32;
                switch (Singleton<GameData>.Instance.language_suffix)
                {
                    case "C":
                        text.text = "需要完成之前的章节";
                        break;
                    case "E":
                        text.text = "You will need to clear the previous chapter.";
                        break;
                    case "J":
                        text.text = "前のチャプターをクリアしてからできます。";
                        break;
                    case "K":
                        text.text = "이전 챕터를 클리어 해야합니다.";
                        break;
                }
                notifyType = POPUP_NOTIFY_CLOSE;
                break;
            case POPUP_TYPE_MATCH: // 엔딩 후 성냥 보상
                text.fontSize = 36;
                switch (Singleton<GameData>.Instance.language_suffix)
                {
                    case "C":
                        text.text = "获得了一根火柴";
                        break;
                    case "E":
                        text.text = "Get a match.";
                        break;
                    case "J":
                        text.text = "マッチを獲得しました。";
                        break;
                    case "K":
                        text.text = "성냥을 획득하였습니다.";
                        break;
                }
                notifyType = POPUP_NOTIFY_REWARD_MATCH;
                break;
        }
        listener = l;
    }

    void Update()
    {
        closeTime -= Time.deltaTime;
        if (closeTime < 0)
        {
            // The timer resets to 10, so if the popup is still alive the notify repeats every 10
            // seconds rather than every frame.
            closeTime = 10;
            listener.Notify(notifyType, null, null);
        }
    }
}
