using UnityEngine;

/// <summary>
/// Runs the chapter flow: starts, resumes, ends, leaves and resets chapters, and evaluates them
/// whenever the state has finished loading.
/// </summary>
public class CalvinorController : MonoBehaviour
{
    private static CalvinorController _THIS = null;
    /// <summary>
    /// Found or created on first use and kept across loads.
    /// </summary>
    public static CalvinorController THIS
    {
        get
        {
            if (_THIS != null)
            {
                return _THIS;
            }

            _THIS = FindObjectOfType<CalvinorController>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = nameof(CalvinorController);
                _THIS = go.AddComponent<CalvinorController>();
            }
            DontDestroyOnLoad(_THIS);
            return _THIS;
        }
    }

    /// <summary>
    /// The chapters of CalvinorChaptersConfig; one thing under two names.
    /// </summary>
    public CalvinorChaptersSO Chapters => CalvinorChaptersConfig.THIS.Config;

    bool stateLoaded = false;
    bool resuming = false;

    /// <summary>
    /// A controller placed in a scene is kept across loads too.
    /// </summary>
    public void Start()
    {
        DontDestroyOnLoad(THIS);
    }

    /// <summary>
    /// Chapters are evaluated each time the state finishes loading after a login.
    /// </summary>
    void Update()
    {
        bool loaded = CalvinorState.THIS.IsLoaded();
        if (loaded && !stateLoaded && Chapters != null)
        {
            CalvinorState.THIS.EvaluateChapters(Chapters);
        }
        stateLoaded = loaded;
    }

    /// <summary>
    /// Does nothing for a null button, a button with no chapter or a chapter that is not opened.
    /// A chapter whose last run never finished opens on its last screen and restores it there.
    /// </summary>
    public void StartChapter(CalvinorChapterButton button)
    {
        if (button == null || button.ChapterConfig == null)
        {
            return;
        }
        CalvinorState state = CalvinorState.THIS;
        CalvinorChapterSO chapter = button.ChapterConfig;
        string chapterName = chapter.ChapterName;
        if (!state.IsChapterOpened(chapterName))
        {
            return;
        }

        state.Chapter = chapter;
        string variant = AutoLogger.THIS?.variant;
        if (string.IsNullOrEmpty(variant))
        {
            variant = state.GetChapterVariant(chapterName);
        }
        state.Variant = variant;
        int puzzleIndex = state.GetChapterPuzzleIndex(chapterName);
        // Read before the chapter is marked running and unfinished below.
        bool resume = !state.IsChapterLastRunFinished(chapterName) && state.LastChapterScreen != "";

        // The next scene's SceneScript.Awake stores action index 0 for the running screen, so the
        // running screen is cleared first, or it would wipe the index a resume restores. A fresh
        // start clears the previous screen too, so Back is not offered on the first screen.
        state.AsString().SetChapterState("RunningScreen", "");
        if (!resume)
        {
            state.AsString().SetChapterState("PrevScreen", "");
        }

        CalvinorBackend.THIS.StartChapter(chapterName, variant, puzzleIndex, state.IsChapterFirstStart(chapterName, puzzleIndex), (request) =>
        {
            CalvinorState.THIS.SetStateData(request);
        });
        state.SetChapterRunning(chapterName, true);
        state.SetChapterLastRunFinished(chapterName, false);

        resuming = resume;
        SceneSwitcherController.THIS.SwitchToScene(resume ? state.LastChapterScreen : chapter.ChapterStartSceneName);
    }

    /// <summary>
    /// Called when a chapter screen activates; a resumed chapter restores its scene script there.
    /// </summary>
    public void CalvinorSceneRunning(string sceneName)
    {
        if (resuming)
        {
            resuming = false;
            SceneScript.THIS?.Restore();
        }
    }

    /// <summary>
    /// Records the finish, closes the chapter and opens sceneName. The chapters are evaluated once
    /// the reply with the finished time is merged, which online comes in a later frame.
    /// </summary>
    public void EndChapter(string sceneName)
    {
        CalvinorState state = CalvinorState.THIS;
        string chapterName = state.ChapterName;
        int puzzleIndex = state.GetChapterPuzzleIndex(chapterName);

        CalvinorBackend.THIS.EndChapter(chapterName, state.Variant, puzzleIndex, state.IsChapterFirstEnd(chapterName, puzzleIndex), (request) =>
        {
            CalvinorState.THIS.SetStateData(request);
            CalvinorState.THIS.EvaluateChapters(Chapters);
        });
        state.SetChapterLastRunFinished(chapterName, true);
        state.SetChapterFinished();

        SceneSwitcherController.THIS.SwitchToScene(sceneName);
    }

    /// <summary>
    /// Back is offered while a chapter runs and its previous screen is set and is not the running
    /// one.
    /// </summary>
    public bool ChapterScene_CanDoBack()
    {
        CalvinorState state = CalvinorState.THIS;
        if (state.ChapterName == "")
        {
            return false;
        }
        string prevScreen = state.AsString().GetChapterState("PrevScreen", "");
        return prevScreen != "" && prevScreen != state.Screen;
    }

    public void ChapterScene_DoBack()
    {
        if (ChapterScene_CanDoBack())
        {
            // With the running screen cleared, the screen reached keeps itself as PrevScreen, so it
            // offers no Back to the screen just left: Back goes one level, never forward.
            CalvinorState.THIS.AsString().SetChapterState("RunningScreen", "");
            SceneSwitcherController.THIS.SwitchToScene(CalvinorState.THIS.AsString().GetChapterState("PrevScreen", ""));
        }
    }

    /// <summary>
    /// Logs the interruption and opens the menu, whose CalvinorScreen closes the chapter.
    /// </summary>
    public void ChapterInterrupted()
    {
        CalvinorBackend.THIS.LogAction("CHAPTER INTERRUPTED", CalvinorState.THIS.ChapterName);
        SceneSwitcherController.THIS.SwitchToScene("0.05_MENU");
    }

    /// <summary>
    /// Wipes the profile, then evaluates the chapters (the first one opens) and opens the menu.
    /// </summary>
    public void Reset()
    {
        CalvinorState.THIS.RestartProfile((request) =>
        {
            CalvinorState.THIS.EvaluateChapters(Chapters);
            SceneSwitcherController.THIS.SwitchToScene("0.05_MENU");
        });
    }

    public void SubtitlesToggle()
    {
        CalvinorState.THIS.Subtitles = !CalvinorState.THIS.Subtitles;
    }
}
