/*
 * Serves the backend requests locally: each public Do method reads form fields from a
 * CalvinorRequest, appends a line to a log file, reads or changes a key/value player state, and
 * fills in the request's response. The state is cached in a static dictionary that is loaded
 * lazily from one PlayerPrefs string of "key=value" items joined by a separator. AddState only
 * changes the cache and CommitState writes the whole cache back, so a method that adds values must
 * commit afterwards. The log writer is opened on first use and closed by OnDestroy.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class CalvinorBackendStandalone
{
    private const string PREF_STATE = "CalvinorState";
    /// <summary>
    /// The log sits in Unity's persistent data folder, so it survives between runs of the app.
    /// </summary>
    private static string LogFile = Application.persistentDataPath + "/CalvinorLog.txt";
    private static StreamWriter LogWriter = null;
    /// <summary>
    /// Keys and values must not contain this separator, or GetState splits them into separate items
    /// when it reloads the state.
    /// </summary>
    private static string STATE_SEPARATOR = "||:||";
    /// <summary>
    /// "HH" is the 24-hour clock, so 14:05 comes out as "2024-01-01 14-05-00".
    /// </summary>
    private static readonly string DATETIME_FORMAT = "yyyy-MM-dd HH-mm-ss";

    /// <summary>
    /// Stays null until the first GetState call, which loads it from PlayerPrefs; every later read
    /// and write goes through this cached dictionary.
    /// </summary>
    private static Dictionary<string, string> STATE = null;

    /// <summary>
    /// Wraps the JsonUtility serialisation of the struct as the "data" field beside "result":"Ok".
    /// </summary>
    private static void SetResponse<T>(CalvinorRequest request, T data) where T : struct
    {
        request.Response = "{\"result\":\"Ok\",\"data\":" + JsonUtility.ToJson(data) + "}";
    }

    /// <summary>
    /// Besides the response text, it replaces ResponseGetState with a new dictionary that holds
    /// only this one key and value.
    /// </summary>
    private static void SetResponse(CalvinorRequest request, string key, string value)
    {
        request.Response = "{\"result\":\"Ok\",\"data\": [\"" + key + "\":\"" + value + "\"]}";
        request.ResponseGetState = new Dictionary<string, string>();
        request.ResponseGetState[key] = value;
    }

    private static void SetResponseOk(CalvinorRequest request)
    {
        request.Response = "{\"result\":\"Ok\",\"data\":[]}";
    }

    public static void DoLogin(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        // The login is logged with empty chapter and variant names and "0.01 LOGIN" in the
        // screen-name slot.
        PlayerAction(Session, "", "", "0.01 LOGIN", "LOG IN", "Player just logged in.");
        // The answer always carries the session "standalone", whatever session the request sent.
        SetResponse(request, "session", "standalone");
    }

    public static void DoLogout(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        PlayerAction(Session, "", "", "", "LOG OUT", "Player just logged out.");
        SetResponseOk(request);
    }

    public static void DoLogAction(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        GetFormData(request, "action_type", out string ActionType);
        GetFormData(request, "action_info", out string ActionInfo);

        PlayerAction(Session, ChapterName, VariantName, ScreenName, ActionType, ActionInfo);
        SetResponseOk(request);
    }

    public static void DoGetState(CalvinorRequest request)
    {
        // If query_json is missing it defaults to "*", the only query handled here; any other
        // value throws.
        GetFormData(request, "query_json", out string Query, "*");
        if (Query == "*")
        {
            request.ResponseGetState = GetState();
            // GetState returns the cached dictionary itself, so this "time" entry goes into the
            // cache and is persisted by the next CommitState.
            request.ResponseGetState["time"] = System.DateTime.Now.ToString(DATETIME_FORMAT);
        }
        else
        {
            throw new System.Exception("NOT IMPLEMENTED!");
        }

        SetResponseOk(request);
    }

    public static void DoResetState(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        // Empties the cache; SetState with no argument then saves a state that holds only a "time"
        // entry.
        GetState().Clear();
        SetState();

        PlayerAction(Session, ChapterName, VariantName, ScreenName, "RESET STATE", "");
        SetResponseOk(request);
    }

    public static void DoSetState(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        Dictionary<string, string> StateToSet = request.RequestSetState;
        foreach (string key in StateToSet.Keys)
        {
            string value = StateToSet[key];
            // Drops the first and last characters when the value begins with a quote, so "\"abc\""
            // is stored as abc. A lone "\"" is kept as it is.
            if (value.Length > 1 && value[0] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }
            AddState(key, value);
            PlayerAction(Session, ChapterName, VariantName, ScreenName, "SET STATE", "[" + key + "] => " + value);
        }
        // One commit after the loop writes all the new keys in a single PlayerPrefs save.
        CommitState();
        SetResponseOk(request);
    }

    public static void DoStartChapter(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        // A missing puzzle_index gives keys such as "C1..last.start_time" for chapter C1.
        GetFormData(request, "puzzle_index", out string puzzle_index, "");
        GetFormData(request, "first_run", out string first_run, "false");
        string date = System.DateTime.Now.ToString(DATETIME_FORMAT);

        // Any first_run value except "false", in any case, counts as a first run. With chapter C1,
        // index 2 and "True", the key is "C1.2.first.start_time". An empty value also counts, but
        // a missing field defaults to "false".
        if (first_run.ToLower() != "false")
        {
            AddState(ChapterName + "." + puzzle_index + ".first.start_time", date);
            SetResponse(request, ChapterName + "." + puzzle_index + ".first.start_time", date);
        }
        else
        {
            AddState(ChapterName + "." + puzzle_index + ".last.start_time", date);
            SetResponse(request, ChapterName + "." + puzzle_index + ".last.start_time", date);
        }

        CommitState();
    }

    public static void DoEndChapter(CalvinorRequest request)
    {
        ReadRequest(request, out string Session, out string ChapterName, out string VariantName, out string ScreenName);

        GetFormData(request, "puzzle_index", out string puzzle_index, "");
        GetFormData(request, "first_run", out string first_run, "false");
        string date = System.DateTime.Now.ToString(DATETIME_FORMAT);

        if (first_run.ToLower() != "false")
        {
            AddState(ChapterName + "." + puzzle_index + ".first.finished_time", date);
            SetResponse(request, ChapterName + "." + puzzle_index + ".first.finished_time", date);
        }
        else
        {
            AddState(ChapterName + "." + puzzle_index + ".last.finished_time", date);
            SetResponse(request, ChapterName + "." + puzzle_index + ".last.finished_time", date);
        }
        // As in DoStartChapter, the new time is only persisted by this commit.
        CommitState();
    }

    private static void PlayerAction(string sessionId, string chapterName, string variantName, string screenName, string actionType, string actionInfo = "")
    {
        if (LogWriter == null)
        {
            // Opened in append mode, so each run adds to the lines already in the log.
            LogWriter = File.AppendText(LogFile);
        }
        // The timestamp uses DateTime's default ToString, not DATETIME_FORMAT. An empty actionInfo
        // leaves out the ": " suffix.
        LogWriter.WriteLine("[TS=" + System.DateTime.Now.ToString() + "][SID=" + sessionId + "][CHPN=" + chapterName + "][VN=" + variantName + "][SN=" + screenName + "][AT=" + actionType + "]" + (actionInfo == "" ? "" : (": " + actionInfo)));
        // Flushing after every line keeps the file current even if the writer is never closed.
        LogWriter.Flush();
    }

    /// <summary>
    /// Sets player state - either fully (by deleting state and setting new values, if specified) or partially reseting added state with new
    /// </summary>
    /// <param name="values">If specified, this is the new state to save, otherwise state is fully deleted. Defaults to null.</param>
    private static void SetState(Dictionary<string, string> values = null)
    {
        // Builds "key=value" items joined by STATE_SEPARATOR; for example {a:1, b:2} becomes
        // "a=1||:||b=2".
        string state = "";
        if (values != null)
        {
            foreach (string key in values.Keys)
            {
                string value = values[key];
                if (state != "")
                {
                    state += STATE_SEPARATOR;
                }
                state += key + "=" + value;
            }
        }
        if (state == "")
        {
            // A null or empty dictionary removes the saved key, which is then written back holding
            // only "time=" plus CalvinorState.THIS.ServerTimeStr.
            PlayerPrefs.DeleteKey(PREF_STATE);
            state = "time=" + CalvinorState.THIS.ServerTimeStr;
        }
        PlayerPrefs.SetString(PREF_STATE, state);
        PlayerPrefs.Save();
        Debug.LogWarning("PREF_STATE = " + state);
    }

    /// <summary>
    /// Commits last state to the persistence
    /// </summary>
    private static void CommitState()
    {
        // Makes sure STATE is loaded, since a null STATE would make SetState save only the time
        // entry.
        GetState();
        SetState(STATE);
    }

    /// <summary>
    /// Adds a new value to state
    /// </summary>
    /// <param name="key">the key for value, i.e. the name</param>
    /// <param name="value">the value of the key</param>
    private static void AddState(string key, string value)
    {
        // Loads the cache first, so the indexer below never runs on a null STATE.
        GetState();
        STATE[key] = value;
    }

    /// <summary>
    /// Gets a state either from local cache of state (STATE variable) or from persistence
    /// </summary>
    /// <returns>The read state.</returns>
    private static Dictionary<string, string> GetState()
    {
        if (STATE != null)
            return STATE;

        string savedState = PlayerPrefs.GetString(PREF_STATE, "");
        // RemoveEmptyEntries means an empty saved string, or doubled separators, produce no items.
        string[] stateItems = savedState.Split(new string[] { STATE_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> state = new Dictionary<string, string>();
        foreach (string item in stateItems)
        {
            // Items without a usable key are skipped; a later duplicate key overwrites an earlier
            // one.
            if (ReadState(item, out var key, out var value))
            {
                state[key] = value;
            }
        }
        // Stores the parsed dictionary in STATE and returns it in one step.
        return STATE = state;
    }

    /// <summary>
    /// Reads the state (the key and value) in one state item
    /// </summary>
    /// <returns><c>true</c>, if state was read, <c>false</c> otherwise (when the state item is invalid).</returns>
    /// <param name="state">State - i.e., the state item</param>
    /// <param name="key">Key, i.e. the key of the state item</param>
    /// <param name="value">Value, i.e., the value of the key in the state item</param>
    private static bool ReadState(string state, out string key, out string value)
    {
        key = "";
        value = "";
        int eqIdx = state.IndexOf('=');
        // Splits at the first '=' only. "a.b=1=2" gives key "a.b" and value "1=2", while "=x" or
        // "abc" is rejected.
        if (eqIdx <= 0)
            return false;
        key = state.Substring(0, eqIdx);
        value = state.Substring(eqIdx + 1);
        return true;
    }

    private static void GetFormData(CalvinorRequest request, string key, out string value, string defaultValue = "")
    {
        // A field that is absent from FormDataValues takes defaultValue; one that is present keeps
        // its value even if it is empty.
        if (!request.FormDataValues.TryGetValue(key, out string val))
        {
            value = defaultValue;
        }
        else
        {
            value = val;
        }
    }

    private static void ReadRequest(CalvinorRequest request, out string Session, out string ChapterName, out string VariantName, out string ScreenName)
    {
        // Missing request fields all become empty strings, which PlayerAction writes as empty log
        // fields.
        GetFormData(request, "session", out Session, "");
        GetFormData(request, "chapter_name", out ChapterName, "");
        GetFormData(request, "variant_name", out VariantName, "");
        GetFormData(request, "screen_name", out ScreenName, "");
    }

    internal static void OnDestroy()
    {
        // Flushes and closes the log file if PlayerAction ever opened it.
        if (LogWriter != null)
        {
            LogWriter.Flush();
            LogWriter.Close();
        }
    }
}
