/*
 * Drives the example game through Play and Game to check its scene flow. Each test starts from
 * Play.New or Play.InMenu, acts through game.Run commands such as "click Name", and advances
 * simulated time with game.Wait. It then checks the scene, the CalvinorState singleton, UI
 * components and Play.Log. Saved state is also read back from PlayerPrefs.json in Play.DataDir, to
 * show what reached disk. PassIntro and ToMood are shared routes into chapter 1, and their fixed
 * waits are what the scenes' fades and scripts need under simulated time.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's flow through the example's scenes: login, the chapter menu and its progress rules,
/// chapter navigation, the profile reset, the mood scale and the subtitles button.
/// </summary>
public class FlowTests
{
    /// <summary>
    /// Re-read from CalvinorState.THIS on every use, so after Play.Restart it refers to the new
    /// run's state.
    /// </summary>
    static CalvinorState State => CalvinorState.THIS;

    /// <summary>
    /// True when the named object's Button accepts clicks; the menu disables the buttons of
    /// chapters that are not opened.
    /// </summary>
    static bool Usable(string name) => Play.Find(name).GetComponent<Button>().interactable;

    /// <summary>
    /// Reads the whole prefs file on each access, so a check sees what is on disk at that moment.
    /// </summary>
    static string PlayerPrefsFile => File.ReadAllText(Path.Combine(Play.DataDir, "PlayerPrefs.json"));

    /// <summary>
    /// Chapter 1's intro, from its start to the quiz. Its script waits 200 ms of wall-clock time
    /// (SAWaitTimeMS), so that part runs in the host's real-time mode.
    /// </summary>
    static void PassIntro(Game game)
    {
        // Three seconds bring the intro to its Next button. The click starts the 200 ms wait, and
        // 0.3 s of real time covers it with margin. Simulated time then resumes, and 2 s more
        // brings in the quiz.
        game.Wait(3);
        game.Run("click Next");
        game.RealTime = true;
        game.Wait(0.3f);
        game.RealTime = false;
        game.Wait(2);
        Assert.Equal("1.02_QUIZ", Play.Scene);
    }

    /// <summary>From the menu through chapter 1's intro and quiz to its mood screen.</summary>
    static Game ToMood()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        PassIntro(game);
        // Six seconds for the quiz to become answerable. Run returns "" only when the click found
        // a usable button, so the assertion proves Visuals was clickable.
        game.Wait(6);
        Assert.Equal("", game.Run("click Visuals"));
        game.Run("click Next");
        game.Wait(1.5f);
        Assert.Equal("1.03_MOOD", Play.Scene);
        return game;
    }

    [Fact]
    public void Job01_LoginFadesIntoTheMenuWithOnlyTheFirstChapterUsable()
    {
        var game = Play.New();
        game.Run("type User alice");
        game.Run("click Login");
        // The login screen fades out before the menu loads, and the menu fades in from black.
        Assert.Equal("0.01_LOGIN", Play.Scene);
        // Right after the click, the black overlay is part-way through its fade, with alpha
        // between 0.01 and 0.99. After 0.5 s the menu is loaded but still mostly black, and one
        // second later it is fully clear.
        Assert.InRange(Play.Find("Black").GetComponent<Image>().color.a, 0.01f, 0.99f);
        game.Wait(0.5f);
        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.True(Play.Find("Black").GetComponent<Image>().color.a > 0.5f);
        game.Wait(1);
        Assert.Equal(0f, Play.Find("Black").GetComponent<Image>().color.a);

        // A new profile has only chapter 1 open.
        Assert.True(Usable("Chapter1"));
        Assert.False(Usable("Chapter2"));
    }

    [Fact]
    public void Job01_LogInAndRestartWipesTheProfile()
    {
        var game = Play.InMenu();
        State.AsString().SetGlobalState("Marker", "kept");
        game.StartChapter(1);
        // Starting the chapter saves, and the marker appears in the prefs file as key=value.
        Assert.Contains("Marker=kept", PlayerPrefsFile);

        game = Play.Restart();
        game.Run("type User alice");
        // LoginRestart logs in and wipes the profile. The marker is then gone from both memory and
        // disk, and chapter 2 is closed again.
        game.Run("click LoginRestart");
        game.Wait(1.5f);

        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.Equal("", State.AsString().GetGlobalState("Marker"));
        Assert.DoesNotContain("Marker=kept", PlayerPrefsFile);
        Assert.False(State.IsChapterOpened("CH2"));
        Assert.True(Usable("Chapter1"));
    }

    [Fact]
    public void Job03_SelectingOutlinesAChapterAndOnlyAnOpenedOneStartsAndRecordsItsStart()
    {
        var game = Play.InMenu();
        var chapter1 = Play.Find("Chapter1");
        var chapter2 = Play.Find("Chapter2");
        game.Run("click Chapter1");
        Assert.True(chapter1.transform.Find("Outline").gameObject.activeSelf);

        // A closed chapter's button, even when its handler is reached, starts nothing.
        chapter2.GetComponent<CalvinorChapterButton>().Clicked();
        Assert.False(chapter1.transform.Find("Outline").gameObject.activeSelf);
        Assert.True(chapter2.transform.Find("Outline").gameObject.activeSelf);
        CalvinorController.THIS.StartChapter(chapter2.GetComponent<CalvinorChapterButton>());
        CalvinorController.THIS.StartChapter(null);
        game.Wait(1.5f);
        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.Equal("", State.ChapterName);

        game.StartChapter(1);
        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.Equal("CH1", State.ChapterName);
        Assert.True(State.IsChapterRunning("CH1"));
        // A successful start writes round 0's first start time and saves it to disk.
        Assert.NotEqual(0, State.GetTimeSecs("CH1.0.first.start_time"));
        Assert.Contains("CH1.0.first.start_time=", PlayerPrefsFile);
    }

    [Fact]
    public void Job03_PuzzlePiecesShowTheRoundsPieceEmptyUntilFinishedAndHideLaterOnes()
    {
        var game = Play.InMenu();
        var pieces = Play.Find("Chapter1").GetComponentInChildren<CalvinorPuzzlePieces>();
        // Round 0 is unfinished, so the first slot shows the empty piece and the later slots are
        // disabled.
        Assert.Same(pieces.emptyPuzzlePiece, pieces.puzzlePieces[0].sprite);
        Assert.False(pieces.puzzlePieces[1].enabled);
        Assert.False(pieces.puzzlePieces[2].enabled);

        // Round 1, its piece finished: earlier and current pieces shown, the last hidden.
        State.SetChapterPuzzleIndex("CH1", 1);
        // The finish time uses the stored yyyy-MM-dd HH-mm-ss form. The menu is reloaded because
        // the pieces are set when it is built.
        State.AsString().SetGlobalState("CH1.1.first.finished_time", DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"));
        SceneManager.LoadScene("0.05_MENU");
        game.Wait(0.1f);
        pieces = Play.Find("Chapter1").GetComponentInChildren<CalvinorPuzzlePieces>();
        Assert.NotSame(pieces.emptyPuzzlePiece, pieces.puzzlePieces[0].sprite);
        Assert.NotSame(pieces.emptyPuzzlePiece, pieces.puzzlePieces[1].sprite);
        Assert.True(pieces.puzzlePieces[1].enabled);
        Assert.False(pieces.puzzlePieces[2].enabled);
    }

    [Fact]
    public void Job03_EvaluateChaptersOpensTheNextChapterAndAdvancesRoundsOnlyADayAfterAllAreFinished()
    {
        Play.InMenu();
        var chapters = CalvinorController.THIS.Chapters;
        // Two stamps a day apart in the stored finish format; only "yesterday" meets the one-day
        // rule.
        string today = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
        string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH-mm-ss");

        State.AsString().SetGlobalState("CH1.0.first.finished_time", today);
        // Finishing round 0 of CH1 opens CH2.
        State.EvaluateChapters(chapters);
        Assert.True(State.IsChapterOpened("CH2"));

        // All finished, but today: the round stays.
        State.AsString().SetGlobalState("CH2.0.first.finished_time", today);
        State.EvaluateChapters(chapters);
        Assert.Equal(0, State.GetChapterPuzzleIndex("CH1"));

        State.AsString().SetGlobalState("CH1.0.first.finished_time", yesterday);
        State.AsString().SetGlobalState("CH2.0.first.finished_time", yesterday);
        // Both chapters finished yesterday, so both move to round 1. CH1 is open, CH2 is closed,
        // and the variant is still a.
        State.EvaluateChapters(chapters);
        Assert.Equal(1, State.GetChapterPuzzleIndex("CH1"));
        Assert.Equal(1, State.GetChapterPuzzleIndex("CH2"));
        Assert.Equal("a", State.GetChapterVariant("CH2"));
        Assert.True(State.IsChapterOpened("CH1"));
        Assert.False(State.IsChapterOpened("CH2"));
        Assert.Contains("[AT=ROUND ADVANCE]", Play.Log);

        // Past rounds 2 and 1 mixed: neither rounds nor variants advance.
        State.SetChapterPuzzleIndex("CH1", 2);
        State.AsString().SetGlobalState("CH1.2.first.finished_time", yesterday);
        State.AsString().SetGlobalState("CH2.1.first.finished_time", yesterday);
        // CH1 is at round 2 and CH2 at round 1. Because the rounds differ, CH2 stays at 1.
        State.EvaluateChapters(chapters);
        Assert.Equal(1, State.GetChapterPuzzleIndex("CH2"));

        // From round 2 on, all finished a day ago: the variants advance and the chapters restart.
        State.SetChapterPuzzleIndex("CH2", 2);
        State.AsString().SetGlobalState("CH2.2.first.finished_time", yesterday);
        // Both chapters are at round 2 with their round-2 finish times yesterday. Evaluation moves
        // the variant from a to b, resets CH2 to round 0, and leaves only CH1 open.
        State.EvaluateChapters(chapters);
        Assert.Equal("b", State.GetChapterVariant("CH1"));
        Assert.Equal("b", State.GetChapterVariant("CH2"));
        Assert.Equal(0, State.GetChapterPuzzleIndex("CH2"));
        Assert.True(State.IsChapterOpened("CH1"));
        Assert.False(State.IsChapterOpened("CH2"));
        Assert.Contains("[AT=VARIANT ADVANCE]", Play.Log);
    }

    [Fact]
    public void Job12_BackGoesToThePreviousScreenAndIsNotOfferedOnTheFirst()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        // The first screen of a chapter offers no Back button.
        Assert.Null(Play.Find("Back"));
        PassIntro(game);
        // Moving on to the quiz stores the previous screen as chapter state, and Back returns to
        // it.
        Assert.Equal("1.01_INTRO", State.AsString().GetChapterState("PrevScreen"));

        game.Run("click Back");
        game.Wait(1.5f);
        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.Contains("[AT=BACK]", Play.Log);
        Assert.Null(Play.Find("Back")); // one level only: no Back forward to the quiz
    }

    [Fact]
    public void Job12_CloseReturnsToTheMenuWithTheChapterNoLongerRunning()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        game.Run("click Close");
        game.Wait(1.5f);

        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.Equal("", State.ChapterName);
        Assert.False(State.IsChapterRunning("CH1"));
        // Close counts as an interrupted run: the chapter is no longer running, yet its last run
        // reports finished.
        Assert.True(State.IsChapterLastRunFinished("CH1"));
        Assert.Contains("[AT=CHAPTER INTERRUPTED]", Play.Log);
    }

    [Fact]
    public void Job10_AChosenSmileyReleasesTheWaitAndTheMoodIsLogged()
    {
        var game = ToMood();
        game.Wait(2);
        // While the script waits on SAWaitSmileSelected there is no Next button. Choosing a smiley
        // brings it, and Next logs the chosen number.
        Assert.Null(Play.Find("Next"));
        Assert.IsType<SAWaitSmileSelected>(SceneScript.THIS.Action);

        game.Run("click Smile2");
        Assert.NotNull(Play.Find("Next"));
        game.Run("click Next");
        Assert.Contains("[AT=MOOD]: mood rating 2", Play.Log);
    }

    [Fact]
    public void Job12_EndOfChapterRecordsTheFinishOpensTheNextChapterAndGoesToTheMenu()
    {
        var game = ToMood();
        // Choosing Smile3 and then Next runs the script to its end. The first finish of round 0 is
        // recorded, the chapter counts as finished, and the rebuilt menu has chapter 2 usable.
        game.Run("click Smile3");
        game.Run("click Next");
        game.Wait(1.5f);

        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.NotEqual(0, State.GetFirstFinishedTimeSecs("CH1", 0));
        Assert.True(State.IsChapterFinished("CH1"));
        Assert.Equal("", State.ChapterName);
        Assert.True(Usable("Chapter2"));
    }

    [Fact]
    public void Job13_ResetAsksToConfirmYesWipesTheStateNoLeavesIt()
    {
        var game = Play.InMenu();
        State.AsString().SetGlobalState("Marker", "kept");
        game.Run("click Reset");
        Assert.NotNull(Play.Find("Dialog"));
        Assert.Equal("Opravdu chcete resetovat profil?", Play.Find("Dialog").transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Ano", Play.Find("Yes").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Ne", Play.Find("No").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // The open dialog pauses the scene script. No closes it, resumes the script and leaves the
        // state untouched.
        Assert.Equal(SceneScriptState.RUNNING_PAUSED, SceneScript.THIS.State);

        game.Run("click No");
        Assert.Null(Play.Find("Dialog"));
        Assert.Equal(SceneScriptState.RUNNING, SceneScript.THIS.State);
        Assert.Equal("kept", State.AsString().GetGlobalState("Marker"));

        game.Run("click Reset");
        // Yes wipes the state, reloads the menu and logs RESET STATE.
        game.Run("click Yes");
        game.Wait(1.5f);
        Assert.Equal("0.05_MENU", Play.Scene);
        Assert.Equal("", State.AsString().GetGlobalState("Marker"));
        Assert.True(Usable("Chapter1"));
        Assert.Contains("[AT=RESET STATE]", Play.Log);
    }

    [Fact]
    public void Job07_SubtitlesButtonFlipsTheSettingHidesTheHolderAndIsRemembered()
    {
        var game = Play.InMenu();
        Assert.True(State.Subtitles);
        Assert.NotNull(Play.Find("Subtitles"));
        // The button flips State.Subtitles, removes the Subtitles holder at once, and writes a log
        // message.
        game.Run("click SubtitlesButton");
        Assert.False(State.Subtitles);
        Assert.Null(Play.Find("Subtitles"));
        Assert.Contains("titulky vypnuty", Play.Log);

        // The setting carries into the chapter and, after a restart and login, is read back from
        // saved state.
        game.StartChapter(1);
        Assert.Null(Play.Find("Subtitles"));
        game = Play.Restart();
        game.Run("type User alice");
        game.Run("click Login");
        game.Wait(1.5f);
        Assert.False(State.Subtitles);
        Assert.Null(Play.Find("Subtitles"));
    }
}
