/*
 * Keeps the player's progress as a flat dictionary of string keys and string values, loaded from
 * CalvinorBackend once the player is logged in and written back in batches. Keys are scoped by
 * joining the running chapter, variant, "SCR." plus the screen name, and the field name with dots;
 * global keys are used as given. Every write also records its key in a dirty set, and SaveInDb
 * sends only those keys. Typed adapters turn values to and from text and supply defaults for
 * missing or empty values. On top of this sit chapter, variant and screen properties, progress
 * queries keyed by puzzle index, and EvaluateChapters, which uses server time to advance rounds or
 * variants once a day has passed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Typed access to the five key scopes; each getter returns its default when the key is missing.
/// </summary>
public interface IStateAdapter<T> {
    public T GetChapterState(string name, T defaultValue = default(T));
    public T GetGlobalState(string name, T defaultValue = default(T));
    public T GetScreenState(string name, T defaultValue = default(T));
    public T GetScreenVariantState(string name, T defaultValue = default(T));
    public T GetVariantState(string name, T defaultValue = default(T));
    public void SetChapterState(string name, T data);
    public void SetGlobalState(string name, T data);
    public void SetScreenState(string name, T data);
    public void SetScreenVariantState(string name, T data);
    public void SetVariantState(string name, T data);
}

/// <summary>
/// The getters treat a missing key and an empty string alike, so values blanked by ResetChapter
/// read back as the default. Parse errors from FromString propagate to the caller.
/// </summary>
public abstract class StateAdapterBase<T> : IStateAdapter<T>
{
    protected CalvinorState state;
    protected abstract T FromString(string value);
    protected abstract string ToString(T value);

    public StateAdapterBase(CalvinorState state)
    {
        this.state = state;
    }
    public virtual T GetChapterState(string name, T defaultValue = default(T))
    {
        string? value = state.GetChapterState(name);
        if (value == null || value.Length == 0)
        {
            return defaultValue;
        }

        return FromString(value);
    }

    public virtual T GetGlobalState(string name, T defaultValue = default(T))
    {
        string? value = state.GetGlobalState(name);
        if (value == null || value.Length == 0)
        {
            return defaultValue;
        }

        return FromString(value);
    }

    public virtual T GetScreenState(string name, T defaultValue = default(T))
    {
        string? value = state.GetScreenState(name);
        if (value == null || value.Length == 0)
        {
            return defaultValue;
        }

        return FromString(value);
    }

    public virtual T GetScreenVariantState(string name, T defaultValue = default(T))
    {
        string? value = state.GetScreenVariantState(name);
        if (value == null || value.Length == 0)
        {
            return defaultValue;
        }

        return FromString(value);
    }

    public virtual T GetVariantState(string name, T defaultValue = default(T))
    {
        string? value = state.GetVariantState(name);
        if (value == null || value.Length == 0)
        {
            return defaultValue;
        }

        return FromString(value);
    }

    public void SetChapterState(string name, T data)
    {
        state.SetChapterState(name, ToString(data));
    }

    public void SetGlobalState(string name, T data)
    {
        state.SetGlobalState(name, ToString(data));
    }

    public void SetScreenState(string name, T data)
    {
        state.SetScreenState(name, ToString(data));
    }

    public void SetScreenVariantState(string name, T data)
    {
        state.SetScreenVariantState(name, ToString(data));
    }

    public void SetVariantState(string name, T data)
    {
        state.SetVariantState(name, ToString(data));
    }
}

/// <summary>
/// Writes "True"/"False" via bool.ToString; bool.Parse reads them back ignoring case and throws on
/// any other non-empty text.
/// </summary>
public class StateAdapterBool : StateAdapterBase<bool>
{
    public StateAdapterBool(CalvinorState state) : base(state)
    {
    }

    protected override bool FromString(string value)
    {
        return bool.Parse(value);
    }

    protected override string ToString(bool value)
    {
        return value.ToString();
    }
}

public class StateAdapterInt : StateAdapterBase<int>
{
    public StateAdapterInt(CalvinorState state) : base(state)
    {
    }

    protected override int FromString(string value)
    {
        return int.Parse(value);
    }

    protected override string ToString(int value)
    {
        return value.ToString();
    }
}

/// <summary>
/// Both parse and format use the current culture.
/// </summary>
public class StateAdapterFloat : StateAdapterBase<float>
{
    public StateAdapterFloat(CalvinorState state) : base(state)
    {
    }

    protected override float FromString(string value)
    {
        return float.Parse(value);
    }

    protected override string ToString(float value)
    {
        return value.ToString();
    }
}

/// <summary>
/// Overrides the getters so that a null default becomes "", which means a string read never returns
/// null.
/// </summary>
public class StateAdapterString : StateAdapterBase<string>
{
    public StateAdapterString(CalvinorState state) : base(state)
    {
    }

    public override string GetChapterState(string name, string? defaultValue = null)
    {
        string? value = state.GetChapterState(name);
        if (value == null || value.Length == 0)
        {
            if (defaultValue != null)
            {
                return defaultValue;
            }
            return "";
        }

        return FromString(value);
    }

    public override string GetGlobalState(string name, string? defaultValue = null)
    {
        string? value = state.GetGlobalState(name);
        if (value == null || value.Length == 0)
        {
            if (defaultValue != null)
            {
                return defaultValue;
            }
            return "";
        }

        return FromString(value);
    }

    public override string GetScreenState(string name, string? defaultValue = null)
    {
        string? value = state.GetScreenState(name);
        if (value == null || value.Length == 0)
        {
            if (defaultValue != null)
            {
                return defaultValue;
            }
            return "";
        }

        return FromString(value);
    }

    public override string GetScreenVariantState(string name, string? defaultValue = null)
    {
        string? value = state.GetScreenVariantState(name);
        if (value == null || value.Length == 0)
        {
            if (defaultValue != null)
            {
                return defaultValue;
            }
            return "";
        }

        return FromString(value);
    }

    public override string GetVariantState(string name, string? defaultValue = null)
    {
        string? value = state.GetVariantState(name);
        if (value == null || value.Length == 0)
        {
            if (defaultValue != null)
            {
                return defaultValue;
            }
            return "";
        }

        return FromString(value);
    }

    protected override string FromString(string value)
    {
        return value;
    }

    protected override string ToString(string value)
    {
        return value;
    }
}

public class CalvinorState : MonoBehaviour
{
    private static CalvinorState _THIS = null;

    /// <summary>
    /// Holds the full key/value state; entries are overwritten or blanked but not removed, except
    /// when the whole dictionary is cleared.
    /// </summary>
    Dictionary<string, string> state = new Dictionary<string, string>();
    /// <summary>
    /// Keys written since the last SaveInDb; a key appears once however often it is set.
    /// </summary>
    HashSet<string> dirty = new HashSet<string>();
    public string? ServerTimeStr;
    public long ServerTimeSecs;
    public string? ServerNextMidnightStr;
    public long ServerNextMidnightSecs;

    bool stateLoaded = false;
    bool stateLoading = false;
    /// <summary>
    /// Local clock in whole seconds, taken when the server state arrives; GetServerTimeSecs adds
    /// the local time elapsed since then to the server's "time".
    /// </summary>
    long ServerTimeSecsLocal = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

    private StateAdapterBool stateAdapterBool;
    private StateAdapterInt stateAdapterInt;
    private StateAdapterFloat stateAdapterFloat;
    private StateAdapterString stateAdapterString;

    public const int CHAPTER_PUZZLE_PIECES = 3;

    /// <summary>
    /// The adapters keep this instance and resolve keys through it, so a single instance serves
    /// every scope.
    /// </summary>
    public CalvinorState()
    {
        stateAdapterBool = new StateAdapterBool(this);
        stateAdapterInt = new StateAdapterInt(this);
        stateAdapterFloat = new StateAdapterFloat(this);
        stateAdapterString = new StateAdapterString(this);
    }
    
    /// <summary>
    /// Returns a cached instance, or finds or creates one, and keeps it across scene loads, so
    /// every scene reads the same state.
    /// </summary>
    public static CalvinorState THIS
    {
        get
        {
            if (_THIS != null)
            {
                return _THIS;
            }

            _THIS = FindObjectOfType<CalvinorState>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = nameof(CalvinorState);
                _THIS = go.AddComponent<CalvinorState>();
            }

            DontDestroyOnLoad(_THIS);
            return _THIS;
        }
    }

    /// <summary>
    /// Looks up the running chapter by name in the controller's chapter list; returns null when no
    /// chapter is running or none matches. Setting null clears ChapterName.
    /// </summary>
    public CalvinorChapterSO? Chapter
    {
        get
        {
            if (CalvinorController.THIS.Chapters != null)
            {
                String chapterName = this.ChapterName;
                foreach (CalvinorChapterSO chapter in CalvinorController.THIS.Chapters.Chapters)
                {
                    if (chapter.ChapterName == chapterName)
                    {
                        return chapter;
                    }
                }
            }
            return null;
        }
        set
        {
            this.ChapterName = value == null ? "" : value.ChapterName;
        }
    }

    // INFO - global state - RunningChapter
    public string ChapterName
    {
        get { return AsString().GetGlobalState("RunningChapter", ""); }
        set
        {
            AsString().SetGlobalState("RunningChapter", value);
            if (value != "")
            {
                AsString().SetGlobalState("LastChapter", value);
            }
        }
    }

    // INFO - global state - LastChapter
    public string LastChapter
    {
        get { return AsString().GetGlobalState("LastChapter", ""); }
    }

    public int PuzzleIndex
    {
        get { return GetChapterPuzzleIndex(ChapterName); }
    }

    // INFO - chapter state - RunningVariant
    public string Variant
    {
        get { return AsString().GetChapterState("RunningVariant", ""); }
        set
        {
            AsString().SetChapterState("RunningVariant", value);
            if (value != "")
            {
                AsString().SetChapterState("LastVariant", value);
            }
        }
    }
    // INFO - chapter state - LastVariant
    public string LastVariant
    {
        get { return AsString().GetChapterState("LastVariant", ""); }
    }

    // INFO - global state - ForcedVariant
    public string ForcedVariant
    {
        get { return this.AsString().GetGlobalState("ForcedVariant", ""); }
    }

    // INFO - global state - ForcedChapter
    public string ForcedChapter
    {
        get { return this.AsString().GetGlobalState("ForcedChapter", ""); }
    }

    // INFO - chapter state - RunningScreen
    public string Screen
    {
        get
        {
            if (ChapterName == "")
            {
                string? result = AsString().GetGlobalState("RunningScreen", "");
                if (result != null)
                {
                    return result;
                }

                Scene scene = SceneManager.GetActiveScene();
                return scene.name;
            }

            string? result2 = AsString().GetChapterState("RunningScreen", "");
            if (result2 != null)
            {
                return result2;
            }

            Scene scene2 = SceneManager.GetActiveScene();
            return scene2.name;
        }
        set
        {
            // Chapter-scoped screen keys are written only while a chapter runs. PrevScreen keeps
            // the screen that was running before, when one was stored. The global RunningScreen is
            // always updated.
            if (ChapterName != "")
            {
                string prevScreen = AsString().GetChapterState("RunningScreen", "");
                if (prevScreen != "")
                {
                    AsString().SetChapterState("PrevScreen", prevScreen);
                }
                AsString().SetChapterState("LastScreen", value);
                AsString().SetChapterState("RunningScreen", value);
            }

            AsString().SetGlobalState("RunningScreen", value);
        }
    }

    // INFO - chapter state - LastScreen
    public string LastChapterScreen
    {
        get
        {
            return AsString().GetChapterState("LastScreen", "");
        }
    }

    /// <summary>
    /// Defaults to on when nothing is stored; setting it also toggles the tagged subtitles object
    /// in the current scene.
    /// </summary>
    public bool Subtitles
    {
        get
        {
            return this.AsBool().GetGlobalState("Subtitles", true);
        }
        set
        {
            // INFO - global state - Subtitles
            this.AsBool().SetGlobalState("Subtitles", value);

            // INFO - podle subtitles aktivuje/deaktivuje texty na scéně:
            GameObject subtitles = Singles.GetTagged("Subtitles", true);
            if (subtitles != null)
            {
                subtitles.SetActive(value);
            }
        }
    }

    public long ServerTime
    {
        get
        {
            return GetServerTimeSecs();
        }
    }

    public bool IsLoaded()
    {
        return stateLoaded;
    }

    /// <summary>
    /// The unload handler is registered once per instance, and the load starts here if the backend
    /// is already logged in.
    /// </summary>
    public void Start()
    {
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        LoadState();
    }

    /// <summary>
    /// Saves pending changes whenever a scene unloads while a chapter is running.
    /// </summary>
    private void OnSceneUnloaded(Scene scene)
    {
        if (ChapterName != "")
        {
            SaveInDb();
        }
    }

    /// <summary>
    /// Polled every frame: once logged in, LoadState's guards let the load start only once. After
    /// logout, the memory is wiped so the next login loads fresh data.
    /// </summary>
    public void Update()
    {
        if (CalvinorBackend.THIS.LoggedIn)
        {
            LoadState();
        }
        else if (stateLoaded)
        {
            stateLoaded = false;
            state.Clear();
            dirty.Clear();
        }
    }

    /// <summary>
    /// stateLoading is set before the request, so frames polling during the wait don't start a
    /// second load. In the callback, the server data is merged in and RunningChapter is cleared, so
    /// a session never starts inside a chapter. That write marks the key dirty for the next save.
    /// </summary>
    private void LoadState()
    {
        if (stateLoaded)
        {
            return;
        }
        if (stateLoading)
        {
            return;
        }
        if (!CalvinorBackend.THIS.LoggedIn)
        {
            return;
        }

        UI.LoadingStateWaitingWindow? loadWindow = Singles.Get<UI.LoadingStateWaitingWindow>();
        if (loadWindow != null)
        {
            loadWindow.LoadingState();
        }

        stateLoading = true;
        CalvinorBackend.THIS.GetState("*", (request) =>
        {
            stateLoading = false;
            stateLoaded = true;

            this.SetStateData(request);
            SetFQN("RunningChapter", "");
            ServerTimeSecsLocal = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

            loadWindow = Singles.Get<UI.LoadingStateWaitingWindow>();
            if (loadWindow != null)
            {
                loadWindow.FinishLoading();
            }
        });
    }

    /// <summary>
    /// Values longer than two characters that start with a quote lose their first and last
    /// characters: "\"abc\"" becomes "abc". Loaded keys overwrite existing ones but aren't marked
    /// dirty. The "time" key also refreshes the server time fields.
    /// </summary>
    public void SetStateData(CalvinorRequest request)
    {
        foreach (string key in request.ResponseGetState!.Keys)
        {
            string? value = request.ResponseGetState[key];
            if (value.Length > 2)
            {
                if (value[0] == '"')
                {
                    value = value.Substring(1, value.Length - 2);
                }
            }
            state[key] = value;
            if (key == "time")
            {
                ServerTimeStr = value;
                ServerTimeSecs = GetServerTimeSecs();
                ServerNextMidnightStr = GetNextMidnightTimeStr("time");
                ServerNextMidnightSecs = GetNextMidnightTimeSecs("time");
            }
        }
    }

    public StateAdapterBool AsBool()
    {
        return stateAdapterBool;
    }

    public StateAdapterInt AsInt()
    {
        return stateAdapterInt;
    }

    public StateAdapterFloat AsFloat()
    {
        return stateAdapterFloat;
    }

    public StateAdapterString AsString()
    {
        return stateAdapterString;
    }

    // ========================================================================

    public string GetGlobalState(string name)
    {
        return GetFQN(name);
    }

    /// <summary>
    /// Chapter key: with chapter "C1" and name "Opened" this is "C1.Opened", the same string as the
    /// global key chapterName + ".Opened".
    /// </summary>
    public string GetChapterState(string name)
    {
        return Get(this.ChapterName, name);
    }

    public string GetVariantState(string name)
    {
        return Get(this.ChapterName, Variant, name);
    }

    /// <summary>
    /// Screen keys use "*" in place of the variant, so they are shared by all variants; for chapter
    /// "C1" on screen "S" the key is "C1.*.SCR.S.name".
    /// </summary>
    public string GetScreenState(string name)
    {
        return Get(this.ChapterName, "*", "SCR." + this.Screen, name);
    }

    /// <summary>
    /// Same as GetScreenState but keyed by the running variant, e.g. "C1.A.SCR.S.name".
    /// </summary>
    public string GetScreenVariantState(string name)
    {
        return Get(this.ChapterName, Variant, "SCR." + this.Screen, name);
    }

    // ========================================================================

    private string GetFQN(string name)
    {
        state.TryGetValue(name, out string? result);
        if (result != null)
        {
            return result;
        }
        return "";
    }

    /// <summary>
    /// Unlike GetFQN, these return null for a missing key; the adapters map both null and "" to the
    /// default.
    /// </summary>
    private string Get(string chapter, string name)
    {
        state.TryGetValue(chapter + '.' + name, out string? result);
        return result;
    }

    private string Get(string chapter, string variant, string name)
    {
        state.TryGetValue(chapter + '.' + variant + '.' + name, out string? result);
        return result;
    }

    private string Get(string chapter, string variant, string screen, string name)
    {
        state.TryGetValue(chapter + '.' + variant + '.' + screen + '.' + name, out string? result);
        return result;
    }

    // ========================================================================

    public void SetGlobalState(string name, string data)
    {
        SetFQN(name, data);
    }

    public void SetChapterState(string name, string data)
    {
        Set(this.ChapterName, name, data);
    }

    public void SetVariantState(string name, string data)
    {
        Set(this.ChapterName, Variant, name, data);
    }

    public void SetScreenState(string name, string data)
    {
        Set(this.ChapterName, "*", "SCR." + this.Screen, name, data);
    }

    public void SetScreenVariantState(string name, string data)
    {
        Set(this.ChapterName, Variant, "SCR." + this.Screen, name, data);
    }

    // ========================================================================

    private void SetFQN(string name, string data)
    {
        state[name] = data;
        dirty.Add(name);
    }

    private void Set(string chapter, string name, string data)
    {
        state[chapter + '.' + name] = data;
        dirty.Add(chapter + '.' + name);
    }

    private void Set(string chapter, string variant, string name, string data)
    {
        state[chapter + '.' + variant + '.' + name] = data;
        dirty.Add(chapter + '.' + variant + '.' + name);
    }

    private void Set(string chapter, string variant, string screen, string name, string data)
    {
        state[chapter + '.' + variant + '.' + screen + '.' + name] = data;
        dirty.Add(chapter + '.' + variant + '.' + screen + '.' + name);
    }

    // ========================================================================

    public long GetTimeSecs(string stateName, long defaultValue = 0)
    {
        string timeStr = GetFQN(stateName);
        if (timeStr == "")
        {
            return defaultValue;
        }

        string pattern = @"([0-9]+)-([0-9]+)-([0-9]+) ([0-9]+)-([0-9]+)-([0-9]+)";
        Regex regex = new Regex(pattern);
        Match match = regex.Match(timeStr);
        if (!match.Success)
        {
            return defaultValue;
        }

        int year = int.Parse(match.Groups[1].Value);
        int month = int.Parse(match.Groups[2].Value);
        int day = int.Parse(match.Groups[3].Value);
        int hour = int.Parse(match.Groups[4].Value);
        int minute = int.Parse(match.Groups[5].Value);
        int second = int.Parse(match.Groups[6].Value);

        DateTime dateTime = new DateTime(year, month, day, hour, minute, second);
        return dateTime.Ticks / TimeSpan.TicksPerSecond;        
    }

    /// <summary>
    /// Keeps the date of the stored time and replaces the time with 23-59-59, without zero padding.
    /// The regex accepts this unpadded form when GetNextMidnightTimeSecs parses it again.
    /// </summary>
    public string GetNextMidnightTimeStr(string stateName, string defaultValue = "")
    {
        string timeStr = GetFQN(stateName);
        if (timeStr == "")
        {
            return defaultValue;
        }

        string pattern = @"([0-9]+)-([0-9]+)-([0-9]+) ([0-9]+)-([0-9]+)-([0-9]+)";
        Regex regex = new Regex(pattern);
        Match match = regex.Match(timeStr);
        if (!match.Success)
        {
            return defaultValue;
        }

        int year = int.Parse(match.Groups[1].Value);
        int month = int.Parse(match.Groups[2].Value);
        int day = int.Parse(match.Groups[3].Value);
        int hour = 23;
        int minute = 59;
        int second = 59;

        String result = year.ToString() + "-" + month.ToString() + "-" + day.ToString() + " ";
        result += hour.ToString() + "-" + minute.ToString() + '-' + second.ToString();
        return result;
    }

    /// <summary>
    /// The integer division drops the milliseconds, so the result is the last whole second of the
    /// stored day; a current time above it means the day is over.
    /// </summary>
    public long GetNextMidnightTimeSecs(string stateName, long defaultValue = 0)
    {
        string timeStr = GetNextMidnightTimeStr(stateName, "");
        if (timeStr == "")
        {
            return defaultValue;
        }

        string pattern = @"([0-9]+)-([0-9]+)-([0-9]+) ([0-9]+)-([0-9]+)-([0-9]+)";
        Regex regex = new Regex(pattern);
        Match match = regex.Match(timeStr);
        if (!match.Success)
        {
            return defaultValue;
        }

        int year = int.Parse(match.Groups[1].Value);
        int month = int.Parse(match.Groups[2].Value);
        int day = int.Parse(match.Groups[3].Value);
        int hour = 23;
        int minute = 59;
        int second = 59;
        int milli = 99;

        DateTime dateTime = new DateTime(year, month, day, hour, minute, second, milli);
        return dateTime.Ticks / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// With nothing dirty and no force, the callback gets null and no request is made. Otherwise,
    /// only the dirty keys are copied and sent. The dirty set is cleared as soon as the request is
    /// handed off, not when it completes, and a forced call with nothing dirty sends an empty
    /// dictionary.
    /// </summary>
    public CalvinorRequest? SaveInDb(Action<CalvinorRequest> callback = null, bool forced = false)
    {
        if (!forced && dirty.Count == 0)
        {
            if (callback != null)
            {
                callback(null);
            }

            return null;
        }

        Dictionary<string, string> newState = new Dictionary<string, string>();
        foreach (string d in dirty)
        {
            newState[d] = state[d];
        }

        CalvinorRequest request = CalvinorBackend.THIS.SetState(newState, callback);
        dirty.Clear();
        return request;
    }

    /// <summary>
    /// Example: if the server's "time" parses to 1000 seconds and the local clock has advanced 30
    /// seconds since the load, this returns 1030. It returns 0 when no server time is known.
    /// </summary>
    public long GetServerTimeSecs()
    {
        long serverTime = GetTimeSecs("time");
        if (serverTime == 0)
        {
            return 0;
        }

        long curTimeSecsLocal = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        return serverTime + curTimeSecsLocal - ServerTimeSecsLocal;
    }

    // ============
    // === NEW STATE FUNCTIONS

    public void SetChapterFinished()
    {
        AsBool().SetChapterState("Running", false);
        ChapterName = "";
        Variant = "";
        Screen = "";
    }

    // ===
    // === Chapter State FUNCTIONS

    public bool IsForcedChapter(string chapterName)
    {
        string[] chapters = ForcedChapter.Split(',');
        foreach (string chapter in chapters)
        {
            if (chapter.Trim() == chapterName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A chapter is open when it is forced or when its stored Opened flag is true; the default is
    /// false.
    /// </summary>
    public bool IsChapterOpened(string chapterName)
    {
        if (IsForcedChapter(chapterName))
        {
            return true;
        }
        return AsBool().GetGlobalState(chapterName + ".Opened");
    }

    public void SetChapterOpened(string chapterName, bool isOpened)
    {
        AsBool().SetGlobalState(chapterName + ".Opened", isOpened);
    }

    /// <summary>
    /// A non-empty ForcedVariant overrides the stored variant of every chapter; otherwise, an unset
    /// variant reads as "".
    /// </summary>
    public string? GetChapterVariant(string chapterName)
    {
        if (this.ForcedVariant != null && this.ForcedVariant != "")
        {
            return this.ForcedVariant;
        }
        return AsString().GetGlobalState(chapterName + ".Variant");
    }


    public void SetChapterVariant(string chapterName, string variantName)
    {
        AsString().SetGlobalState(chapterName + ".Variant", variantName);
    }

    /// <summary>
    /// An unset index reads as 0.
    /// </summary>
    public int GetChapterPuzzleIndex(string chapterName)
    {
        return AsInt().GetGlobalState(chapterName + ".PuzzleIndex");
    }

    public void SetChapterPuzzleIndex(string chapterName, int puzzleIndex)
    {
        AsInt().SetGlobalState(chapterName + ".PuzzleIndex", puzzleIndex);
    }

    /// <summary>
    /// True when no first start time is stored for that puzzle, or when the stored value can't be
    /// parsed.
    /// </summary>
    public bool IsChapterFirstStart(string chapterName, int puzzleIndex)
    {
        return GetTimeSecs(chapterName + "." + puzzleIndex.ToString() + ".first.start_time") == 0;
    }

    public bool IsChapterFirstEnd(string chapterName, int puzzleIndex)
    {
        return GetTimeSecs(chapterName + "." + puzzleIndex.ToString() + ".first.finished_time") == 0;
    }

    /// <summary>
    /// Checks the first finish time of the chapter's current puzzle index only.
    /// </summary>
    public bool IsChapterFinished(string chapterName)
    {
        return GetTimeSecs(chapterName + "." + GetChapterPuzzleIndex(chapterName).ToString() + ".first.finished_time") != 0;
    }

    public int GetChapterPuzzleCount(string chapterName)
    {
        return AsInt().GetGlobalState(chapterName + ".puzzles");
    }

    public void SetChapterPuzzleCount(string chapterName, int puzzleCount)
    {
        AsInt().SetGlobalState(chapterName + ".puzzles", puzzleCount);
    }

    public long GetLastStartTimeSecs(string chapterName, int puzzleIndex)
    {
        return GetTimeSecs(chapterName + "." + puzzleIndex.ToString() + ".last.start_time");
    }

    public long GetFirstFinishedTimeSecs(string chapterName, int puzzleIndex)
    {
        return GetTimeSecs(chapterName + "." + puzzleIndex.ToString() + ".first.finished_time");
    }

    public long GetLastFinishedTimeSecs(string chapterName, int puzzleIndex)
    {
        return GetTimeSecs(chapterName + "." + puzzleIndex.ToString() + ".last.finished_time");
    }

    /// <summary>
    /// Shares its key with the chapter-scoped "Running" that SetChapterFinished writes, because
    /// both resolve to chapterName + ".Running".
    /// </summary>
    public bool IsChapterRunning(string chapterName, bool defaultValue = false)
    {
        return AsBool().GetGlobalState(chapterName + ".Running", defaultValue);
    }

    public void SetChapterRunning(string chapterName, bool value)
    {
        AsBool().SetGlobalState(chapterName + ".Running", value);
    }

    public bool IsChapterLastRunFinished(string chapterName)
    {
        return AsBool().GetGlobalState(chapterName + ".LastRunFinished", true);
    }

    public void SetChapterLastRunFinished(string chapterName, bool value)
    {
        AsBool().SetGlobalState(chapterName + ".LastRunFinished", value);
    }

    /// <summary>
    /// Keys are copied first because SetFQN writes to the dictionary during the loop. The prefix
    /// includes the dot, so "C1." matches "C1.Opened" but not "C10.Opened". Matching keys are
    /// blanked and marked dirty, including the chapter's global Variant, PuzzleIndex, Opened and
    /// Running keys. The variant and puzzle index are then written back.
    /// </summary>
    public void ResetChapter(string chapterName, string toVariantName, int toPuzzleIndex = 0)
    {
        var keys = new List<String>(this.state.Keys);
        foreach (string key in keys)
        {
            if (key.StartsWith(chapterName + "."))
            {
                SetFQN(key, "");
            }
        }

        SetChapterVariant(chapterName, toVariantName);
        SetChapterPuzzleIndex(chapterName, toPuzzleIndex);
    }

    /// <summary>
    /// Blanks only the screen-variant keys of the given variant; the "*" screen keys shared by all
    /// variants are kept.
    /// </summary>
    public void ResetChapterScreens(string chapterName, string chapterVariant, int puzzleIndex)
    {
        var keys = new List<String>(this.state.Keys);
        foreach (string key in keys)
        {
            if (key.StartsWith(chapterName + "." + chapterVariant + ".SCR."))
            {
                SetFQN(key, "");
            }
        }
    }

    // ================
    // === GLOBAL FUNCTIONS

    public void RestartProfile(Action<CalvinorRequest> callback=null)
    {
        state.Clear();
        dirty.Clear();

        CalvinorBackend.THIS.ResetState((request) =>
        {
            SaveInDb(callback, forced:true);
        });
    }

    /// <summary>
    /// First, chapters with no variant are reset to their first variant and closed, and the first
    /// chapter is opened. With server time known, the current puzzle of every chapter is checked.
    /// Any puzzle without a first finish, or one finished on the current day without the debug or
    /// forced-variant override, stops all advancement. Otherwise, indices of 2 or more clear
    /// allShowed and lower ones clear allPlayed.
    /// </summary>
    public void EvaluateChapters(CalvinorChaptersSO chapters)
    {
        foreach (CalvinorChapterSO chapter in chapters.Chapters)
        {
            if (GetChapterVariant(chapter.ChapterName) == "")
            {
                if (chapter.Variants != null && chapter.Variants.Length > 0)
                {
                    ResetChapter(chapter.ChapterName, chapter.Variants[0], 0);
                    SetChapterOpened(chapter.ChapterName, false);
                }
            }
        }

        // The first chapter is always opened, even when server time is unavailable.
        if (!IsChapterOpened(chapters.Chapters[0].ChapterName))
        {
            SetChapterOpened(chapters.Chapters[0].ChapterName, true);
        }

        long curTimeSecs = GetServerTimeSecs();
        if (curTimeSecs == 0)
        {
            // NOTE: server time nedostupne
            return;
        }
        
        bool allShowed = true;
        bool allPlayed = true;
        foreach (CalvinorChapterSO chapter in chapters.Chapters)
        {
            int puzzleIndex = GetChapterPuzzleIndex(chapter.ChapterName);

            if (GetTimeSecs(chapter.ChapterName + "." + puzzleIndex.ToString() + ".first.finished_time") == 0)
            {
                // INFO - soucasny puzzle se nezobrazil alespon jednou
                allShowed = false;
                allPlayed = false;
                break;
            }

            // The override applies when the debug flag AlwaysPastMidnight is set or a variant is
            // forced, and it treats every finished puzzle as being from an earlier day.
            if (GetNextMidnightTimeSecs(chapter.ChapterName + "." + puzzleIndex.ToString() + ".first.finished_time") < curTimeSecs || (CalvinorDebugConfig.IsDebug && CalvinorDebugConfig.THIS.AlwaysPastMidnight || this.ForcedVariant != "") )
            {
                if (puzzleIndex >= 2)
                {
                    // INFO - prvni test je posledni hra
                    allShowed = false;
                }
                else if (puzzleIndex < 2)
                {
                    // INFO - v prubehu zobrazovani prvni hry
                    allPlayed = false;
                }
            }
            else
            {
                // INFO - soucasny puzzle se zobrazil na prvni hrani druhy den, compatible state server app
                allShowed = false;
                allPlayed = false;
                break;
            }
        }

        // Reached only when every chapter is at index 2 or higher: variants with more than one
        // entry move on cyclically. For example, with variants [A, B, C] and current C, the
        // chapter resets to A at index 0. Chapters with one variant aren't reset.
        if (allPlayed)
        {
            Debug.LogWarning("CalvinorState.EvaluateChapters: ADVANCING VARIANTS!");

            // INFO - inkrementace kazde kapitoly o 1
            foreach (CalvinorChapterSO chapter in chapters.Chapters)
            {
                if (chapter.Variants != null && chapter.Variants.Length > 1)
                {
                    string? chapterVariant = GetChapterVariant(chapter.ChapterName);

                    for (int i = 0; i < chapter.Variants.Length; i++)
                    {
                        string variantName = chapter.Variants[i];
                        if (chapterVariant == variantName)
                        {
                            // INFO - postoupi na dalsi variantu
                            int nextVariantIdx = (i + 1) % chapter.Variants.Length;
                            ResetChapter(chapter.ChapterName, chapter.Variants[nextVariantIdx], 0);
                            SetChapterOpened(chapter.ChapterName, false);

                            CalvinorBackend.THIS.LogAction("VARIANT ADVANCE", $"Kapitola {chapter.ChapterName} postoupila na obměnu {chapter.Variants[nextVariantIdx]}");
                            break;
                        }
                    }
                }
            }

            SetChapterOpened(chapters.Chapters[0].ChapterName, true);
            AsInt().SetGlobalState("LastShownPuzzlePiecesCount", 0);
        }
        else if (allShowed)
        {
            Debug.LogWarning("CalvinorState.EvaluateChapters: ADVANCING PUZZLE INDICES!");

            // INFO - inkrementace kazde kapitoly o 1
            foreach (CalvinorChapterSO chapter in chapters.Chapters)
            {
                int chapterPuzzleIndex = GetChapterPuzzleIndex(chapter.ChapterName);
                string? chapterVariant = GetChapterVariant(chapter.ChapterName);
                ResetChapter(chapter.ChapterName, chapterVariant, chapterPuzzleIndex + 1 );
                SetChapterOpened(chapter.ChapterName, false);
                
                CalvinorBackend.THIS.LogAction("ROUND ADVANCE", $"Kapitola {chapter.ChapterName} postoupila na kolo {chapterPuzzleIndex + 2}");
            }

            SetChapterOpened(chapters.Chapters[0].ChapterName, true);
        }
        else
        {
            // Opens chapters in order: chapter i opens when chapter i-1 is open and its current
            // puzzle has a first finish time, so in one pass the opening can carry through several
            // chapters.
            for (int i = 1; i < chapters.Chapters.Length; i++)
            {
                if (!IsChapterOpened(chapters.Chapters[i].ChapterName) && IsChapterOpened(chapters.Chapters[i - 1].ChapterName))
                {
                    string prevChapterName = chapters.Chapters[i - 1].ChapterName;

                    int puzzleIndex = GetChapterPuzzleIndex(prevChapterName);
                    if (!IsChapterFirstEnd(prevChapterName, puzzleIndex))
                    {
                        SetChapterOpened(chapters.Chapters[i].ChapterName, true);
                    }
                }
            }
        }
    }
}
