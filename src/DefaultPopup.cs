/*
 * Base class for popups. Init fills in shared manager references and calls the overridable
 * Setting, which by default starts the open animation chosen by openType. With OpenType.None,
 * Raise is called straight away; the animated types only play an Animator state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultPopup : Context
{
    public Animator popupOpener;
    public OpenType openType;

    [HideInInspector]
    public static NetManager netMgr;
    [HideInInspector]
    public static SoundManager soundMgr;

    public enum OpenType { None, Bounce, SlideDown, Spin }

    // Start
    public void Init()
    {
        netMgr = Singleton<NetManager>.Instance;
        soundMgr = Singleton<SoundManager>.Instance;

        Setting();
    }

    public virtual void Setting()
    {
        Open();
    }

    // Open Related
    public void Open()
    {
        switch (openType)
        {
            case OpenType.None:
                Raise();
                break;
            case OpenType.Bounce:
                popupOpener.Play("Open_Bounce");
                break;
            case OpenType.SlideDown:
                popupOpener.Play("Open_SlideDown");
                break;
            case OpenType.Spin:
                popupOpener.Play("Open_Spin");
                break;
        }
    }

    public virtual void Raise()
    {
    }

    public virtual void ClosePopup()
    {
    }
    // Open End
}
