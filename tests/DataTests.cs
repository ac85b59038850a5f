/*
 * Tests that start the game on the Title scene and then drive it directly. Time advances with
 * Engine.Step or Play.Run, and input arrives through Engine.KeyDown, SetAxis and SetJoysticks.
 * Each test then checks the values that GameData, Controller, SoundManager, the achievement and
 * user data classes and the helper classes expose.
 */
using System.Linq;
using Steamworks;
using TORLATIA.Net.JsonBase;
using UnityEngine;
using Xunit;

/// <summary>Controls, progression, sound, achievements, saved data, debug helpers.</summary>
public class DataTests
{
    [Fact]
    public void ControllerReadsThePadWhileOneIsConnectedAndTheKeyboardOtherwise()
    {
        Play.Start("Title");
        Engine.Step(1f / 30);
        Controller controller = Controller.Instance;
        // No joystick is connected yet, so with S and joystick button 1 pressed in one frame the
        // controller is expected to report Hide but not Hold.
        Engine.KeyDown(KeyCode.S);
        Engine.KeyDown(KeyCode.JoystickButton1);
        Assert.True(controller.GetButtonDown_Hide());
        Assert.False(controller.GetButtonDown_Hold());

        // Once a joystick name is listed and a frame is stepped, the controller is expected to
        // switch to the pad and treat a Horizontal axis of 1 as a fresh Right press.
        Engine.SetJoysticks("Pad");
        Engine.SetAxis("Horizontal", 1);
        Engine.Step(1f / 30);
        Assert.True(controller.IsPad);
        Assert.True(controller.GetButtonDown_Right());
        Engine.KeyDown(KeyCode.JoystickButton0);
        Assert.True(controller.GetButtonDown_Hide());
        // The axis stays at 1 through this step, so Right is no longer a fresh press; setting it
        // back to 0 and stepping is expected to report the release.
        Engine.Step(1f / 30);
        Assert.False(controller.GetButtonDown_Right());
        Engine.SetAxis("Horizontal", 0);
        Engine.Step(1f / 30);
        Assert.True(controller.GetButtonUp_Right());
    }

    [Fact]
    public void ClearGoesStageByStageThenToTheNextChapterWithItsAchievementEndingAndSavedProgress()
    {
        Play.Start("Title");
        GameData data = GameData.Instance;
        // Clearing 1_2 moves the continue point to Stage_1_3, which is saved as "1_3". The second
        // Clear is expected to open Stage_2_1, save chapter 1 as cleared and unlock its
        // achievement.
        data.SetContinueStage(1, 2);
        data.Clear();
        Assert.Equal("Stage_1_3", data.GetContinueStage());
        Assert.Equal("1_3", LocalDataManager.GetContinueStage());
        data.Clear();
        Assert.Equal("Stage_2_1", data.GetContinueStage());
        Assert.Equal(1, data.GetClearChapter());
        Assert.Equal("1", LocalDataManager.GetClearChapter());
        Assert.True(Play.Unlocked(AchievementName.ClearChapter1));
        Assert.False(data.IsCleared());

        // Clearing stage 8 of chapter 3 is expected to give the ending named for that stage and
        // point the continue chapter at chapter 4. Clearing 4_8 then counts the whole game as
        // cleared.
        data.SetContinueStage(3, 8);
        data.Clear();
        Assert.Equal("Ending_3_8", data.GetEnding());
        Assert.Equal("Chapter_4", data.GetContinueChapter());
        data.SetContinueStage(4, 8);
        data.Clear();
        Assert.Equal("Ending_4_8", data.GetEnding());
        Assert.True(data.IsCleared());

        data.RollBack();
        Assert.Equal("Stage_4_8", data.GetContinueStage());
        data.SetContinueStage(2, 3);
        data.RollBack();
        Assert.Equal("Stage_1_3", data.GetContinueStage());
        // After chapter 4 is cleared, clearing a chapter-1 stage is expected to leave the saved
        // cleared chapter at "4" instead of lowering it.
        data.SetContinueStage(1, 3);
        data.Clear();
        Assert.Equal("4", LocalDataManager.GetClearChapter());
    }

