/*
 * Builds and runs one stage. SetStage instantiates the stage and character prefabs, links the
 * Survivor to this manager, and either resets saved progress or restores collected match boxes and
 * lever states. Input from on-screen buttons and from Update polling Controller both pass through
 * StartMove/StopMove and StartAction/StopAction. Those methods track the current move and action,
 * so the survivor gets one start per change and a stop only for the active one. Clearing and dying
 * hand control to GameScene. The match, lever and breathe helpers forward to GameScene or
 * LocalDataManager, keyed by the continue stage name.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 게임 매니저, 스테이지의 생성, 초기화, 제거 담당
/// </summary>
public class GameManager : Context
{
    // 버튼 매니저
    public ButtonManager btnMgr;
    /// <summary>
    /// Deactivated as soon as the character is spawned in SetStage.
    /// </summary>
    public GameObject audioListener;

    // 게임 장면 관리
    private GameScene gameScene;

    // 맵 요소 담는 객체
    public GameObject map;

    // 스테이지
    private Survivor survivor;
    /// <summary>
    /// Stage prefab instance created in SetStage and parented under map.
    /// </summary>
    private GameObject stage;

    // 카메라
    private Transform cam;

    // 움직임 설정
    private int curMoveType;
    /// <summary>
    /// Holds the direction named by the latest press or release. Comparing it with curMoveType
    /// decides whether the survivor is told anything.
    /// </summary>
    private int nextMoveType;

    // 행동 설정
    private int curActionType;
    /// <summary>
    /// Same role as nextMoveType, for actions.
    /// </summary>
    private int nextActionType;

    // 카메라 위치 세팅
    private Vector3 newLocalPos;


    private void Awake()
    {
        // 모바일 환경에서 프레임 시간 고정
        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// 컨티뉴 여부
    /// </summary>
    private bool IsContinue => GameData.Instance.IsContinue;

    /// <summary>
    /// 게임 장면 설정
    /// </summary>
    /// <param name="scene">게임 장면 관리 객체</param>
    public void SetStage(GameScene scene)
    {
        // 게임 장면 관리 객체 세팅
        gameScene = scene;

        // 스테이지 생성 및 초기화
        stage = Instantiate(Resources.Load(GameData.Instance.GetContinueChapter() + "/" + GameData.Instance.GetContinueStage())) as GameObject;
        stage.transform.SetParent(map.transform);
        // GetComponentInChildren skips inactive objects by default, so this lookup has to come
        // before start is deactivated below. A stage without an active StartPoint yields null
        // here.
        StartPoint start = stage.GetComponentInChildren<StartPoint>();

        // 생존자 생성 및 초기화
        GameObject character = Instantiate(Resources.Load("Character")) as GameObject;
        character.transform.SetParent(map.transform);
        audioListener.SetActive(false);
        survivor = character.GetComponent<Survivor>();

        // survivor stays null until this point, and the ?. calls in the input and StartStage
        // methods tolerate that.
        survivor.SetManager(this, stage, start);

        // 스타트 포인트 숨김
        start.gameObject.SetActive(false);

        // 이어하기가 아닐 경우 데이터 초기화
        if (!IsContinue)
        {
            // A fresh start zeroes the carried and live match counts and drops saved lever and
            // match-box flags, so an earlier attempt does not leak in.
            LocalDataManager.SetMatchCountFromPrevStage(0);
            Singleton<UserData>.Instance.SetMatchCount(0);
            LocalDataManager.ClearLever();
            LocalDataManager.ClearMatchBox();
        }
        // 이어하기일 경우 이어하기 기능 실행
        else
        {
            // 이미 획득한 성냥갑 숨김 및 성냥개비 개수 복원
            int matchCount = 0;
            // Hides match boxes already recorded for this stage and counts them. The key is stage
            // name, underscore, matchIndex, so a stage S1 with matchIndex 3 gives S1_3.
            foreach (Match match in stage.GetComponentsInChildren<Match>())
            {
                if (LocalDataManager.GetMatchBox(GameData.Instance.GetContinueStage() + "_" + match.matchIndex))
                {
                    match.gameObject.SetActive(false);
                    matchCount++;
                }
            }
            // The live count is the matches carried from earlier stages plus those already taken
            // here, so 5 carried and 2 hidden gives 7.
            Singleton<UserData>.Instance.SetMatchCount(LocalDataManager.GetMatchCountFromPrevStage() + matchCount);

            // 레버 및 스위치 상태 복원
            Lever[] levers = stage.GetComponentsInChildren<Lever>();
            // Plain levers are restored with Down, which only plays the Down animation and sets
            // isOpen. No door is operated.
            foreach (Lever lever in levers.Where(l => l.leverType == Lever.LeverType.Lever))
            {
                // Lever keys append the lever's world position string to the stage name, the same
                // format SetLever writes. A lever whose position changes no longer matches its
                // saved entry.
                if (LocalDataManager.GetLeverState(GameData.Instance.GetContinueStage() + "_" + lever.transform.position))
                {
                    lever.Down();
                }
            }
            foreach (Lever lever in levers.Where(l => l.leverType == Lever.LeverType.Switch))
            {
                if (LocalDataManager.GetLeverState(GameData.Instance.GetContinueStage() + "_" + lever.transform.position))
                {
                    // Switches go through Open(false), which also opens the linked door silently
                    // unless that door reports itself locked.
                    lever.Open(false);
                }
            }
        }
    }

    /// <summary>
    /// 스테이지 시작
    /// </summary>
    public void StartStage()
    {
        Debug.Log(survivor);
        // A no-op when SetStage has not created a survivor.
        survivor?.Appear();
    }

    /// <summary>
    /// 스테이지 클리어 시 실행되는 기능
    /// </summary>
    public void ClearStage()
    {
        // Resets the continue point to 0 and carries the current match total forward as the next
        // stage's starting count. It then drops this stage's lever and match-box records.
        GameData.Instance.SetContinuePoint(0);
        LocalDataManager.SetMatchCountFromPrevStage(Singleton<UserData>.Instance.GetMatchCount());
        LocalDataManager.ClearLever();
        LocalDataManager.ClearMatchBox();

        gameScene.Clear();
    }

    /// <summary>
    /// 생존자 사망 시 실행 되는 기능
    /// </summary>
    public void GameOver()
    {
        // Started by name, so the string must match the Restart method name.
        StartCoroutine("Restart");
    }

    /// <summary>
    /// 스테이지 재시작 기능
    /// </summary>
    /// <returns>2초간 대기</returns>
    private IEnumerator Restart()
    {
        // Waits two seconds through Tool.Waitamoment before GameScene restarts the stage.
        yield return StartCoroutine(Tool.Waitamoment(2.0f));
        gameScene.Restart();
    }

    // 움직임 시작 정의
    public void StartMove(string type)
    {
        // An unrecognised name leaves nextMoveType at its previous value.
        switch (type)
        {
            case "Left":
                nextMoveType = (int)MoveType.Left;
                // Direction uses the NextDirectionType value as an index into
                // ButtonManager.buttons, so that enum's order must match the array.
                btnMgr.Direction((int)NextDirectionType.Left);
                break;
            case "Right":
                nextMoveType = (int)MoveType.Right;
                btnMgr.Direction((int)NextDirectionType.Right);
                break;
            case "Up":
                nextMoveType = (int)MoveType.Up;
                btnMgr.Direction((int)NextDirectionType.Up);
                break;
            case "Down":
                nextMoveType = (int)MoveType.Down;
                btnMgr.Direction((int)NextDirectionType.Down);
                break;
        }

        // Only a change reaches the survivor. Pressing Left again while Left is current sends
        // nothing.
        if (nextMoveType != curMoveType)
        {
            curMoveType = nextMoveType;
            survivor?.Move(curMoveType);
        }
    }

    // 움직임 종료 정의
    public void StopMove(string type)
    {
        switch (type)
        {
            case "Left":
                nextMoveType = (int)MoveType.Left;
                // The arrow image resets on any release, even one that does not stop the current
                // move.
                btnMgr.Direction((int)NextDirectionType.None);
                break;
            case "Right":
                nextMoveType = (int)MoveType.Right;
                btnMgr.Direction((int)NextDirectionType.None);
                break;
            case "Up":
                nextMoveType = (int)MoveType.Up;
                btnMgr.Direction((int)NextDirectionType.None);
                break;
            case "Down":
                nextMoveType = (int)MoveType.Down;
                btnMgr.Direction((int)NextDirectionType.None);
                break;
        }

        // Only releasing the current direction stops movement. Holding Left, pressing Right (now
        // current), then releasing Left leaves Right running.
        if (nextMoveType == curMoveType)
        {
            curMoveType = (int)MoveType.None;
            // Stop gets the released direction after curMoveType has already been cleared.
            survivor?.Stop(nextMoveType);
        }
    }


    // 행동 시작 정의
    public void StartAction(string type)
    {
        switch (type)
        {
            case "Hold":
                nextActionType = (int)ActionType.Action_Press;
                break;
            case "Hide":
                nextActionType = (int)ActionType.Action_Hide;
                break;
            case "Match":
                nextActionType = (int)ActionType.Action_Match;
                break;
            // Shop selects None. If another action is current, curActionType becomes None and the
            // survivor gets Action(None, true).
            case "Shop":
                nextActionType = (int)ActionType.None;
                break;
        }

        // As with moves, repeating the current action sends nothing.
        if (nextActionType != curActionType)
        {
            curActionType = nextActionType;
            survivor?.Action(curActionType, true);
        }
    }

    // 행동 종료 정의
    public void StopAction(string type)
    {
        switch (type)
        {
            case "Hold":
                nextActionType = (int)ActionType.Action_Press;
                break;
            case "Hide":
                nextActionType = (int)ActionType.Action_Hide;
                break;
            case "Match":
                nextActionType = (int)ActionType.Action_Match;
                break;
            case "Shop":
                nextActionType = (int)ActionType.None;
                break;
        }

        // A release stops only the current action. The survivor gets the released type with false.
        if (nextActionType == curActionType)
        {
            curActionType = (int)ActionType.None;
            survivor?.Action(nextActionType, false);
        }
    }

    /// <summary>
    /// UI - 성냥개비 개수 세팅
    /// </summary>
    public void SetMatchCnt()
    {
        gameScene.SetMatchCnt();
    }

    /// <summary>
    /// UI - 성냥갑 획득 팝업을 열기
    /// </summary>
    /// <param name="matchIdx">성냥갑 인덱스</param>
    public void OpenMatchBoxPopup(int matchIdx)
    {
        // Match-box keys use the same stage-name, underscore, index format that SetStage checks
        // when continuing.
        gameScene.OpenMatchBoxPopup(GameData.Instance.GetContinueStage() + "_" + matchIdx);
    }

    /// <summary>
    /// 성냥개비 개수 획득
    /// </summary>
    /// <param name="matchIdx">성냥갑 인덱스</param>
    /// <param name="count">획득 개수</param>
    public void SetMatchBox(int matchIdx, int count = 1)
    {
        gameScene.SetMatchBox(GameData.Instance.GetContinueStage() + "_" + matchIdx, count);
    }

    /// <summary>
    /// 레버의 상태를 저장
    /// </summary>
    /// <param name="lever">레버 객체</param>
    /// <param name="isOpen">레버의 상태</param>
    public void SetLever(Lever lever, bool isOpen = true)
    {
        // Writes the lever key format that SetStage reads back on continue.
        LocalDataManager.SetLever(GameData.Instance.GetContinueStage() + "_" +
            lever.transform.position, isOpen);
    }

    /// <summary>
    /// UI - Breathe 게이지 변경
    /// </summary>
    /// <param name="c">이전 Breathe 값</param>
    public void SetBreathe(float c)
    {
        gameScene.SetBreathe(c);
    }

    public void UpdatePositionCamera(float xDir, float yDir, float spd)
    {
        // The camera moves opposite to the given direction by dir × spd × deltaTime. For example,
        // xDir 1, spd 2 and 0.5 s move x by -1.
        var xValue = xDir * spd * Time.deltaTime;
        var yValue = yDir * spd * Time.deltaTime;

        newLocalPos = cam.localPosition;
        newLocalPos.x -= xValue;
        newLocalPos.y -= yValue;

        cam.localPosition = newLocalPos;
    }

    public void InitializeCameraPosition(SpriteRenderer sr)
    {
        // Half the difference between 12.8 by 6.2 and the sprite size. A sprite 20 wide gives x =
        // (12.8 - 20) / 2 = -3.6.
        var xValue = (12.8f - sr.sprite.bounds.size.x) / 2;
        var yValue = (6.2f - sr.sprite.bounds.size.y) / 2;

        cam.localPosition = new Vector3(xValue, yValue, 0);
    }


    private void Update()
    {
        // At most one press is handled per frame, checked in the order Left, Right, Up, Down,
        // Hold, Hide, Match. A second press in the same frame is dropped.
        if (Controller.Instance.GetButtonDown_Left())
        {
            StartMove("Left");
        }
        else if (Controller.Instance.GetButtonDown_Right())
        {
            StartMove("Right");
        }
        else if (Controller.Instance.GetButtonDown_Up())
        {
            StartMove("Up");
        }
        else if (Controller.Instance.GetButtonDown_Down())
        {
            StartMove("Down");
        }
        else if (Controller.Instance.GetButtonDown_Hold())
        {
            StartAction("Hold");
        }
        else if (Controller.Instance.GetButtonDown_Hide())
        {
            StartAction("Hide");
        }
        else if (Controller.Instance.GetButtonDown_Match())
        {
            StartAction("Match");
        }

        // Releases are checked in their own chain, so one press and one release can both be
        // handled in a single frame.
        if (Controller.Instance.GetButtonUp_Left())
        {
            StopMove("Left");
        }
        else if (Controller.Instance.GetButtonUp_Right())
        {
            StopMove("Right");
        }
        else if (Controller.Instance.GetButtonUp_Up())
        {
            StopMove("Up");
        }
        else if (Controller.Instance.GetButtonUp_Down())
        {
            StopMove("Down");
        }
        else if (Controller.Instance.GetButtonUp_Hold())
        {
            StopAction("Hold");
        }
        else if (Controller.Instance.GetButtonUp_Hide())
        {
            StopAction("Hide");
        }
        else if (Controller.Instance.GetButtonUp_Match())
        {
            StopAction("Match");
        }
    }
}
