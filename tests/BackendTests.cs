/*
 * Exercises the save-state backend end to end through the Play harness. Logging in loads state,
 * and typed setters write into scoped keys. SaveInDb sends only changed keys, which shows as SET
 * STATE lines in Play.Log, and a restarted run reads back what was saved. The later tests run the
 * same flows against a BackendServer on a free local port, with console output captured so server
 * prints and error logs can be awaited. Every test reaches shared singletons through static
 * properties such as CalvinorState.THIS, so each assertion sees whatever the preceding Run and
 * Wait calls left in them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

public class BackendTests
{
    /// <summary>
    /// Re-reads CalvinorState.THIS on every access, so after Play.Restart it yields the new run's
    /// state rather than the old one.
    /// </summary>
    static CalvinorState State => CalvinorState.THIS;

    /// <summary>
    /// Counts literal occurrences. Regex.Escape is needed because markers such as "[AT=SET STATE]"
    /// contain brackets that would otherwise form a character class. For example, a log holding two
    /// SET STATE lines gives 2.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    /// <summary>
    /// Returns only what was appended after a length recorded earlier from Play.Log.Length, so an
    /// assertion sees one step's output. Substring throws if the log has become shorter than that
    /// length.
    /// </summary>
    static string LogSince(int length) => Play.Log.Substring(length);

    /// <summary>
    /// Types the name, clicks Login and waits 1.5 s of game time for the login to finish. It
    /// returns the game it was given, so it can wrap Play.Restart() directly.
    /// </summary>
    static Game LogIn(Game game, string user = "alice")
    {
        game.Run("type User " + user);
        game.Run("click Login");
        game.Wait(1.5f);
        return game;
    }

    [Fact]
    public void Job02_StateLoadsAfterLoginTypedValuesRoundTripOnlyChangedKeysAreSavedAndTheyAreKeptAcrossRuns()
    {
        var game = Play.New();
        // A fresh game has no state until a login completes.
        Assert.False(State.IsLoaded());
        LogIn(game);
        Assert.True(State.IsLoaded());
        // Once the state has loaded, the loading window's Window child must be inactive again.
        Assert.False(Play.Find("Loading").transform.Find("Window").gameObject.activeSelf);

        // Global scope, every type; saved by the scene switch that starts the chapter.
        State.AsBool().SetGlobalState("Flag", true);
        State.AsInt().SetGlobalState("Count", 42);
        State.AsFloat().SetGlobalState("Ratio", 2.5f);
        State.AsString().SetGlobalState("Name", "Zoe");
        game.StartChapter(1);
        Assert.Equal("1.01_INTRO", Play.Scene);
        // Each saved key produces one "[AT=SET STATE]: [key] => value" log line, and global keys
        // carry no prefix.
        Assert.Contains("[AT=SET STATE]: [Count] => 42", Play.Log);
        Assert.Contains("[AT=SET STATE]: [Name] => Zoe", Play.Log);

        // Chapter, variant and screen scopes of the running chapter CH1, variant a, screen 1.01_INTRO.
        State.AsFloat().SetVariantState("Speed", 0.5f);
        State.AsString().SetScreenState("Seen", "yes");
        Assert.Equal(0.5f, State.AsFloat().GetVariantState("Speed"));
        Assert.Equal("yes", State.AsString().GetScreenState("Seen"));
        // The scoped setters write under a prefixed global key, as this full key shows: chapter,
        // then "*", then SCR and the screen name. A screen value is therefore also readable
        // through GetGlobalState.
        Assert.Equal("yes", State.GetGlobalState("CH1.*.SCR.1.01_INTRO.Seen"));
        State.SaveInDb();

        // Only the changed key is sent; nothing changed, nothing sent.
        int mark = Play.Log.Length;
        State.AsInt().SetChapterState("Tries", 3);
        State.SaveInDb();
        Assert.Equal(1, Count(LogSince(mark), "[AT=SET STATE]"));
        // Chapter-scoped keys are saved with a "CH1." prefix.
        Assert.Contains("[AT=SET STATE]: [CH1.Tries] => 3", LogSince(mark));
        mark = Play.Log.Length;
        // A save with nothing pending returns null and writes nothing to the log.
        Assert.Null(State.SaveInDb());
        Assert.Equal("", LogSince(mark));

        // A value written while the screen fades out is saved when the scene unloads.
        game.Run("click Close");
        State.AsString().SetChapterState("Left", "closed");
        // Steps frame by frame, for at most 60 frames, until the fade-out ends in the menu; the
        // assertion after the loop fails if it never does.
        for (int i = 0; i < 60 && Play.Scene != Scenes.Menu; i++)
        {
            game.Wait(Game.FrameTime);
        }
        Assert.Equal(Scenes.Menu, Play.Scene);
        // The value set after Close was clicked, but before the unload, still reached the save.
        Assert.Contains("[AT=SET STATE]: [CH1.Left] => closed", Play.Log);
        game.Wait(1f);

        // Logging out drops the loaded state and the unsaved changes.
        State.AsString().SetGlobalState("Unsaved", "x");
        // Logout is called directly on the backend with a null argument, and a short wait lets it
        // take effect.
        CalvinorBackend.THIS.Logout(null);
        game.Wait(0.1f);
        Assert.False(State.IsLoaded());
        // With no state loaded, string reads give "" and bool reads give false, not the values set
        // earlier.
        Assert.Equal("", State.AsString().GetGlobalState("Unsaved"));
        Assert.False(State.AsBool().GetGlobalState("Flag"));

        // The standalone backend keeps the saved values across runs.
        game = LogIn(Play.Restart());
        Assert.True(State.AsBool().GetGlobalState("Flag"));
        Assert.Equal(42, State.AsInt().GetGlobalState("Count"));
        Assert.Equal(2.5f, State.AsFloat().GetGlobalState("Ratio"));
        Assert.Equal("Zoe", State.AsString().GetGlobalState("Name"));
        Assert.Equal("", State.AsString().GetGlobalState("Unsaved"));
        // The scoped getters resolve against the running chapter, variant and screen, so chapter 1
        // is started again before they are read.
        game.StartChapter(1);
        Assert.Equal(3, State.AsInt().GetChapterState("Tries"));
        Assert.Equal("closed", State.AsString().GetChapterState("Left"));
        Assert.Equal(0.5f, State.AsFloat().GetVariantState("Speed"));
        Assert.Equal("yes", State.AsString().GetScreenState("Seen"));
    }

    [Fact]
    public void Job02_ChapterStartAndFinishTimesAreStoredOnThe24HourClockAndReadBack()
    {
        var game = Play.InMenu();
        // Minute-precision stamps taken before and after the start. The stored start must begin
        // with one of them, which covers a start that crosses a minute boundary. HH is the 24-hour
        // clock, so an afternoon start reads 14-05, not 02-05.
        string before = DateTime.Now.ToString("yyyy-MM-dd HH-mm");
        game.StartChapter(1);
        string after = DateTime.Now.ToString("yyyy-MM-dd HH-mm");
        // The key is made of the chapter, round 0, the "first" run and the field name.
        string start = State.GetGlobalState("CH1.0.first.start_time");
        Assert.True(start.StartsWith(before) || start.StartsWith(after), start);
        // Current time in whole seconds since DateTime's zero. GetTimeSecs must land within a
        // minute of it, so it uses the same epoch and unit.
        long now = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        Assert.InRange(State.GetTimeSecs("CH1.0.first.start_time"), now - 60, now + 60);

        // The first run's end stores the first finish, a later run's end the last one.
        CalvinorController.THIS.EndChapter(Scenes.Menu);
        game.Wait(1.5f);
        Assert.InRange(State.GetFirstFinishedTimeSecs("CH1", 0), now - 60, now + 60);
        Assert.Equal(0, State.GetLastFinishedTimeSecs("CH1", 0));
        // A second run of the same round, whose end fills in the last finish time.
        game.StartChapter(1);
        CalvinorController.THIS.EndChapter(Scenes.Menu);
        game.Wait(1.5f);
        Assert.InRange(State.GetLastFinishedTimeSecs("CH1", 0), now - 60, now + 60);
    }

    [Fact]
    public void Job11_ButtonClicksAndScriptActionsAreAppendedToTheStandaloneLogFile()
    {
        var game = Play.InMenu();
        game.StartChapter(1);
        // Three seconds let the intro's script write the lines checked below.
        game.Wait(3f);
        var log = Play.Log;
        // A menu line carries only the scene tag; lines written inside a chapter also carry the
        // chapter and variant tags before the action tag.
        Assert.Contains("[SN=0.05_MENU][AT=CHAPTER SELECTED]: chapter 1", log);
        Assert.Contains("[AT=NEXT]: další (action 1)", log);
        Assert.Contains("[CHPN=CH1][VN=a][SN=1.01_INTRO][AT=INTRO]: intro heard", log);

        // A new run appends to the same file.
        LogIn(Play.Restart());
        // The new log must start with the whole old log, so the file is appended to and not
        // rewritten. The two LOG IN lines come from the first run and from this one.
        Assert.StartsWith(log, Play.Log);
        Assert.Equal(2, Count(Play.Log, "[AT=LOG IN]"));
    }

    static int FreePort()
    {
        // Binding to port 0 lets the OS pick an unused port. The listener is stopped at once and
        // only the number is returned, either for the server or, in the login error test, as an
        // address with nothing listening.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs real-time frames until done, so the web replies can arrive.</summary>
    static void Until(Game game, Func<bool> done, [CallerArgumentExpression("done")] string what = "")
    {
        game.RealTime = true;
        // Steps up to 300 frames. done is checked once more afterwards, so the failure message
        // names the condition as the caller wrote it, which CallerArgumentExpression supplies.
        for (int i = 0; i < 300 && !done(); i++)
        {
            game.Wait(Game.FrameTime);
        }
        Assert.True(done(), "never came: " + what);
    }

    /// <summary>Runs test against the backend stand-in, with the console (server prints, Debug.Log*) captured.</summary>
    static void Online(Action<string, StringWriter> test)
    {
        int port = FreePort();
        var server = BackendServer.Start(port);
        var stdout = Console.Out;
        var output = new StringWriter();
        // The console is wrapped in TextWriter.Synchronized because the server and the game may
        // write from different threads. The same writer is passed to test so it can poll
        // output.ToString().
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            test("http://127.0.0.1:" + port + "/Services", output);
        }
        finally
        {
            // The finally block restores the console and stops the server even when an assertion
            // inside test throws, so later tests get the real console back.
            Console.SetOut(stdout);
            server.Stop();
        }
    }

    static void OnlineLogIn(Game game)
    {
        game.Run("type User alice");
        game.Run("click Login");
        // Unlike LogIn, this waits on conditions, because web replies take no fixed time: both the
        // menu scene and a loaded state are required.
        Until(game, () => Play.Scene == Scenes.Menu && State.IsLoaded());
    }

    [Fact]
    public void Job15_OnlineBackendLogsInLoadsSavesAndLogsThroughTheWebServices()
    {
        Online((address, output) =>
        {
            var game = Play.New(address);
            OnlineLogIn(game);
            Assert.True(CalvinorBackend.THIS.LoggedIn);
            // ServerTimeStr starts with today's date in yyyy-MM-dd form once the login reply has
            // arrived.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), State.ServerTimeStr);

            // Logged out and in again in the menu, the state is dropped and reloaded behind the loading window.
            var window = Play.Find("Loading").transform.Find("Window").gameObject;
            CalvinorBackend.THIS.Logout(null);
            Until(game, () => !State.IsLoaded());
            CalvinorBackend.THIS.Login("alice", "", null);
            // The loading window must appear while the reply is awaited, then be hidden again once
            // the state has loaded.
            Until(game, () => window.activeSelf);
            Until(game, () => State.IsLoaded());
            Assert.False(window.activeSelf);

            // Saved on the switch to the puzzle screen; the puzzle button's click is logged.
            State.AsInt().SetGlobalState("Score", 7);
            game.Run("click PuzzleButton");
            // Waits for both the scene change and the server's printout of the click log, because
            // that log travels over the web and can lag behind the scene.
            Until(game, () => Play.Scene == Scenes.Puzzle && output.ToString().Contains("[AT=PUZZLE]: puzzle opened"));
            // In the server output, the user tag comes before the action tag on the same line.
            Assert.Matches(@"\[USER=alice\].*\[AT=PUZZLE\]: puzzle opened", output.ToString());

            // A restart against the same server must read back the score that was saved on the
            // scene switch.
            game = Play.Restart(address);
            OnlineLogIn(game);
            Assert.Equal(7, State.AsInt().GetGlobalState("Score"));
        });
    }

    [Fact]
    public void Job15_OnlineLoginErrorsLeaveThePlayerLoggedOutOnTheLoginScreenAndAreLogged()
    {
        Online((address, output) =>
        {
            // An empty user name gets an error reply.
            var game = Play.New(address);
            // Login is clicked with no name typed.
            game.Run("click Login");
            Until(game, () => output.ToString().Contains("Error: CalvinorBackend[login] failed: User name is empty."));
            // The extra half second checks that the failure does not later move on to the menu.
            game.Wait(0.5f);
            Assert.False(CalvinorBackend.THIS.LoggedIn);
            Assert.Equal(Scenes.Login, Play.Scene);

            // No backend at the address: the failed connection is logged.
            game = Play.New("http://127.0.0.1:" + FreePort() + "/Services");
            game.Run("type User alice");
            game.Run("click Login");
            Until(game, () => output.ToString().Contains("Error: CalvinorBackend[login] connection failed"));
            game.Wait(0.5f);
            Assert.False(CalvinorBackend.THIS.LoggedIn);
            Assert.Equal(Scenes.Login, Play.Scene);
        });
    }
}
