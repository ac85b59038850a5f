using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The logo, the chapter screen, the pause popup and the popups.</summary>
public class SceneTests
{
    private static string Popup(string name)
    {
        GameObject popup = Engine.LiveObjects().LastOrDefault(go => go.name == name);
        return popup == null ? null : popup.GetComponentInChildren<Text>()?.text ?? "";
    }

    [Fact]
    public void LogoFadesTheSplashInWaitsForTheVideoAndLoadsTitle()
    {
        Play.Start("Logo");
        Play.Run(0.5f);
        Assert.InRange(Play.Named("EldarelGame").GetComponent<Image>().color.r, 0.4f, 0.6f);
        Assert.True(Play.Named("CI").GetComponent<PlaybackRawImage>().IsPrepared);
        Play.Run(2);
        Assert.True(Play.Named("WelmeraLogo").GetComponent<PlaybackRawImage>().IsPrepared);
        Assert.Equal("Logo", Engine.SceneName);
        Play.Run(2.5f);
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void ChapterScreenShowsProgressMovesFocusAndStartsTheChosenChapter()
    {
        Play.Start("Chapter", "K");
        Play.Run(1);
        ChapterScene scene = Play.Find<ChapterScene>();
        Assert.Equal("Btn_Chapter_1_K", scene.image_chapter[0].sprite.name);
        Assert.Equal("Btn_Chapter_2_Close_K", scene.image_chapter[1].sprite.name);
        Assert.False(scene.clear_chapter[0].gameObject.activeSelf);

        Play.Key(KeyCode.RightArrow);
        FocusController focus = scene.GetComponent<FocusController>();
        Assert.Equal("Chapter2", focus.Current.name);
        Play.Run(0.3f);
        Assert.NotEqual(1f, focus.Current.transform.localScale.x);
        Play.Key(KeyCode.Return);
        Assert.Equal("이전 챕터를 클리어 해야합니다.", Popup("MESSAGE_5"));
        Play.Key(KeyCode.LeftArrow);
        Assert.Equal("Chapter2", focus.Current.name);
        Play.Run(2.5f);
        Assert.Null(Popup("MESSAGE_5"));

        Play.Key(KeyCode.LeftArrow);
        Play.Key(KeyCode.Return);
        Assert.StartsWith("기존에 플레이했던", Popup("BUTTON_2"));
        Play.Key(KeyCode.Return);
        Play.Run(1);
        Assert.Equal("Game", Engine.SceneName);
        Assert.Equal("Stage_1_1", GameData.Instance.GetContinueStage());
    }

    [Fact]
    public void ArrowsScrollTheChapterListAndEscGoesToTheTitle()
    {
        Play.Start("Chapter");
        Play.Run(1);
        RectTransform list = Play.Named("Chapters").GetComponent<RectTransform>();
        float x = list.anchoredPosition.x;
        Play.Key(KeyCode.RightArrow);
        Play.Key(KeyCode.RightArrow);
        Assert.Equal(x, list.anchoredPosition.x);
        Play.Key(KeyCode.RightArrow);
        Play.Run(0.2f);
        Assert.Equal(x - 300, list.anchoredPosition.x, 1);
        Play.Key(KeyCode.Escape);
        Play.Run(1);
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void AChapterClearedInThisRunOpensTheNextOne()
    {
        Play.Start("Title");
        GameData.Instance.SetContinueStage(1, 3);
        Engine.LoadScene("Game");
        Play.Run(4);
        Play.Survivor.transform.localPosition = new Vector3(48.4f, 0, 0);
        Play.Key(KeyCode.RightArrow, 0.1f);
        Play.Run(2);
        Assert.Equal(("Game", "Stage_2_1"), (Engine.SceneName, GameData.Instance.GetContinueStage()));
        Assert.Equal("Chapter_2_E", Play.Find<GameIntro>().GetComponent<Image>().sprite.name);
        Engine.LoadScene("Chapter");
        Play.Run(1);
        ChapterScene scene = Play.Find<ChapterScene>();
        Assert.True(scene.clear_chapter[0].gameObject.activeSelf);
        Assert.Equal("Btn_Chapter_2_E", scene.image_chapter[1].sprite.name);
        scene.GoChapter(2);
        Play.Run(0.1f);
        Assert.NotNull(Popup("BUTTON_2"));
    }

    [Fact]
    public void EscPausesTheGameAndThePausePopupClosesReplaysOrGoesToTheTitle()
    {
        Play.Stage();
        UserData.Instance.SetMatchCount(5);
        Play.Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Would you like to start the game all over again?", Popup("BUTTON_4"));
        Play.Key(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Popup("BUTTON_4"));

        GameData.Instance.SetContinuePoint(1);
        Play.Key(KeyCode.Escape);
        Program.Execute(new[] { "tap", "Btn2" });
        Play.Run(14);
        Assert.Equal(0, GameData.Instance.GetContinuePoint());
        Assert.False(GameData.Instance.IsContinue);
        Assert.Equal(0, UserData.Instance.GetMatchCount());

        Play.Key(KeyCode.Escape);
        Program.Execute(new[] { "tap", "Btn1" });
        Play.Run(1);
        Assert.Equal("Title", Engine.SceneName);
    }

    [Fact]
    public void PopupsStackCoversInTheirLanguageCloseOneOrAllAndTheLanguageCanBeChosen()
    {
        Play.Start("Chapter", "J");
        Play.Run(1);
        PopupManager popups = Play.Find<PopupManager>();
        ChapterScene listener = Play.Find<ChapterScene>();
        popups.OpenButtonPopup(0, listener);
        popups.OpenMessagePopup(11, listener);
        popups.OpenLanguagePopup(listener);
        Assert.Equal("ゲームを終了しますか", Popup("BUTTON_0"));
        Assert.Equal("マッチを獲得しました。", Popup("MESSAGE_11"));
        Image[] covers = popups.GetComponentsInChildren<TORLATIA.Lang.XObject>().Select(c => c.GetComponent<Image>()).ToArray();
        Assert.Equal(new[] { 0.784f, 0.667f, 0.667f }, covers.Select(c => c.color.a));
        Assert.Equal("PopupBtn/Language_Title_J", Play.Named("LANGUAGE").GetComponent<LanguagePopup>().titleImg.sprite.name);

        Program.Execute(new[] { "tap", "English" });
        Assert.Equal("E", GameData.Instance.language_suffix);
        popups.ClosePopup();
        Play.Run(0.1f);
        Assert.Null(Popup("LANGUAGE"));
        Assert.Equal(2, popups.GetComponentsInChildren<TORLATIA.Lang.XObject>().Length);
        popups.CloseAllPopup();
        Play.Run(0.1f);
        Assert.Empty(popups.GetComponentsInChildren<DefaultPopup>());
        Assert.Empty(popups.GetComponentsInChildren<TORLATIA.Lang.XObject>());
    }

    [Fact]
    public void ASixthPopupClosesTheTopOneFirst()
    {
        Play.Start("Chapter");
        Play.Run(1);
        PopupManager popups = Play.Find<PopupManager>();
        for (int i = 0; i < 6; i++)
        {
            popups.OpenButtonPopup(i % 2 == 0 ? 0 : 2, Play.Find<ChapterScene>());
        }
        Play.Run(0.1f);
        Assert.Equal(new[] { "BUTTON_0", "BUTTON_2", "BUTTON_0", "BUTTON_2", "BUTTON_2" },
            popups.GetComponentsInChildren<DefaultPopup>().Select(p => p.name));
    }
}
