/*
 * Runs the chapter-select screen. On Awake it prepares the fade and popups, loads
 * language-specific chapter sprites and marks which chapters are cleared, then it fades in on
 * Start. Picking a chapter opens either a restart confirmation or a not-open message through the
 * popup manager, and this scene, as the popup listener, reacts in Notify. Confirming a restart
 * writes the chosen chapter's first stage into GameData and local storage before switching to the
 * game scene behind a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

[RequireComponent(typeof(FocusController))]
public class ChapterScene : DefaultScene, PopupListener
{
    public Fade fade;
    public PopupManager popupMgr;
    private UserData userData;

    // 시절의 편란 목록
    public Image[] image_chapter;
    public Sprite[] sprite_chapter;
    public Image[] clear_chapter;
    public Image comingSoon;
    /// <summary>
    /// An entry is true for each chapter index below the cleared count from GameData, and the array
    /// is sized to the user's total chapter count.
    /// </summary>
    private bool[] comp_chapter;

    private int chosenChapter;

    void Awake()
    {
        // The handler is unsubscribed again before each scene change below, so it does not outlive
        // the scene.
        ApplicationStateManager.AfterApplicationFocus += AfterApplicationFocus;

        fade.Initialize();
        popupMgr.SetPopupManager();
        soundMgr = Singleton<SoundManager>.Instance;

        userData = Singleton<UserData>.Instance;

        SetLanguage();
        SetChapter();
        SetFocusBackFunction();
    }

    void Start()
    {
        StartCoroutine(fade.FadeIn());
    }

    private void AfterApplicationFocus(bool focus)
    {
        Debug.Log("AfterApplicateionFocus : " + focus);
    }

    #region 초기 셋팅
    // 언어별 이미지 셋팅
    private void SetLanguage()
    {
        // Even slots hold the open sprite and odd slots the closed one for chapter i/2+1; e.g. i=3
        // loads Btn_Chapter_2_Close_ plus the suffix.
        for (int i = 0; i < 8; i++)
        {
            sprite_chapter[i] = Resources.Load<Sprite>("Btn_Chapter_" + (i / 2 + 1) + "_" + (i % 2 == 0 ? "" : "Close_") + Singleton<GameData>.Instance.language_suffix);
        }
        for (int i = 0; i < 4; i++)
        {
            clear_chapter[i].sprite = Resources.Load<Sprite>("ClearMark_" + Singleton<GameData>.Instance.language_suffix);
        }
        comingSoon.sprite = Resources.Load<Sprite>("ComingSoon_" + Singleton<GameData>.Instance.language_suffix);
    }

    private void SetChapter()
    {
        int clearChapter = Singleton<GameData>.Instance.GetClearChapter();
        int totalChapter = userData.GetTotalChapterCnt();

        comp_chapter = new bool[totalChapter];
        for (int i = 0; i < totalChapter; i++)
        {
            comp_chapter[i] = clearChapter > i;
            // This uses >= while comp_chapter uses >, so the first uncleared chapter also gets the
            // open sprite: with clearChapter 1, chapters 0 and 1 look open and only chapter 0
            // shows the clear mark.
            image_chapter[i].sprite = sprite_chapter[clearChapter >= i ? i * 2 : i * 2 + 1];
            clear_chapter[i].gameObject.SetActive(comp_chapter[i]);
        }
    }
    #endregion

    #region 버튼 관련
    private void SetFocusBackFunction()
    {
        GetComponent<FocusController>().OnBack = () =>
        {
            if (Singleton<Controller>.Instance.GetButtonDownEscape())
            {
                BackToTitle();
            }
        };
    }

    public void BackToTitle()
    {
        soundMgr.PlayEffectSound("UI_Touch");
        ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
        StartCoroutine(ChangeScene(SCENE_TITLE, fade));
    }

    public void GoChapter(int idx)
    {
        soundMgr.PlayEffectSound("UI_Touch");

        chosenChapter = idx;
        // idx is 1-based, so comp_chapter[idx-1] is the chapter itself and comp_chapter[idx-2] the
        // one before it, and chapter 1 always opens the restart popup. E.g. idx 3 with two
        // chapters cleared: comp_chapter[2] is false but comp_chapter[1] is true, so the restart
        // popup opens.
        if (idx == 1)
            popupMgr.OpenButtonPopup(POPUP_TYPE_RESTART, this);  // 2. popup_chapterRetry
        else
        {
            if (comp_chapter[idx - 1] || (idx >= 2 && comp_chapter[idx - 2]))
                popupMgr.OpenButtonPopup(POPUP_TYPE_RESTART, this);  // 2. popup_chapterRetry
            else
                popupMgr.OpenMessagePopup(POPUP_TYPE_NOT_OPEN, this);
        }
    }
    #endregion

    public void Notify(int type, Json data, GameObject obj)
    {
        switch (type)
        {
            case POPUP_NOTIFY_CLOSE:
                popupMgr.ClosePopup();
                break;
            case POPUP_NOTIFY_RESTART:
                popupMgr.ClosePopup();
                ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;

                // 게임 데이터 셋팅
                Singleton<GameData>.Instance.SetContinueStage(chosenChapter, 1);
                // Every start from this screen begins at stage 1 of the chosen chapter with
                // continue point 0, kept in GameData and also stored locally as a string such as
                // 3_1.
                Singleton<GameData>.Instance.SetContinuePoint(0);
                LocalDataManager.SetContinueStage(string.Format("{0}_{1}", chosenChapter, 1));
                soundMgr.StopBGSound();
                soundMgr.PlayEffectSound("UI_StartGame");

                StartCoroutine(ChangeScene(SCENE_GAME, fade));
                break;
        }
    }
}
