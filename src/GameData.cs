/*
 * Keeps the player's progress as a chapter and stage pair plus the highest cleared chapter. It
 * loads them from LocalDataManager in Awake and writes them back whenever Clear or RollBack moves
 * them. Stage strings of the form Stage_chapter_stage are derived from the pair to pick a preload
 * scene, a loading time and background music. A sceneLoaded handler flags whether the newly loaded
 * scene repeats the previous one, and SetReStart and SetContinueStart prime that flag before the
 * next load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameData : Singleton<GameData>
{
    public string language_suffix = "";
    
    private int clearChapter;
    private int continueChapter;
    private int continueStage;
    private int continuePoint;
    private Vector3 continueLocation;
    private string prevSceneName = "";
    private string endingStr;

    private void Awake()
    {
        SetLocalData(LocalDataManager.GetClearChapter(), LocalDataManager.GetContinueStage());
        // Sets four chapters; IsCleared becomes true once Clear moves past chapter 4.
        Singleton<UserData>.Instance.SetTotalChapter(4);
        SceneManager.sceneLoaded += (scene, loadMode) =>
        {
            // Loading the same scene twice in a row, for example Game after Game, counts as a
            // continue. The first load compares against the empty initial name.
            IsContinue = scene.name == prevSceneName;
            prevSceneName = scene.name;
        };
    }

    public void SetReStart()
    {
        // An empty name never matches a scene name, so the next load does not count as a continue.
        prevSceneName = "";
    }

    public void SetContinueStart()
    {
        // Makes the next load count as a continue, provided that load is the Game scene.
        prevSceneName = Context.SCENE_GAME;
    }

    public bool IsContinue { get; private set; }

    public void SetClearChapter(int chapter)
    {
        clearChapter = chapter;
    }

    public int GetClearChapter()
    {
        return clearChapter;
    }

    public void SetContinueStage(int map, int stage)
    {
        continueChapter = map;
        continueStage = stage;
    }

    public bool IsCleared()
    {
        // This is true only after the last chapter is cleared: Clear at stage 8 of chapter 4 sets
        // the chapter to 5, and 5 > 4.
        return continueChapter > Singleton<UserData>.Instance.GetTotalChapterCnt();
    }

    public int GetContinueChapterCnt()
    {
        return continueChapter;
    }

    public string GetContinueChapter()
    {
        return "Chapter_" + continueChapter;
    }

    public string GetContinueStage()
    {
        return "Stage_" + continueChapter + "_" + continueStage;
    }

    /// <summary>
    /// The value is stored only through LocalDataManager and is not cached here.
    /// </summary>
    public void SetContinuePoint(int point)
    {
        LocalDataManager.SetContinuePoint(point);
    }

    public int GetContinuePoint()
    {
        return LocalDataManager.GetContinuePoint();
    }

    public void SetContinueLocation(Vector3 loc)
    {
        print("SetContinueLocation  " + loc.x + ", " + loc.y);

        LocalDataManager.SetContinueLoc(loc);
    }

    public Vector3 GetContinueLocation()
    {
        return LocalDataManager.GetContinueLoc();
    }

    /// <summary>
    /// Expects stage as chapter_stage, so "2_3" gives continueChapter 2 and continueStage 3. A
    /// string without an underscore makes Substring throw ArgumentOutOfRangeException, and
    /// non-numeric parts make int.Parse throw FormatException.
    /// </summary>
    public void SetLocalData(string chapter, string stage)
    {
        clearChapter = int.Parse(chapter);
        chapter = stage.Substring(0, stage.IndexOf("_"));
        stage = stage.Substring(stage.IndexOf("_") + 1);
        continueChapter = int.Parse(chapter);
        Debug.Log("continueChapter : " + continueChapter);
        continueStage = int.Parse(stage);
        Debug.Log("continueStage : " + continueStage);
    }

    public string GetPreLoading()
    {
        // A saved continue point always selects Default. Otherwise only stage 1 of chapters 1 to 4
        // preloads its own Chapter_n scene, and every other pair falls through to Default.
        if (GetContinuePoint() > 0)
        {
            return "Default";
        }

        switch (continueChapter)
        {
            case 1:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_1";
                    case 2:
                    case 3:
                        return "Default";
                }
                break;
            case 2:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_2";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        return "Default";
                }
                break;
            case 3:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_3";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        return "Default";
                }
                break;
            case 4:
                switch (continueStage)
                {
                    case 1:
                        return "Chapter_4";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        return "Default";
                }
                break;
        }

        return "Default";
    }

    public float GetPreLoadingTime()
    {
        float loadingTime = 1f;
        string continueStageName = GetContinueStage();

        // The first stages of chapters 1 to 4 get 7 seconds, but the continue point check runs
        // after this and sets the time back to 1.
        if ((continueStageName == "Stage_1_1") || (continueStageName == "Stage_2_1") ||
            (continueStageName == "Stage_3_1") || (continueStageName == "Stage_4_1"))
        {
            loadingTime = 7f;
        }

        if (GetContinuePoint() > 0)
        {
            loadingTime = 1f;
        }

        return loadingTime;
    }

    public void Clear()
    {
        // Reset on every call, so GetEnding returns a non-empty value only right after clearing
        // stage 8 of chapter 3 or 4.
        endingStr = "";

        // The last stages are 3, 5, 8 and 8 for chapters 1 to 4. Clearing a last stage moves to
        // stage 1 of the next chapter and unlocks that chapter's achievement; any other clear just
        // advances the stage. Chapter 5 matches no case and is left unchanged.
        switch (continueChapter)
        {
            case 1:
                if (continueStage == 3)
                {
                    continueChapter = 2;
                    continueStage = 1;
                    AchievementManager.TryUnlock(AchievementName.ClearChapter1);
                }
                else
                {
                    continueStage += 1;
                }
                break;
            case 2:
                if (continueStage == 5)
                {
                    continueChapter = 3;
                    continueStage = 1;
                    AchievementManager.TryUnlock(AchievementName.ClearChapter2);
                }
                else
                {
                    continueStage += 1;
                }
                break;
            case 3:
                if (continueStage == 8)
                {
                    endingStr = "Ending_3_8";
                    continueChapter = 4;
                    continueStage = 1;
                    AchievementManager.TryUnlock(AchievementName.ClearChapter3);
                }
                else
                {
                    continueStage += 1;
                }
                break;
            case 4:
                if (continueStage == 8)
                {
                    endingStr = "Ending_4_8";
                    continueChapter = 5;
                    continueStage = 1;
                    AchievementManager.TryUnlock(AchievementName.ClearChapter4);
                }
                else
                {
                    continueStage += 1;
                }
                break;
        }

        // The saved cleared chapter only ever rises: clearing 2_5 moves to 3_1, and since 3 - 1 =
        // 2 exceeds a stored 1, 2 is stored.
        if ((continueChapter - 1) > clearChapter)
        {
            SetClearChapter(continueChapter - 1);
            LocalDataManager.SetClearChapter("" + (continueChapter - 1));
        }

        // Saved in the chapter_stage form that SetLocalData parses.
        LocalDataManager.SetContinueStage(continueChapter + "_" + continueStage);
    }

    public void RollBack()
    {
        // Undoes only a chapter change made by Clear, going to the last stage of the previous
        // chapter whatever the current stage; both 3_1 and 3_4 become 2_5. Chapter 1 is left
        // unchanged, and the cleared chapter is not lowered.
        switch (continueChapter)
        {
            case 2:
                continueChapter = 1;
                continueStage = 3;
                break;
            case 3:
                continueChapter = 2;
                continueStage = 5;
                break;
            case 4:
                continueChapter = 3;
                continueStage = 8;
                break;
            case 5:
                continueChapter = 4;
                continueStage = 8;
                break;
        }

        LocalDataManager.SetContinueStage(continueChapter + "_" + continueStage);
    }

    public string GetEnding()
    {
        return endingStr;
    }

    
    public string GetBGMName(string scene)
	{
        string bgmName = "";

        switch(scene)
		{
            case Context.SCENE_TITLE:
                // Random.Range with integers excludes the upper bound, so this picks theme 1, 2 or
                // 3.
                int rnd = Random.Range(1, 4);
                bgmName = "BGM_MainTheme_" + rnd;
                break;
            case Context.SCENE_GAME:
                // Stages not listed here, and scenes other than Title, Game and Ending, return an
                // empty name.
                switch (GetContinueStage())
                {
                    case "Stage_2_2":
                    case "Stage_1_2":
                    case "Stage_1_1":
                    case "Stage_2_1":
                    case "Stage_4_8":
                    case "Stage_4_7":
                        bgmName = "BGM_Forest";
                        break;
                    case "Stage_1_3":
                    case "Stage_4_2":
                    case "Stage_4_1":
                        bgmName = "BGM_Home";
                        break;
                    case "Stage_2_3":
                        bgmName = "BGM_Cabin";
                        break;
                    case "Stage_2_4":
                    case "Stage_2_5":
                        bgmName = "BGM_Cemetery";
                        break;
                    case "Stage_3_3":
                    case "Stage_3_1":
                    case "Stage_3_8":
                    case "Stage_4_5":
                    case "Stage_4_3":
                        bgmName = "BGM_Town";
                        break;
                    case "Stage_4_4":
                    case "Stage_3_2":
                        bgmName = "BGM_ShoppingMall";
                        break;
                    case "Stage_3_4":
                    case "Stage_3_5":
                        bgmName = "BGM_Hospital";
                        break;
                    case "Stage_3_6":
                        bgmName = "BGM_Subway";
                        break;
                    case "Stage_3_7":
                    case "Stage_4_6":
                        bgmName = "BGM_Valley";
                        break;
                }
                break;
            case "Ending":
                bgmName = "BGM_MainTheme_1";
                break; 
        }

        return bgmName; 
    }
}
