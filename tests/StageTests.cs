using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A stage played through the host example's placeholder stage.</summary>
public class StageTests
{
    private static void Type(string commands)
    {
        foreach (string line in commands.Split(';'))
        {
            Program.Execute(line.Trim().Split(' '));
        }
    }

    private static Vector3 At { get { return Play.Survivor.transform.localPosition; } }

    /// <summary>An object of the stage by name, active or not.</summary>
    private static GameObject StageObject(string name, Transform parent = null)
    {
        foreach (Transform child in parent ?? Play.Find<GameManager>().map.transform.GetChild(0))
        {
            GameObject found = child.name == name ? child.gameObject : StageObject(name, child);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static string Popups()
    {
        return string.Join(",", Play.Find<PopupManager>().GetComponentsInChildren<DefaultPopup>().Select(p => p.name));
    }

    [Fact]
    public void FirstStageOfAChapterShowsItsIntroThenTheSurvivorWalksInWithTheStageBgm()
    {
        Play.Start("Game");
        Play.Run(1);
        GameIntro intro = Play.Find<GameIntro>();
        Assert.Equal("Chapter_1_E", intro.GetComponent<Image>().sprite.name);
        Assert.Equal("Chapter_1_intro_E", intro.introImg.sprite.name);
        Play.Run(12.5f);
        Assert.Equal("Stand", Play.State);
        Assert.Equal(0f, At.x, 1);
        Assert.Equal("BGM_Forest", Play.Find<SoundManager>().GetComponent<AudioSource>().clip.name);
        Assert.Equal("Number_0", Play.Find<GameScene>().matchCnt.digitImages[0].sprite.name);
    }

    [Fact]
    public void AContinueRestoresMatchesLeversAndSwitchesAndAFreshStartResetsThem()
    {
        Play.Start("Title");
        GameData.Instance.SetContinueStage(1, 2);
        LocalDataManager.SetMatchCountFromPrevStage(2);
        LocalDataManager.SetMatchBox("Stage_1_2_1");
        LocalDataManager.SetLever("Stage_1_2_" + new Vector3(14, 0, 0), true);
        LocalDataManager.SetLever("Stage_1_2_" + new Vector3(16, 0, 0), true);
        GameData.Instance.SetContinueStart();
        Engine.LoadScene("Game");
        Play.Run(4);
        Assert.Equal(3, UserData.Instance.GetMatchCount());
        Assert.Equal("Number_3", Play.Find<GameScene>().matchCnt.digitImages[0].sprite.name);
        Assert.False(StageObject("Match").activeSelf);
        Assert.True(StageObject("Lever").GetComponent<Lever>().isOpen);
        Assert.Equal("Open", Play.Animation(StageObject("Door").transform));

        GameData.Instance.SetReStart();
        Engine.LoadScene("Game");
        Play.Run(4);
        Assert.Equal(0, UserData.Instance.GetMatchCount());
        Assert.True(StageObject("Match").activeSelf);
        Assert.False(LocalDataManager.GetLeverState("Stage_1_2_" + new Vector3(14, 0, 0)));
        Assert.False(StageObject("Lever").GetComponent<Lever>().isOpen);
    }

    [Fact]
    public void TheSurvivorAppearsAsItsStartPointSays()
    {
        foreach ((Context.AppearType type, float x, float y) in new[] { (Context.AppearType.Door, 0f, 0f),
            (Context.AppearType.Right, 1f, 0f), (Context.AppearType.Drop, 0f, 1f) })
        {
            Play.Start("Title");
            ((GameObject)Resources.Load("Chapter_1/Stage_1_1")).GetComponentInChildren<StartPoint>().appearType = type;
            Engine.LoadScene("Game");
            while (Play.Survivor == null)
            {
                Engine.Step(1f / 30);
            }
            Assert.Equal(new Vector3(x, y, 0), At);
        }
    }

    [Fact]
    public void KeysPadAndOnScreenButtonsMoveTheSurvivorAndSwapTheirSprites()
    {
        Play.Stage();
        ButtonManager buttons = Play.Find<ButtonManager>();
        Engine.KeyDown(KeyCode.RightArrow);
        Play.Run(0.5f);
        Assert.Equal("Walk", Play.State);
        Assert.Equal("Direction_Right", buttons.sprite.sprite.name);
        Engine.KeyUp(KeyCode.RightArrow);
        Play.Run(0.1f);
        Assert.Equal("Direction_None", buttons.sprite.sprite.name);

        Type("joystick on");
        Assert.Equal("Pad_Hold", buttons.actionImage[0].sprite.name);
        float x = At.x;
        Type("axis Horizontal -1; wait 0.5; axis Horizontal 0");
        Assert.True(At.x < x - 0.5f);
        Type("press left 0.5");
        Assert.Equal("Stand", Play.State);
        Type("joystick off");
        Assert.Equal("Key_Hold", buttons.actionImage[0].sprite.name);

        x = At.x;
        Type("touch Right; wait 0.5; release Right");
        Assert.True(At.x > x + 0.5f);
        Type("touch Hide");
        Assert.Equal("Hide", Play.State);
        Type("release Hide");
        Assert.Equal("Stand", Play.State);
    }

    [Fact]
    public void TheSurvivorUsesEachStageObject()
    {
        Play.Stage();
        Type("press right 0.9");
        Assert.Equal(1, UserData.Instance.GetMatchCount());
        Assert.Equal("MESSAGE_11", Popups());
        Type("wait 3; press right 1.2");
        Assert.Equal("Ready_Hold", Play.Animation(Play.Survivor));
        Type("press up; wait 1.5");
        Assert.Equal(0.23f, At.y, 2);

        Trap trap = StageObject("Trap").GetComponent<Trap>();
        Type("press right 0.75; down d; wait 1.2; up d");
        Assert.Equal(Trap.LockState.Unlock, trap.lockState);
        Assert.True(trap.collider.enabled);
        Type("down d; wait 1.2; up d");
        Assert.Equal(Trap.LockState.Lock, trap.lockState);

        Type("press right 1.5; press right 0.3; down d; press right 1; press left 0.5; up d");
        Assert.Equal(11.5f, StageObject("MovableTrap").transform.position.x, 1);

        Type("press right 1.2; press right 0.9; down d; wait 1.2; up d");
        Assert.True(StageObject("Lever").GetComponent<Lever>().isOpen);
        Assert.True(LocalDataManager.GetLeverState("Stage_1_1_" + new Vector3(14, 0, 0)));
        Type("press right 0.4; down d; wait 1.2; up d");
        Assert.Equal("Open", Play.Animation(StageObject("Door").transform));

        Type("press right 1.85; press up 1.3; wait 2.2");
        Assert.Equal(2.86f, At.y, 1);
        Assert.Equal("Stand", Play.State);
        Type("press down; wait 2.5");
        Assert.Equal(0.28f, At.y, 1);

        Type("press right 1.3; down d; wait 1.2; up d");
        Assert.Equal(Obstacle.ObstacleType.Box, StageObject("Column").GetComponent<Obstacle>().obstacleType);
        Type("press right 2.2; press up");
        Assert.Equal("Elevator", Play.State);
        Type("wait 6.5");
        Assert.Equal(2, StageObject("Elevator").GetComponent<Elevator>().currentFloor);
        Assert.Equal("Stand", Play.State);

        Type("press a");
        Assert.Equal(0, UserData.Instance.GetMatchCount());
        Assert.Equal("Light_Match", Play.Animation(Play.Survivor));
        Assert.True(Play.Unlocked(AchievementName.UseMatch));
        Type("wait 4; down s; wait 2");
        Assert.Equal("Hide_Stop", Play.Animation(Play.Survivor));
        Assert.Contains(Play.Find<SoundManager>().GetComponents<AudioSource>(), a => a.isPlaying && a.loop && a.clip.name == "Survivor_Hide_HeartBeat");
        Assert.Equal(0.2f, Play.Find<GameScene>().breatheImg.color.a, 1);
        Type("up s");
        Assert.Equal("Stand", Play.State);

        float camera = Play.Find<GameManager>().transform.localPosition.x;
        Type("press right 2.5");
        Assert.True(Play.Find<GameManager>().transform.localPosition.x > camera);
    }

    [Fact]
    public void AZombieDetectsChasesHesitatesWhileTheSurvivorHidesAndKillsOnContact()
    {
        Play.Stage();
        Zombie zombie = StageObject("Zombie").GetComponent<Zombie>();
        Play.Run(1);
        Assert.Equal(Zombie.State.Roaming, zombie.state);
        Play.Teleport(31);
        Type("press right 1.3");
        Assert.Equal(Zombie.State.Detect, zombie.state);
        Type("wait 1.3");
        Assert.Equal(Zombie.State.Chase, zombie.state);
        Type("down s; wait 0.1");
        Assert.Equal(Zombie.State.Hesitate, zombie.state);
        Type("wait 2; up s; wait 3");
        Assert.Equal(Zombie.State.Attack, zombie.state);
        Assert.Equal("Die", Play.State);
        Assert.True(Play.Unlocked(AchievementName.DieByZombie));
        GameScene scene = Play.Find<GameScene>();
        Type("wait 4.5");
        Assert.True(scene == null);
        Assert.Equal("Game", Engine.SceneName);
    }

    [Fact]
    public void AZombieDiesInAnArmedTrapAndALyingZombieWakesUp()
    {
        Play.Stage();
        Trap trap = StageObject("Trap").GetComponent<Trap>();
        Zombie zombie = StageObject("Zombie").GetComponent<Zombie>();
        trap.Unlock();
        trap.transform.position = zombie.transform.position;
        Play.Run(0.1f);
        Assert.True(zombie.IsDied);
        Assert.Equal(Zombie.State.Lie, zombie.state);
        Assert.Equal(Trap.LockState.Lock, trap.lockState);

        Zombie lying = StageObject("LyingZombie").GetComponent<Zombie>();
        Play.Teleport(40.5f);
        Type("press right 0.2; wait 2");
        Assert.Equal(Zombie.State.Lie, lying.state);
        Type("wait 0.7");
        Assert.Equal(Zombie.State.Rest, lying.state);
    }

    [Fact]
    public void AContinuePointSavesItsPlaceAndADeathRestartsThereAfterTwoSeconds()
    {
        Play.Stage();
        Type("press right 0.9; wait 3");
        Play.Teleport(12.6f);
        Type("press right 0.4; down d; wait 1.2; up d");
        Play.Teleport(29);
        Type("press right 0.2");
        Assert.Equal(1, GameData.Instance.GetContinuePoint());
        Assert.Equal(new Vector3(30, 0, 0), GameData.Instance.GetContinueLocation());
        Assert.Equal("Goal", Play.Animation(StageObject("ContinuePoint").transform));

        Play.Teleport(33, 2);
        Play.Survivor.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -5);
        Type("wait 0.1; status");
        Assert.Equal("Drop", Play.State);
        Play.Teleport(33);
        Play.Survivor.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Type("wait 0.6");
        Assert.Equal("Stand", Play.State);

        Play.Teleport(33, 2);
        Play.Survivor.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -12);
        Type("wait 0.1");
        Play.Teleport(33);
        Assert.Equal("Die", Play.State);
        Assert.True(Play.Unlocked(AchievementName.DieByFalling));
        Type("wait 3.4");
        Assert.Equal("Die", Play.State);
        Type("wait 0.4; wait 2.5");
        Assert.Equal(new Vector3(30, 0, 0), At);
        Assert.Equal("Stand", Play.State);
        Assert.Equal(1, UserData.Instance.GetMatchCount());
        Assert.False(StageObject("Match").activeSelf);
        Assert.True(StageObject("Lever").GetComponent<Lever>().isOpen);
    }

