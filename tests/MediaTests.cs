/*
 * Checks the script-driven media of the example: sound, animation, blur, fades, subtitles, both
 * quiz screens and the puzzle fill. Tests step simulated time one frame at a time through WaitFor
 * and FramesPlaying. They count the frames in which a sound or timeline plays, which tolerates a
 * loop being off for a frame when it restarts. Scenes are reached through InAnim, StartAnim or the
 * scene script's debug skip. Some tests index into SceneScript.THIS.Actions, so they rely on the
 * order of actions in the example scenes' scripts.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MediaTests
{
    /// <summary>
    /// One frame of simulated time; every stepping loop here moves in this unit.
    /// </summary>
    const float Frame = Game.FrameTime;

    static void WaitFor(Game game, Func<bool> done, float seconds = 10)
    {
        // done is checked before each frame, so a condition that already holds costs no time. The
        // test fails with "waited in vain" once about seconds (10 by default) of simulated time
        // have passed.
        for (float t = 0; !done(); t += Frame)
        {
            Assert.True(t < seconds, "waited in vain");
            game.Wait(Frame);
        }
    }

    /// <summary>
    /// Throws when the holder has been removed, because Play.Find then yields null.
    /// </summary>
    static string Subtitles => Play.Find("Subtitles Text Holder").GetComponent<TextMeshProUGUI>().text;

    static AudioSource Sound(string name) => Play.Find(name).GetComponent<AudioSource>();

    /// <summary>
    /// Yields null while the named object does not exist.
    /// </summary>
    static PlayableDirector Director(string name) => Play.Find(name)?.GetComponent<PlayableDirector>();

    /// <summary>
    /// Transform.Find also returns inactive children, so activeSelf can be checked while the blur
    /// is hidden.
    /// </summary>
    static GameObject BlurObject => Play.Find("Canvas").transform.Find("Blur Image").gameObject;

    static float BlurSize => BlurObject.GetComponent<CalvinorBlurImage>().GetBlurSize();

    /// <summary>Frames out of the next `seconds` in which `playing` holds (a loop restarts a frame after it ends).</summary>
    static int FramesPlaying(Game game, float seconds, Func<bool> playing)
    {
        int count = 0;
        // The 0.0001 margin stops float accumulation from adding an extra step, since summing
        // Frame repeatedly can land just below seconds.
        for (float t = 0; t < seconds - 0.0001f; t += Frame)
        {
            game.Wait(Frame);
            count += playing() ? 1 : 0;
        }
        return count;
    }

    /// <summary>From the menu: selects chapter 2 and starts it, until its animation plays.</summary>
    static void StartAnim(Game game)
    {
        game.Run("click Chapter2");
        game.Run("click Next");
        // Waits until the scene is loaded and the Anim director reports Playing.
        WaitFor(game, () => Play.Scene == "2.01_ANIM" && Director("Anim").state == PlayState.Playing);
    }

    /// <summary>Chapter 2 opened (the menu reads it when it is built), started and its animation playing.</summary>
    static Game InAnim()
    {
        var game = Play.InMenu();
        CalvinorState.THIS.SetChapterOpened("CH2", true);
        // The menu is reloaded after CH2 is opened, so its Chapter2 button becomes usable.
        SceneManager.LoadScene(Scenes.Menu);
        game.Wait(1.5f);
        StartAnim(game);
        return game;
    }

    /// <summary>Uses the scene script's debug skip to its last action (SANextScene or SAEndChapter).</summary>
    static void Skip(Game game, string toScene)
    {
        // With DEBUG_SKIP set, the script runs to its last action, which changes the scene. The
        // extra frame gives the new scene a frame before the caller looks up its objects.
        SceneScript.THIS.DEBUG_SKIP = true;
        WaitFor(game, () => Play.Scene == toScene);
        game.Wait(Frame);
    }

    /// <summary>Whether one of 100 shuffles trades the first two slots' answers and keeps the third's.</summary>
    static bool TradesTheFirstTwo(CalvinorQuizButton[] slots, Action show)
    {
        for (int i = 0; i < 100; i++)
        {
            // Each try compares the new order with the order just before that show() call, not
            // with the first order. A hit needs slots 0 and 1 swapped and slot 2 unchanged.
            var before = slots.Select(b => b.LogOption).ToArray();
            show();
            if (slots[0].LogOption == before[1] && slots[1].LogOption == before[0] && slots[2].LogOption == before[2])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>2.01_ANIM's SAWaitTime counts wall-clock time, which frames run without sleeping do not spend: held, then ended.</summary>
    static void WallClockWait(float seconds) => ((SAWaitTime)SceneScript.THIS.Actions[4]).Metadata.time = seconds;

    [Fact]
    public void Job06_AnimScreenLoopsMusicBlursAfterTheAnimationAndLoopsAnimationUntilNext()
    {
        var game = InAnim();
        WallClockWait(3600);
        var music = Sound("Music");
        Assert.Equal("music", music.clip.name);
        Assert.True(FramesPlaying(game, 1.5f, () => music.isPlaying) >= 43); // the 1 s music goes on

        // A sound that Pause paused (not the action's own) goes on from its paused time on Resume.
        WaitFor(game, () => music.time > 0.3f && music.time < 0.6f);
        SceneScript.THIS.Pause();
        float pausedAt = music.time;
        game.Wait(1);
        Assert.Equal(pausedAt, music.time);
        SceneScript.THIS.Resume();
        game.Wait(Frame);
        Assert.InRange(music.time, pausedAt + 0.01f, pausedAt + 0.1f);

        // When the Anim timeline stops, the blur object turns on. After 1.1 s the blur reaches the
        // configured strength, and the script has set AnimFinished to the string "true".
        WaitFor(game, () => Director("Anim").state != PlayState.Playing);
        game.Wait(Frame);
        Assert.True(BlurObject.activeSelf);
        game.Wait(1.1f);
        Assert.Equal(CalvinorBlurConfig.THIS.Blur, BlurSize);
        Assert.Equal("true", CalvinorState.THIS.GetGlobalState("AnimFinished"));

        // Ending the wait lets the next action stop the music. Zero playing frames over 1.2 s,
        // which is longer than the 1 s clip, shows that no loop restart follows. The blur is also
        // removed, down to size 0.
        WallClockWait(0);
        game.Wait(Frame);
        Assert.Equal(0, FramesPlaying(game, 1.2f, () => music.isPlaying)); // stopped, loop and all
        Assert.False(BlurObject.activeSelf);
        Assert.Equal(0f, BlurSize);

        // LoopAnim repeats until Next. Next then logs "after the animation", stops the loop for
        // good and brings the blur back at the configured size.
        var loop = Director("LoopAnim");
        Assert.True(FramesPlaying(game, 2.5f, () => loop.state == PlayState.Playing) >= 70); // the 1 s animation loops
        game.Run("click Next");
        Assert.Contains("after the animation", Play.Log);
        Assert.Equal(0, FramesPlaying(game, 1.5f, () => loop.state == PlayState.Playing));
        Assert.True(BlurObject.activeSelf);
        Assert.Equal(CalvinorBlurConfig.THIS.Blur, BlurSize);

        // The second Next moves on to 2.02_MULTI.
        game.Run("click Next");
        WaitFor(game, () => Play.Scene == "2.02_MULTI");
    }

    [Fact]
    public void Job06_RevertTakesOffTheBlurAfterAnAnimationAndPlaysAStoppedLoopOnFromWhereItStopped()
    {
        var game = InAnim();
        WallClockWait(3600);
        // Index 4 is the wall-clock wait, which is reached after the animation ends. After 1.1 s
        // more the blur is on.
        WaitFor(game, () => SceneScript.THIS.ActionIndex == 4);
        game.Wait(1.1f);
        Assert.True(BlurObject.activeSelf);
        SceneScript.THIS.Actions[1].Revert(); // SAPlayAnimation with BlurAfterEnd
        game.Wait(Frame);
        Assert.False(BlurObject.activeSelf);

        WallClockWait(0);
        // Past index 5, the SAStopSound has run and recorded where it stopped the music. Its
        // Revert restarts the music at exactly that time, and the music loops again.
        WaitFor(game, () => SceneScript.THIS.ActionIndex > 5);
        var music = Sound("Music");
        var stop = (SAStopSound)SceneScript.THIS.Actions[5];
        Assert.False(music.isPlaying);
        Assert.True(stop.stoppedAtTime > 0);
        stop.Revert();
        Assert.True(music.isPlaying);
        Assert.Equal(stop.stoppedAtTime, music.time);
        Assert.True(FramesPlaying(game, 1.5f, () => music.isPlaying) >= 43); // looping again
    }

    [Fact]
    public void Job06_HideBlurFollowsHideTimeHidingASpriteFollowsFadeOutTimeAndIsRevertedAndASoundWaitWithoutTargetEnds()
    {
        var game = Play.New();
        // The config is changed before the scene is built: the blur hides over 0.5 s, and objects
        // fade out over 1 s.
        var blurConfig = CalvinorBlurConfig.THIS.Config;
        blurConfig.HideTime = 0.5f;
        blurConfig.ShowTime = 1f;
        CalvinorFadeConfig.THIS.Config.ObjectFadeInTime = 0.2f;
        CalvinorFadeConfig.THIS.Config.ObjectFadeOutTime = 1f;
        GameObject blur = null;
        SpriteRenderer sprite = null;
        // A scene built in code holds a blur image at size 1.2 and a sprite. Its script hides the
        // blur, fades the sprite out, then waits on a sound with no target.
        EngineHost.RegisterScene("FADES", () =>
        {
            blur = new GameObject("Blur Image");
            blur.AddComponent<Image>();
            blur.AddComponent<CalvinorBlurImage>().SetBlurSize(1.2f);
            sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            new GameObject("SceneScript").AddComponent<SceneScript>().script = new[]
            {
                new ScriptActionConfig { action = ScriptActionEnum.SAHideBlur, Target = blur, Metadata = "{}" },
                new ScriptActionConfig { action = ScriptActionEnum.SAHide, Target = sprite.gameObject, Metadata = "{\"FadeOut\":true}" },
                new ScriptActionConfig { action = ScriptActionEnum.SAWaitSoundFinish },
            };
        });
        SceneManager.LoadScene("FADES");
        game.Wait(Frame);

        game.Wait(Frame); // the first frame of the hide-blur
        // One frame into the 0.5 s hide, the size has dropped only a little from 1.2, so the blur
        // shrinks over time rather than at once.
        Assert.InRange(blur.GetComponent<CalvinorBlurImage>().GetBlurSize(), 1.1f, 1.15f);
        game.Wait(0.5f);
        Assert.False(blur.activeSelf);
        Assert.Equal(0f, blur.GetComponent<CalvinorBlurImage>().GetBlurSize());

        game.Wait(0.5f); // half of the sprite's fade out
        Assert.InRange(sprite.color.a, 0.3f, 0.7f);
        game.Wait(0.6f);
        Assert.Equal(0f, sprite.color.a);
        // The sound wait has no target, so it ends on its own and the whole script reaches
        // FINISHED.
        Assert.Equal(SceneScriptState.FINISHED, SceneScript.THIS.State);

        // Reverted halfway through its fade, the sprite is shown again and stays so.
        var hide = SceneScript.THIS.Actions[1];
        // The hide is started again by hand and reverted halfway through its 1 s fade. Alpha
        // returns to 1 and stays there after the point where the fade would have ended.
        hide.Start();
        game.Wait(0.5f);
        hide.Revert();
        game.Wait(0.6f);
        Assert.Equal(1f, sprite.color.a);
    }

    [Fact]
    public void Job07_SubtitlesFollowTheSoundAndTheAnimationAndClearAtTheEnd()
    {
        var game = Play.InMenu();
        // CH2 is opened only in state; the menu picks it up when it is loaded again after Close,
        // before StartAnim clicks Chapter2.
        CalvinorState.THIS.SetChapterOpened("CH2", true);
        game.Run("click Chapter1");
        game.Run("click Next");
        WaitFor(game, () => Play.Find("Voice")?.GetComponent<AudioSource>().isPlaying == true);
        // Times are counted from when the Voice source starts playing. At 0.5 s the first line
        // shows, at 1.5 s the second, and at 2.5 s the holder is empty again.
        game.Wait(0.5f);
        Assert.Equal("Welcome to chapter one.", Subtitles);
        game.Wait(1f);
        Assert.Equal("Listen carefully.", Subtitles);
        game.Wait(1f);
        Assert.Equal("", Subtitles);

        game.Run("click Close");
        WaitFor(game, () => Play.Scene == Scenes.Menu);
        game.Wait(1.5f);
        StartAnim(game);
        // The animation's subtitles follow the same timing, counted from when its director starts
        // playing.
        game.Wait(0.5f);
        Assert.Equal("The story begins.", Subtitles);
        game.Wait(1f);
        Assert.Equal("And goes on.", Subtitles);
        game.Wait(1f);
        Assert.Equal("", Subtitles);
    }

    [Fact]
    public void Job08_QuizRevealsAnswersOneByOneTakesOneLogsItAndRepeatsTheQuestion()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        Skip(game, "1.02_QUIZ");
        var quiz = UnityEngine.Object.FindObjectOfType<QuizController>();
        WaitFor(game, () => quiz.Audio.isPlaying && quiz.Audio.clip.name == "question");
        // The answers start hidden while the question plays. The third answer's Button, found with
        // includeInactive set, already has SelectedColor as its pressed colour.
        Assert.DoesNotContain(quiz.QuizButtons, b => b.gameObject.activeSelf);
        Assert.Equal(quiz.SelectedColor, quiz.QuizButtons[2].GetComponentInChildren<Button>(true).colors.pressedColor); // set on the hidden answers too

        // After 1.5 s only the first answer is shown. A click on it through Run finds no usable
        // button, and calling Clicked directly selects nothing.
        game.Wait(1.5f);
        Assert.Single(quiz.QuizButtons, b => b.gameObject.activeSelf);
        var first = quiz.QuizButtons[0];
        Assert.Equal(first.name + ": no usable button\n", game.Run("click " + first.name));
        first.Clicked(); // a click that reached the quiz too early
        Assert.Null(quiz.Selected);
        // 1.25 s more shows the second answer.
        game.Wait(1.25f);
        Assert.Equal(2, quiz.QuizButtons.Count(b => b.gameObject.activeSelf));

        WaitFor(game, () => quiz.AppearedCompletely);
        var wrong = quiz.QuizButtons.First(b => !b.CorrectAnswer);
        var right = quiz.QuizButtons.First(b => b.CorrectAnswer);
        // A wrong click, then a right one: the later click replaces both the selection and the
        // overlay. The script logged the first chosen answer, and LogAnswer logs the current one.
        game.Run("click " + wrong.name);
        game.Run("click " + right.name);
        Assert.Same(right, quiz.Selected);
        Assert.False(wrong.selectedOverlay.activeSelf);
        Assert.True(right.selectedOverlay.activeSelf);
        Assert.Contains("[AT=QUIZ ANSWER INCORRECT]: špatně, odpověď: " + wrong.LogOption, Play.Log); // the script logged the first answer
        quiz.LogAnswer();
        Assert.Contains("[AT=QUIZ ANSWER CORRECT]: správně, odpověď: " + right.LogOption, Play.Log);

        game.Wait(1.5f);
        // RepeatQuestion replays the question clip together with its subtitle.
        game.Run("click RepeatQuestion");
        Assert.True(quiz.Audio.isPlaying);
        Assert.Equal("question", quiz.Audio.clip.name);
        Assert.Equal("Which colour is the sky?", Subtitles);

        // Any order of the answers can come up, the first two traded among them.
        Assert.True(TradesTheFirstTwo(quiz.QuizButtons, quiz.Show));

        // A quiz that starts with no screen in its scene still finds its answers and hides them.
        SceneManager.LoadScene("1.02_QUIZ");
        WaitFor(game, () => UnityEngine.Object.FindObjectOfType<QuizController>() != quiz);
        // The reloaded scene's screen is destroyed before the next frame. The controller found
        // afterwards must still hold all three answers, all hidden.
        UnityEngine.Object.Destroy(CalvinorScreen.THIS_SCENE);
        game.Wait(Frame);
        quiz = UnityEngine.Object.FindObjectOfType<QuizController>();
        Assert.Equal(3, quiz.QuizButtons.Length);
        Assert.DoesNotContain(quiz.QuizButtons, b => b.gameObject.activeSelf);
    }

    [Fact]
    public void Job09_MultiQuizTogglesAnswersShowsNextWhileAllowedAndLogsTheChoice()
    {
        var game = InAnim();
        Skip(game, "2.02_MULTI");
        var multi = UnityEngine.Object.FindObjectOfType<QuizMultiController>();
        WaitFor(game, () => multi.AppearedCompletely);
        // No answer is chosen yet, so there is no Next.
        Assert.Null(Play.Find("Next"));
        Assert.Equal(multi.SelectedColor, multi.QuizButtons[2].GetComponentInChildren<Button>(true).colors.pressedColor);

        // Toggling apple on brings Next. Pear on and apple off keeps Next, with pear alone chosen.
        // Pear off leaves nothing chosen, so Next disappears.
        game.Run("click Answer apple");
        Assert.NotNull(Play.Find("Next"));
        game.Run("click Answer pear");
        game.Run("click Answer apple");
        Assert.NotNull(Play.Find("Next"));
        Assert.False(Play.Find("Answer apple").transform.Find("Overlay").gameObject.activeSelf);
        game.Run("click Answer pear");
        Assert.Null(Play.Find("Next"));

        // With AllowZeroAnswers set, toggling stone on and then off still leaves Next available.
        multi.AllowZeroAnswers = true;
        game.Run("click Answer stone");
        game.Run("click Answer stone");
        Assert.NotNull(Play.Find("Next"));

        // With pear and stone chosen, Next logs them comma-separated in that order.
        game.Run("click Answer pear");
        game.Run("click Answer stone");
        game.Run("click Next");
        game.Wait(Frame);
        Assert.Contains("[AT=MULTIQUIZ ANSWER]: zvolené možnosti: pear, stone", Play.Log);

        // With ShuffleOptions on, Show reorders the answers.
        multi.ShuffleOptions = true;
        Assert.True(TradesTheFirstTwo(multi.QuizButtons, multi.Show));
    }

    [Fact]
    public void Job14_PuzzleFillsTheNewPieceStepByStepThenAtOnceOnTheNextVisit()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        Skip(game, "1.02_QUIZ");
        Skip(game, "1.03_MOOD");
        // The three skips run chapter 1 through the quiz and mood screens back to the menu,
        // finishing round 0.
        Skip(game, Scenes.Menu);
        game.Wait(1.5f);

        game.Run("click PuzzleButton");
        WaitFor(game, () => Play.Scene == Scenes.Puzzle);
        game.Wait(Frame);
        // The puzzle scene takes the first chapter's variant as its current one.
        Assert.Equal(CalvinorState.THIS.GetChapterVariant("CH1"), CalvinorState.THIS.Variant); // the first chapter's variant
        Assert.Equal("a", CalvinorState.THIS.Variant);
        var pieces = UnityEngine.Object.FindObjectOfType<PuzzleGathered>().Pieces;
        // Only the round-0 piece is shown. Its texture is already white at (8,8) but not yet at
        // (1,1), and turns white there 1.5 s later, so the fill spreads over time. (0,0) stays
        // black.
        Assert.True(pieces[0].enabled);
        Assert.All(pieces.Skip(1), p => Assert.False(p.enabled));
        var texture = pieces[0].sprite.texture;
        Assert.Equal(Color.white, texture.GetPixel(8, 8));
        Assert.NotEqual(Color.white, texture.GetPixel(1, 1));
        game.Wait(1.5f);
        Assert.Equal(Color.white, texture.GetPixel(1, 1));
        Assert.Equal(Color.black, texture.GetPixel(0, 0));

        // In round 1 the earlier round's piece counts too: two gathered, the first filled at once.
        CalvinorState.THIS.SetChapterPuzzleIndex("CH1", 1);
        CalvinorState.THIS.SetChapterPuzzleIndex("CH2", 1);
        game.Run("click Menu");
        game.Wait(1.5f);
        game.Run("click PuzzleButton");
        WaitFor(game, () => Play.Scene == Scenes.Puzzle);
        game.Wait(Frame);
        pieces = UnityEngine.Object.FindObjectOfType<PuzzleGathered>().Pieces;
        Assert.Equal(Color.white, pieces[0].sprite.texture.GetPixel(1, 1));
        Assert.True(pieces[1].enabled);
        Assert.All(pieces.Skip(2), p => Assert.False(p.enabled));
    }

    [Fact]
    public void Job14_FloodFillPaintsRingByRingOnlyTheRegionOfTheStartColour()
    {
        // A 5×5 white texture split by a black column at x = 2.
        var texture = new Texture2D(5, 5);
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                texture.SetPixel(x, y, x == 2 ? Color.black : Color.white);
            }
        }
        var fill = new FloodFillStepped(texture, 0, 2, Color.yellow);
        // One step from (0,2) paints only the start pixel, while its neighbour (1,2) is still
        // white, so the region grows ring by ring.
        fill.PerformFloodFillStep();
        Assert.Equal(Color.yellow, texture.GetPixel(0, 2));
        Assert.Equal(Color.white, texture.GetPixel(1, 2));
        Assert.False(fill.IsDone());

        // PerformFloodFill runs to the end. The left region, x 0 to 1, turns yellow, the black
        // column stays black, and the right side is never reached.
        fill.PerformFloodFill();
        Assert.True(fill.IsDone());
        Assert.Equal(Color.yellow, texture.GetPixel(1, 4));
        Assert.Equal(Color.black, texture.GetPixel(2, 2));
        Assert.Equal(Color.white, texture.GetPixel(3, 2)); // behind the black border
    }

    [Fact]
    public void Job16_SmallParts()
    {
        var game = Play.InMenu();
        var canvas = Play.Find("Canvas").transform;
        // A 1440×1080 screen gives a scale of 0.75 on every axis, which is 1440/1920, and
        // 1920×1080 gives 1. The canvas therefore scales with the width against 1920.
        game.Run("screen 1440 1080");
        Assert.Equal(new Vector3(0.75f, 0.75f, 0.75f), canvas.localScale);
        game.Run("screen 1920 1080");
        Assert.Equal(Vector3.one, canvas.localScale);

        game.Run("drag Draggable 10 20");
        // The drag command leaves Draggable at world position (10, 20, 0).
        Assert.Equal(new Vector3(10, 20, 0), Play.Find("Draggable").transform.position);

        game.Run("click PuzzleButton");
        WaitFor(game, () => Play.Scene == Scenes.Puzzle);
        CalvinorState.THIS.SetChapterOpened("CH2", true);
        game.Run("click Menu"); // loads at once
        Assert.Equal(Scenes.Menu, Play.Scene);
        Assert.Contains("[AT=MENU]: back to menu", Play.Log);

        game.Wait(1.5f);
        StartAnim(game);
        game.Run("click Next"); // before the animation ends
        // Next pressed during the animation logs the "during" text and never the "after" text.
        Assert.Contains("[AT=NEXT]: during the animation", Play.Log);
        Assert.DoesNotContain("after the animation", Play.Log);

        Skip(game, "2.02_MULTI");
        var answer = Play.Find("Quiz").transform.Find("Answer apple");
        // Alpha set on AlphaProxy carries to the visuals' Image, to its Text and to its child
        // Image.
        answer.GetComponent<AlphaProxy>().color = new Color(1, 1, 1, 0.25f);
        var visuals = answer.Find("Visuals");
        Assert.Equal(0.25f, visuals.GetComponent<Image>().color.a);
        Assert.Equal(0.25f, visuals.Find("Text").GetComponent<TextMeshProUGUI>().color.a);
        Assert.Equal(0.25f, visuals.Find("Image").GetComponent<Image>().color.a);
    }
}
