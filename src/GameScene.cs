/*
 * Drives the gameplay scene. Start hands control to PreLoading, which calls back PreLoadingStart
 * to set up the stage and PreLoadingEnd to start it along with its music and pause handling.
 * Update polls escape to open the pause popup, and it applies flags set by network and reward
 * callbacks so that this work happens in the frame loop. Notify handles popup results and restores
 * the time scale. Every scene exit goes through Restart, GoTitle or GoChapter, which drop the
 * focus handler before changing scene behind a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class GameScene : DefaultScene, PreLoadingListener, PopupListener, NetListener
{
    public Fade fade;
    public PopupManager popupMgr;
    public PreLoading preLoading;
    public GameObject ending;

    public GameManager gameMgr;

    public ImageFontTool matchCnt;
    public Image breatheImg;

    private NetManager netMgr;
    /// <summary>
    /// NetComp sets this when the continue request completes, and Update consumes it once.
    /// </summary>
    private bool compContinue;
    private bool isNetErr;

    private string matchRewardIdxStr;
    private int matchRewardCnt;
    private string matchRewardStr;
    /// <summary>
    /// OpenMatchBoxPopup or SetMatchBox sets this, and Update applies the reward once and clears
    /// it.
    /// </summary>
    private bool compMatchReward;
    private bool isOpenMatchBoxPopup;

    private bool isOpenPausePopup;

    /// <summary>
    /// This stays false until PreLoadingEnd, so escape cannot pause the game during loading.
    /// </summary>
    private bool isGameStarted;

    void Awake()
    {
        ApplicationStateManager.AfterApplicationFocus += AfterApplicationFocus;

        fade.Initialize();
        popupMgr.SetPopupManager();
        netMgr = Singleton<NetManager>.Instance;
        soundMgr = Singleton<SoundManager>.Instance;
    }

    void Start()
    {
        preLoading.StartLoading(this);
        StartCoroutine(fade.FadeIn());
    }

    void Update()
    {
        // The pause popup opens only when none is already open, no fade is running and the game
        // has started, so repeated escape presses open just one popup.
        if(Singleton<Controller>.Instance.GetButtonDownEscapeInGame() && !isOpenPausePopup && !fade.IsFading && isGameStarted)
        {
            isOpenPausePopup = true;
            OpenPausePopup();
        }
        if (compContinue)
        {
            Singleton<UserData>.Instance.UseContinue();
            compContinue = false;
            Restart();
        }
        if (compMatchReward)
        {
            compMatchReward = false;
            // Adds the reward, stores the box index locally and refreshes the counter; only the
            // OpenMatchBoxPopup path also shows the message popup.
            Singleton<UserData>.Instance.AddMatchCount(matchRewardCnt);
            LocalDataManager.SetMatchBox(matchRewardIdxStr);
            SetMatchCnt();
            if (isOpenMatchBoxPopup)
            {
                popupMgr.OpenMessagePopup(POPUP_TYPE_MATCH, this);
            }
        }
    }

    private void AfterApplicationFocus(bool focus)
    {
        Debug.Log("AfterApplicateionFocus : " + focus);
    }

    // 초기 셋팅
    public void PreLoadingStart()
    {
        StartCoroutine(SetResource());
    }
    /// <summary>
    /// PreLoading calls this after its fade-out, and the scene's own fade then reveals the game.
    /// </summary>
    public void PreLoadingEnd()
    {
        StartCoroutine(fade.FadeIn());
        // 게임 시작
        gameMgr.StartStage();
        soundMgr.PlayBGSound(Singleton<GameData>.Instance.GetBGMName(SCENE_GAME));
        isGameStarted = true;
    }

    public IEnumerator SetResource()
    {
        // 리소스 로드
        yield return StartCoroutine("SetStage");

        // This is reached only after SetStage has finished, because the coroutine above is
        // awaited.
        preLoading.EndLoading();
    }

    IEnumerator SetStage()
    {
        gameMgr.SetStage(this);
        SetMatchCnt();

        yield return null;
    }
    // 초기 셋팅 End

    public void Clear()
    {
        // With no ending name, the game goes to the title if GameData reports it cleared and
        // otherwise reloads the scene. With a name, the prefab called the ending plus the language
        // suffix is placed under the ending holder and later calls back EndingFinish through
        // GameEnding.
        string ending = Singleton<GameData>.Instance.GetEnding();
        if (string.IsNullOrEmpty(ending))
        {
            if (Singleton<GameData>.Instance.IsCleared())
                GoTitle();
            else
                Restart();
        }
        else
        {
            GameObject endingObj = (GameObject)Instantiate(Resources.Load<GameObject>(ending + "_" + Singleton<GameData>.Instance.language_suffix));
            endingObj.transform.SetParent(this.ending.transform);
            endingObj.transform.localPosition = Vector3.zero;
            endingObj.transform.localScale = Vector3.one;

            endingObj.GetComponent<GameEnding>().EndingStart(this);

            soundMgr.PlayBGSound(Singleton<GameData>.Instance.GetBGMName("Ending"));
            // Calls Stand on the Survivor found in the scene after 0.1 seconds.
            FindObjectOfType<Survivor>().Invoke("Stand", 0.1f);
        }
    }

    public void Restart()
    {
        ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
        soundMgr.StopBGSound();
        soundMgr.StopAllLoopSound();
        StartCoroutine(ChangeScene(SCENE_GAME, fade));
    }

    public void EndingFinish()
    {
        if (Singleton<GameData>.Instance.IsCleared())
            GoTitle();
        else
            Restart();
    }

    private void OnBackPausePopup()
    {
        // Either escape check closes the pause popup through Notify, which also restores the time
        // scale.
        if (Singleton<Controller>.Instance.GetButtonDownEscapeInGame() || Singleton<Controller>.Instance.GetButtonDownEscape())
        {
            Notify(POPUP_NOTIFY_CLOSE, null, null);
        }
    }

    public void OpenPausePopup()
    {
        // Freezes scaled time while the game is paused; Notify sets it back for any popup result.
        Time.timeScale = 0;
        soundMgr.PlayEffectSound("Effect_Touch");
        popupMgr.OpenButtonPopup(POPUP_TYPE_PAUSE, this, OnBackPausePopup);    // 4. popup_pause
    }

    public void GoTitle()
    {
        ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
        soundMgr.StopBGSound();
        StartCoroutine(ChangeScene(SCENE_TITLE, fade));
    }

    public void GoChapter()
    {
        ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
        soundMgr.StopBGSound();
        StartCoroutine(ChangeScene(SCENE_CHAPTER, fade));
    }

    public void OpenMatchBoxPopup(string matchIdxStr)
    {
        matchRewardIdxStr = matchIdxStr;
        matchRewardCnt = 1;
        matchRewardStr = "一";
        compMatchReward = true;
        isOpenMatchBoxPopup = true;
    }

    /// <summary>
    /// Works like OpenMatchBoxPopup but takes a chosen count and shows no message popup.
    /// </summary>
    public void SetMatchBox(string matchIdxStr, int count = 1)
    {
        matchRewardIdxStr = matchIdxStr;
        matchRewardCnt = count;
        matchRewardStr = "一";
        compMatchReward = true;
        isOpenMatchBoxPopup = false;
    }

    public void Notify(int type, Json data, GameObject obj)
    {
        // This runs for every notify type, so any popup result resumes time at turbo or normal
        // speed according to local settings.
        Time.timeScale = LocalDataManager.GetTurboMode() ? TURBO_TIMESCALE : NORMAL_TIMESCALE;
        switch (type)
        {
            case POPUP_NOTIFY_CLOSE:
                popupMgr.ClosePopup();
                // Lets Update open the pause popup again.
                isOpenPausePopup = false;
                break;
            case POPUP_NOTIFY_REWARD_MATCH:
                popupMgr.ClosePopup();
                break;
            case POPUP_NOTIFY_BACK:
                popupMgr.ClosePopup();
                GoTitle();
                break;
            case POPUP_NOTIFY_REPLAY:
                popupMgr.ClosePopup();
                // REPLAY resets the continue point to 0 and marks a restart in GameData before
                // reloading the scene.
                Singleton<GameData>.Instance.SetContinuePoint(0);
                Singleton<GameData>.Instance.SetReStart();
                Restart();
                break;
            case POPUP_NOTIFY_DIE:
                popupMgr.ClosePopup();
                gameMgr.GameOver();
                break;
        }
    }

    public void SetMatchCnt()
    {
        matchCnt.SetNumber(Singleton<UserData>.Instance.GetMatchCount());
    }

    public void SetBreathe(float c)
    {
        // Only the alpha c changes between calls.
        breatheImg.color = new Color(255, 255, 255, c);
    }

    /// <summary>
    /// Only a completed continue request is acted on, through the flag that Update reads.
    /// </summary>
    public void NetComp(int type, Json j)
    {
        if (type == NETWORK_USE_CONTINUE)
            compContinue = true;
    }

    public void OnNetError(int type)
    {
        if (type == NETWORK_USE_CONTINUE)
            isNetErr = true;
    }
}