    [Fact]
    public void TheSignPostClearsTheStageAndTheNextStageLoads()
    {
        Play.Stage();
        Play.Teleport(48.4f);
        Type("press right 0.1");
        Assert.Equal("Clear", Play.State);
        Assert.Equal("Goal", Play.Animation(StageObject("SignPost").transform));
        Assert.Equal("Stage_1_2", GameData.Instance.GetContinueStage());
        Type("wait 2");
        Assert.Equal("Default(Clone)", Play.Find<PreLoading>().transform.GetChild(1).name);
    }

    [Fact]
    public void AChaptersLastStageShowsItsEndingAndTheLastOneGoesToTheTitle()
    {
        Play.Start("Title");
        GameData.Instance.SetContinueStage(3, 8);
        Engine.LoadScene("Game");
        Play.Run(4);
        Play.Teleport(48.4f);
        Type("press right 0.1");
        Assert.NotNull(Play.Named("Ending_3_8_E(Clone)").GetComponent<GameEnding>());
        Assert.Equal("BGM_MainTheme_1", Play.Find<SoundManager>().GetComponent<AudioSource>().clip.name);
        Assert.True(Play.Unlocked(AchievementName.ClearChapter3));
        Type("tap Skip; wait 2");
        Assert.Equal("Stage_4_1", GameData.Instance.GetContinueStage());
        Assert.Equal("Game", Engine.SceneName);

        GameData.Instance.SetContinueStage(4, 8);
        Engine.LoadScene("Game");
        Play.Run(4);
        Play.Teleport(48.4f);
        Type("press right 0.1; tap Skip; wait 2");
        Assert.Equal("Title", Engine.SceneName);
        Assert.Equal(4, GameData.Instance.GetClearChapter());
    }

    [Fact]
    public void ClimbingPicksTheAnimationByHeightAMatchBoxOfSeveralAddsThemAllAndBreathRunsOut()
    {
        // a box 4 higher than the survivor is not climbed: it stays ready to hold it
        foreach ((int height, string climb) in new[] { (4, "Ready_Hold"), (2, "Climb_Middle"), (3, "Climb_High") })
        {
            Play.Stage();
            StageObject("BoxTrigger").GetComponent<Box>().climbHeight = height;
            StageObject("Match").GetComponent<Match>().count = 2;
            Type("press right 0.9; wait 3; press right 1.2; press up");
            Assert.Equal(climb, Play.Animation(Play.Survivor));
        }
        Assert.Equal(2, UserData.Instance.GetMatchCount());
        Assert.Equal("", Popups());

        Type("wait 2; down s; wait 9.5");
        Assert.Equal("Hide", Play.State);
        Type("wait 1");
        Assert.Equal("Stand", Play.State);
        Assert.InRange(Play.Find<GameScene>().breatheImg.color.a, 0.85f, 1f);
        Type("up s");
    }
}