    [Fact]
    public void LoadingScreenLoadingTimeAndBgmFollowTheStage()
    {
        Play.Start("Title");
        GameData data = GameData.Instance;
        // Each tuple checks the loading screen, its loading time and the game BGM together. The
        // starting stage is expected to use the Chapter_1 screen with a time of 7, while 2_3 uses
        // the Default screen with a time of 1.
        Assert.Equal(("Chapter_1", 7f, "BGM_Forest"), (data.GetPreLoading(), data.GetPreLoadingTime(), data.GetBGMName("Game")));
        data.SetContinueStage(2, 3);
        Assert.Equal(("Default", 1f, "BGM_Cabin"), (data.GetPreLoading(), data.GetPreLoadingTime(), data.GetBGMName("Game")));
        data.SetContinueStage(4, 1);
        data.SetContinuePoint(1);
        Assert.Equal(("Default", 1f, "BGM_Home"), (data.GetPreLoading(), data.GetPreLoadingTime(), data.GetBGMName("Game")));
        // Only the prefix of the title BGM is fixed by this test.
        Assert.StartsWith("BGM_MainTheme_", data.GetBGMName("Title"));
        Assert.Equal("BGM_MainTheme_1", data.GetBGMName("Ending"));
    }

    [Fact]
    public void SoundManagerPlaysOneBgmAndKeepsOneLoopPerEffect()
    {
        Play.Start("Title");
        SoundManager sound = SoundManager.Instance;
        sound.PlayBGSound("BGM_Forest");
        sound.LoopEffectSound("Effect_Door");
        // Looping the same effect twice is expected to leave just one playing source for it.
        sound.LoopEffectSound("Effect_Door");
        sound.PlayEffectSound("UI_Touch");
        // Lists the clip names of the manager's playing AudioSources in component order, so each
        // expected string also fixes that order.
        string Playing() => string.Join(",", sound.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
        Assert.Equal("BGM_Forest,Effect_Door,UI_Touch", Playing());
        // After 1.1 seconds the one-shot UI_Touch is expected to have ended, while the BGM and the
        // loop go on.
        Play.Run(1.1f);
        Assert.Equal("BGM_Forest,Effect_Door", Playing());
        sound.LoopEffectSound("Survivor_Hide_HeartBeat");
        sound.StopEffectSound("Effect_Door");
        Assert.Equal("BGM_Forest,Survivor_Hide_HeartBeat", Playing());
        sound.LoopEffectSound("Effect_Elevator");
        sound.StopAllLoopSound();
        sound.PlayBGSound("BGM_Home");
        Assert.Equal("BGM_Home", Playing());
        sound.StopBGSound();
        Assert.Equal("", Playing());
    }

    [Fact]
    public void AchievementsUnlockOnceAndLockThroughSteam()
    {
        Play.Start("Title");
        int stored = 0;
        // Counts UserStatsStored_t callbacks for this game's app id, so the count shows how many
        // times stats were stored.
        Callback<UserStatsStored_t>.Create(c => stored += c.m_nGameID == SteamUtils.GetAppID().m_AppId ? 1 : 0);
        AchievementManager.TryUnlock(AchievementName.ClearChapter2);
        AchievementManager.TryUnlock(AchievementName.ClearChapter2);
        Assert.True(Play.Unlocked(AchievementName.ClearChapter2));
        // The second unlock of an achievement that is already unlocked is expected to store
        // nothing, and likewise for the second lock.
        Assert.Equal(1, stored);
        AchievementManager.TryLock(AchievementName.ClearChapter2);
        AchievementManager.TryLock(AchievementName.ClearChapter2);
        Assert.False(Play.Unlocked(AchievementName.ClearChapter2));
        Assert.Equal(2, stored);

        // EditorAchievement is driven by name strings instead of AchievementName values.
        EditorAchievement editor = new EditorAchievement();
        editor.TryUnlock("UseMatch");
        Assert.True(editor.IsAlreadyUnlocked("UseMatch"));
        editor.TryLock("UseMatch");
        Assert.False(editor.IsAlreadyUnlocked("UseMatch"));
    }

    [Fact]
    public void SavedProgressIsReadBackAndUserDataReadsServerJson()
    {
        Play.Start("Title");
        LocalDataManager.SetClearChapter("2");
        LocalDataManager.SetContinueStage("3_4");
        // Destroying GameData and stepping a frame is expected to produce a new instance that
        // reads back the "2" and "3_4" saved through LocalDataManager.
        Object.Destroy(GameData.Instance.gameObject);
        Engine.Step(1f / 30);
        GameData data = GameData.Instance;
        Assert.Equal(2, data.GetClearChapter());
        Assert.Equal("Stage_3_4", data.GetContinueStage());

        UserData user = UserData.Instance;
        Assert.Equal(4, user.GetTotalChapterCnt());
        // The MATCH entry supplies both the match count and its recKey, while CONTINUE and CAPSULE
        // supply only counts.
        user.SetMyItem(Json.Parse("[{\"code\":\"MATCH\",\"amount\":3,\"recKey\":7},{\"code\":\"CONTINUE\",\"amount\":2},{\"code\":\"CAPSULE\",\"amount\":5}]"));
        Assert.Equal((3, 7, 2, 5), (user.GetMatchCount(), user.GetMatchReckey(), user.GetContinueCount(), user.GetCapsuleCount()));
        // Only the CAPSULE entry is expected in the table. GetAmount returns its chargeAmount of
        // 10 and GetPrice its amount of 99.
        user.SetCashProduct(Json.Parse("[{\"code\":\"CAPSULE\",\"name\":\"Pack\",\"prodCode\":\"P1\",\"chargeAmount\":10,\"amount\":99},{\"code\":\"GEM\",\"name\":\"x\",\"prodCode\":\"P2\",\"chargeAmount\":1,\"amount\":1}]"));
        CashProductData<Template> cash = (CashProductData<Template>)user.GetCashProductTable()[0];
        Assert.Equal((1, "Pack", "P1", 10, 99), (user.GetCashProductTable().Count, cash.GetName(), cash.GetProdCode(), cash.GetAmount(), cash.GetPrice()));
        // Sale products are expected to be split by code into match, continue and chapter tables,
        // with the chapter table keyed by code. GetPayCode gives payCode and GetPrice gives
        // payAmount.
        user.SetSaleProduct(Json.Parse("[{\"code\":\"MATCH_5\",\"amount\":5,\"payCode\":\"M5\",\"payAmount\":100},{\"code\":\"CONTINUE_1\",\"amount\":1,\"payCode\":\"C1\",\"payAmount\":50},{\"code\":\"CHAPTER_2\",\"amount\":1,\"payCode\":\"H2\",\"payAmount\":300}]"));
        Assert.Equal("M5", ((SaleProductData<Template>)user.GetSaleMatchProductTable()[0]).GetPayCode());
        Assert.Equal(50, ((SaleProductData<Template>)user.GetSaleContinueProductTable()[0]).GetPrice());
        Assert.Equal(300, ((SaleProductData<Template>)user.GetSaleChapterTable()["CHAPTER_2"]).GetPrice());
    }

    [Fact]
    public void SNLogDrawsItsLastLinesAndClipboardAndFocusArePassedOn()
    {
        Play.Start("Title");
        SNLog.reset();
        for (int i = 0; i < 25; i++)
        {
            SNLog.Log("line " + i);
        }
        Engine.Step(1f / 30);
        Assert.Equal(Enumerable.Range(4, 21).Select(i => "line " + i), GUILayout.Drawn);
        Assert.Equal(Color.red, GUI.color);

        ClipboardHelper.clipBoard = "copied";
        Assert.Equal("copied", ClipboardHelper.clipBoard);

        // The handler is removed right after Engine.Focus(false), so only that focus change can
        // reach it. The variable stays null unless the event fires.
        bool? focus = null;
        System.Action<bool> handler = f => focus = f;
        ApplicationStateManager.AfterApplicationFocus += handler;
        Engine.Focus(false);
        ApplicationStateManager.AfterApplicationFocus -= handler;
        Assert.False(focus);
    }
}
