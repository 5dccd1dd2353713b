/*
 * Drives the game from a text console. Main reads the options and builds a Game. It then loops:
 * each typed line goes to Game.Run, and when no line arrives within one frame's time, the engine
 * advances by the real time that has passed. Game's constructor must run first, because it sets
 * the data path and the Scenes settings, registers the scenes, loads the login scene and runs one
 * frame. Run turns each command into UI actions on named objects and then steps a frame. Show
 * walks every root transform and writes an indented tree of what each active object displays.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the first scene, runs the frames and carries out typed commands.
/// </summary>
public class Game
{
    /// <summary>
    /// One frame of a 30-per-second clock, about 0.0333 seconds. Wait and Run step by it, and Main
    /// uses it as the timeout for reading a command, which is 33 ms after the int cast.
    /// </summary>
    public const float FrameTime = 1 / 30f;

    /// <summary>Real time sleeps between frames; tests run the same frames without sleeping.</summary>
    public bool RealTime;
    /// <summary>
    /// Set by the quit command; Main's loop stops once it is true.
    /// </summary>
    public bool Quit;

    public Game(string dataPath, string backend = null, string[] auto = null)
    {
        EngineHost.SetDataPath(dataPath);
        Scenes.BackendAddress = backend;
        // auto holds the --auto words: the user, then an optional chapter and variant.
        // ElementAtOrDefault gives null for words that are missing, so a lone user leaves chapter
        // and variant null.
        Scenes.AutoUser = auto?[0];
        Scenes.AutoChapter = auto?.ElementAtOrDefault(1);
        Scenes.AutoVariant = auto?.ElementAtOrDefault(2);
        // RegisterAll comes before LoadScene so the login name already has a builder when it is
        // loaded. The single frame afterwards lets the built scene start before any command runs.
        Scenes.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Login);
        EngineHost.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        // Steps whole frames until the total reaches seconds. The 0.0001 slack stops float
        // rounding from adding a frame, so wait 1 runs 30 frames and not 31, and wait 0.5 runs 15.
        // A time of zero or less runs no frame.
        for (float t = 0; t < seconds - 0.0001f; t += FrameTime)
        {
            EngineHost.Frame(FrameTime);
            if (RealTime)
            {
                // Sleeps one frame's length, 33 ms, per frame so the game keeps pace with a
                // watcher; with RealTime false the same frames run at full speed.
                Thread.Sleep((int)(FrameTime * 1000));
            }
        }
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public string Run(string line)
    {
        // Splits into at most three words: the command, its first argument, and the rest of the
        // line kept whole. So "type User my name" gives the text "my name".
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // Missing arguments read as empty strings instead of an index error. num uses the
        // invariant culture so "0.5" parses the same on any machine locale.
        string arg(int i) => i < words.Length ? words[i] : "";
        float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "click":
                // The name is the rest of the line: object names may hold spaces ("Answer blue").
                var clicked = string.Join(" ", words.Skip(1));
                // GetComponentInChildren also reaches a Button on a child, so clicking "Answer
                // blue" finds its Visuals button. A button that cannot be found or is not
                // interactable is reported and not clicked.
                var button = GameObject.Find(clicked)?.GetComponentInChildren<Button>();
                if (button == null || !button.interactable)
                {
                    return clicked + ": no usable button\n";
                }
                button.onClick.Invoke();
                break;
            case "key":
                // The word must name a KeyCode member, such as Space or Backspace, or Enum.Parse
                // throws.
                EngineHost.ReleaseKey(Enum.Parse<KeyCode>(arg(1)));
                break;
            case "type":
                var field = GameObject.Find(arg(1))?.GetComponentInChildren<TMP_InputField>();
                if (field == null)
                {
                    return arg(1) + ": no input field\n";
                }
                // Sets the whole text at once; the third word holds everything after the field's
                // name.
                field.text = arg(2);
                break;
            case "wait":
                Wait(num(arg(1)));
                return "";
            case "drag":
                // arg(2) is the rest of the line, so "drag Draggable 10 20" splits into "10" and
                // "20" for the pointer position.
                var xy = arg(2).Split(' ');
                var data = new PointerEventData { position = new Vector2(num(xy[0]), num(xy[1])) };
                // Calls OnDrag on every drag handler of the named object itself, not its children.
                // An unknown name gives an empty array, so nothing happens and nothing is printed.
                foreach (var handler in GameObject.Find(arg(1))?.GetComponents<IDragHandler>() ?? new IDragHandler[0])
                {
                    handler.OnDrag(data);
                }
                break;
            case "screen":
                // Width and height are parsed as floats and truncated, so "screen 800.7 600" gives
                // 800 by 600.
                EngineHost.SetScreen((int)num(arg(1)), (int)num(arg(2)));
                break;
            case "show":
                return Show();
            case "quit":
                EngineHost.Quit();
                // Sets the flag that Main's loop checks, after the engine has been told to quit.
                Quit = true;
                return "";
            default:
                return "commands: click NAME, key Space|Backspace, type NAME TEXT, wait SECONDS, drag NAME X Y, screen W H, show, quit\n";
        }
        // click, key, type, drag and screen each end with one frame so that their effects show
        // before the next command. wait, show and quit return earlier and skip this frame.
        EngineHost.Frame(FrameTime);
        return "";
    }

    /// <summary>The active objects of the loaded scenes, with their texts, buttons and media.</summary>
    public static string Show()
    {
        // Only root transforms start a walk, and each child is reached through its parent's
        // recursion, so nothing is listed twice.
        var text = new StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Show(t, 0, text);
        }
        return text.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder text)
    {
        // An object with activeSelf false hides its whole subtree, since children are only reached
        // from here.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        var go = t.gameObject;
        text.Append(new string(' ', depth * 2)).Append(go.name);
        var label = go.GetComponent<TMP_Text>();
        if (label != null && label.text != "")
        {
            text.Append(" \"" + label.text + "\"");
        }
        var image = go.GetComponent<Image>();
        if (image != null && !image.enabled)
        {
            text.Append(" [image off]");
        }
        else if (image != null && image.sprite != null && image.sprite.name != "")
        {
            text.Append(" [picture " + image.sprite.name + "]");
        }
        // A puzzle-screen piece: its fill-coloured pixels against those still blank.
        var puzzle = t.parent?.GetComponent<PuzzleGathered>();
        if (puzzle != null && image != null && image.enabled)
        {
            // Counts pixels equal to the fill colour against fully transparent ones, and integer
            // division rounds down. For example, a 16x16 BlankSprite has 60 black border pixels,
            // which count in neither group. If 98 of its pixels are filled and 98 blank, the
            // result is 50%.
            var pixels = image.sprite.texture.GetPixels();
            int filled = pixels.Count(c => c.Equals(puzzle.FillColor)), blank = pixels.Count(c => c.a == 0);
            text.Append($" [filled {100 * filled / (filled + blank)}%]");
        }
        // Scale and position are printed only for UI transforms, and only when they differ from
        // the defaults, which keeps the tree short.
        if (t is RectTransform && !t.localScale.Equals(Vector3.one))
        {
            text.Append($" [scale {t.localScale.x:0.##} {t.localScale.y:0.##}]");
        }
        if (t is RectTransform && !t.position.Equals(new Vector3(0, 0)))
        {
            text.Append($" [at {t.position.x:0.##} {t.position.y:0.##}]");
        }
        var field = go.GetComponent<TMP_InputField>();
        if (field != null)
        {
            text.Append(" [input \"" + field.text + "\"]");
        }
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            text.Append(button.interactable ? " [button]" : " [button, not usable]");
        }
        var audio = go.GetComponent<AudioSource>();
        // Sound and animation appear only while playing, with the current time to a tenth of a
        // second.
        if (audio != null && audio.isPlaying)
        {
            text.Append($" [sound {audio.clip.name} {audio.time:0.0}s]");
        }
        var director = go.GetComponent<PlayableDirector>();
        if (director != null && director.state == PlayState.Playing)
        {
            text.Append($" [animation {director.time:0.0}/{director.duration:0.0}s]");
        }
        var group = go.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1)
        {
            text.Append($" [alpha {group.alpha:0.00}]");
        }
        var blur = go.GetComponent<CalvinorBlurImage>();
        if (blur != null)
        {
            text.Append($" [blur {blur.GetBlurSize():0.00}]");
        }
        text.Append('\n');
        // Each level below a parent is indented two more spaces.
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), depth + 1, text);
        }
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        string data = System.IO.Path.Combine(Environment.CurrentDirectory, "data"), backend = null;
        string[] auto = null;
        // Options are --data DIR (default ./data), --backend ADDRESS and --auto USER [CHAPTER
        // [VARIANT]]. Any other argument is ignored.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--backend": backend = args[++i]; break;
                // The --auto words run up to the next option. Adding their count to i skips them,
                // so they are not read as options.
                case "--auto": auto = args.Skip(i + 1).TakeWhile(a => !a.StartsWith("--")).ToArray(); i += auto.Length; break;
            }
        }
        var game = new Game(data, backend, auto) { RealTime = true };

        // Commands are read on their own thread, so the frames run on in real time while nothing is typed.
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            // End of input queues quit, so Main stops instead of running frames forever.
            // IsBackground keeps this thread from holding the process open after Main returns.
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        while (!game.Quit)
        {
            // Waits up to one frame, 33 ms, for a command, and Run steps its own frame. Otherwise
            // the engine advances by the time measured since the last pass, so a slow pass gives a
            // longer frame.
            if (commands.TryTake(out string command, (int)(Game.FrameTime * 1000)))
            {
                Console.Write(game.Run(command));
            }
            else
            {
                EngineHost.Frame((float)clock.Elapsed.TotalSeconds);
            }
            // Restarted after every pass, so the next idle frame covers only the time since this
            // one.
            clock.Restart();
        }
    }
}
