/*
 * Lets the player pick one of four languages. Each language button writes its suffix into GameData
 * before notifying the listener with LANGUAGE, so the listener already sees the new suffix. The
 * close button reports CLOSE and changes nothing.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;
using UnityEngine.UI;

public class LanguagePopup : DefaultPopup
{
    public Image titleImg;
    private PopupListener listener;

    public void SetLanguagePopup(PopupListener l)
    {
        SetTitleImage();
        listener = l;
    }

    public void SetTitleImage()
    {
        // The title art path follows the current suffix, e.g. PopupBtn/Language_Title_K.
        titleImg.sprite = Resources.Load<Sprite>("PopupBtn/Language_Title_" + Singleton<GameData>.Instance.language_suffix);
        titleImg.SetNativeSize();
    }

    public void ButtonClose()
    {
        listener.Notify(POPUP_NOTIFY_CLOSE, null, null);
    }

    public void ButtonEnglish()
    {
        Singleton<GameData>.Instance.language_suffix = "E";
        listener.Notify(POPUP_NOTIFY_LANGUAGE, null, null);
    }

    public void ButtonJapanese()
    {
        Singleton<GameData>.Instance.language_suffix = "J";
        listener.Notify(POPUP_NOTIFY_LANGUAGE, null, null);
    }

    public void ButtonKorean()
    {
        Singleton<GameData>.Instance.language_suffix = "K";
        listener.Notify(POPUP_NOTIFY_LANGUAGE, null, null);
    }

    public void ButtonChinese()
    {
        Singleton<GameData>.Instance.language_suffix = "C";
        listener.Notify(POPUP_NOTIFY_LANGUAGE, null, null);
    }
}
