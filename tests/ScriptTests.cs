using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene script (job 5) and screen variants (job 4), played through chapter 1's 1.01_INTRO:
/// show Picture, repeat point, play the 2 s intro sound, wait for it, log "intro heard", wait for Next,
/// set IntroSeen=yes, if IntroSeen=yes go to 9 (over showing "Secret"), wait 200 ms, hide Picture, next scene.
/// </summary>
public class ScriptTests
{
    static AudioSource Voice => Play.Find("Voice").GetComponent<AudioSource>();

    static int Heard => Regex.Matches(Play.Log, "intro heard").Count;

    static bool Shown(string name) => UFind.FirstAll(name).activeSelf;

    [Fact]
    public void Job05_IntroRunsItsActionsInOrderAndGoesOnToTheQuiz()
    {
        var game = Play.InMenu();
        game.StartChapter(1);

        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.True(Shown("Picture"));
        Assert.True(Voice.isPlaying);
        Assert.Equal(0, Heard);
        game.Run("key Space"); // ignored: the script waits for the sound, not for Next

        game.Wait(2.5f);
        Assert.False(Voice.isPlaying);
        Assert.Equal(1, Heard);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);
        game.Wait(2);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);

        game.Run("key Space");
        Assert.Equal("yes", CalvinorState.THIS.GetGlobalState("IntroSeen"));
        Assert.IsType<SAWaitTimeMS>(SceneScript.THIS.Action);
        Assert.True(Shown("Picture"));
        Assert.False(Shown("Secret"));

        // The wait counts real milliseconds, not frames: over after 250 ms and one frame. A jump to
        // an invalid index in between is refused and does not start the wait again.
        Thread.Sleep(150);
        SceneScript.THIS.GoToAndStart(-1);
        Thread.Sleep(100);
        game.Wait(Game.FrameTime);
        Assert.IsNotType<SAWaitTimeMS>(SceneScript.THIS.Action);
        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.False(Shown("Secret"));

        game.Wait(2);
        Assert.Equal("1.02_QUIZ", Play.Scene);
    }

    [Fact]
    public void Job05_PauseHoldsTheScriptAndRepeatGoesBackToTheRepeatPoint()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        Assert.True(Voice.isPlaying);

        SceneScript.THIS.Pause();
        float pausedAt = Voice.time;
        game.Run("click Repeat"); // ignored while paused
        game.Wait(4);
        Assert.False(Voice.isPlaying);
        Assert.Equal(pausedAt, Voice.time);
        Assert.IsType<SAWaitSoundFinish>(SceneScript.THIS.Action);
        Assert.Equal(0, Heard);

        SceneScript.THIS.Resume();
        game.Wait(Game.FrameTime);
        Assert.True(Voice.isPlaying);
        Assert.True(Voice.time > pausedAt);
        game.Wait(2.5f);
        Assert.Equal(1, Heard);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);

        // Repeat runs on from the repeat point: the sound again, the picture is not faded in anew.
        game.Run("click Repeat");
        Assert.True(Voice.isPlaying);
        Assert.True(Voice.time < 0.1f);
        Assert.IsType<SAWaitSoundFinish>(SceneScript.THIS.Action);
        Assert.Equal(1f, Play.Find("Picture").GetComponent<CanvasGroup>().alpha);
        game.Wait(2.5f);
        Assert.Equal(2, Heard);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);

        // The if-goto not taken: the action after it runs and shows Secret.
        ((SAIfGoto)SceneScript.THIS.Actions[7]).Metadata.value = "no";
        game.Run("click Next");
        Assert.IsType<SAWaitTimeMS>(SceneScript.THIS.Action);
        Assert.True(Shown("Secret"));

        // An if-goto past the last action, or a jump there, finishes the script without an error.
        game.Run("click Repeat");
        game.Wait(2.5f);
        var ifGoto = (SAIfGoto)SceneScript.THIS.Actions[7];
        ifGoto.Metadata.value = "yes";
        ifGoto.Metadata.actionIndex = SceneScript.THIS.Actions.Length;
        Assert.DoesNotContain("Exception", Play.Printed(() => game.Run("click Next")));
        Assert.Equal(SceneScriptState.FINISHED, SceneScript.THIS.State);
        SceneScript.THIS.GoToAndStart(SceneScript.THIS.Actions.Length);
        Assert.Equal(SceneScriptState.FINISHED, SceneScript.THIS.State);
    }

    [Fact]
    public void Job05_AChapterLeftByQuittingRestoresItsSavedAction()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        game.Wait(2.5f);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);
        Assert.Equal(1, Heard);

        game = Play.Restart();
        game.Run("type User alice");
        game.Run("click Login");
        game.Wait(1.5f);
        game.StartChapter(1);

        // Actions before the saved one are fast-forwarded: the picture is shown, nothing replays.
        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.IsType<SAWaitNext>(SceneScript.THIS.Action);
        Assert.True(Shown("Picture"));
        Assert.False(Voice.isPlaying);
        Assert.Equal(1, Heard);
        game.Run("key Space");
        Assert.IsType<SAWaitTimeMS>(SceneScript.THIS.Action);
    }

    [Fact]
    public void Job05_DebugSkipReachesTheNextSceneWithoutRunningTheSkippedActions()
    {
        var game = Play.InMenu();
        game.StartChapter(1);

        CalvinorScreen.THIS_SCENE.DEBUG_SKIP = true;
        game.Wait(Game.FrameTime * 2);
        Assert.False(Voice.isPlaying);
        game.Wait(1.5f);

        Assert.Equal("1.02_QUIZ", Play.Scene);
        // The skipped actions never ran.
        Assert.Equal(0, Heard);
        Assert.NotEqual("yes", CalvinorState.THIS.GetGlobalState("IntroSeen"));
    }

    [Fact]
    public void Job04_ScreenShowsTheObjectsOfItsVariantAndHidesThemForAnUnknownOne()
    {
        var game = Play.InMenu();
        CalvinorState.THIS.AsString().SetGlobalState("ForcedVariant", "b");
        game.StartChapter(1);
        Assert.Equal("1.01_INTRO", CalvinorState.THIS.Screen);
        Assert.True(Shown("Variant-b"));
        Assert.False(Shown("Variant-a"));

        game.Run("click Close");
        game.Wait(1.5f);
        CalvinorState.THIS.AsString().SetGlobalState("ForcedVariant", "c");
        game.StartChapter(1);
        Assert.Equal("1.01_INTRO", Play.Scene);
        Assert.False(Shown("Variant-b"));
        Assert.False(Shown("Variant-a"));
    }
}
