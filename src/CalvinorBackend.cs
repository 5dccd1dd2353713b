/*
 * Sends each player request, from login to chapter end, through one path. NewRequest fills the
 * shared form fields. Send either runs the standalone handler and finishes at once, or posts a
 * form and queues the request; Update then finishes queued requests whose web request is done.
 * ReadReply parses the JSON reply by service into ResponseGetState. Finish stores a session from a
 * login reply before running the request's own finish step. THIS finds or creates the instance and
 * keeps it across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends the player's requests to the backend. Standalone, CalvinorBackendStandalone handles each
/// one at once and its callback runs inside the call. Online, each one is a form POST to the
/// matching Config address, finished by Update in a later frame.
/// </summary>
public class CalvinorBackend : MonoBehaviour
{
    /// <summary>
    /// The cached instance behind THIS, set on its first use.
    /// </summary>
    private static CalvinorBackend _THIS = null;

    public CalvinorBackendSO Config;
    /// <summary>
    /// BuildKept sets this to false when a backend address is given.
    /// </summary>
    public bool Standalone = true;
    public bool LoggedIn = false;

    /// <summary>
    /// Cleared by Logout; NewRequest copies it into each request.
    /// </summary>
    string session = "";
    /// <summary>
    /// Online requests still waiting for their web reply; only Update removes them.
    /// </summary>
    List<CalvinorRequest> pending = new List<CalvinorRequest>();

    public static CalvinorBackend THIS
    {
        get
        {
            if (_THIS != null)
            {
                return _THIS;
            }

            // If nothing is cached, the first existing component is used, or else a new object
            // named CalvinorBackend is created. DontDestroyOnLoad runs on each such lookup, so a
            // backend found in a scene also survives loads.
            _THIS = FindObjectOfType<CalvinorBackend>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = nameof(CalvinorBackend);
                _THIS = go.AddComponent<CalvinorBackend>();
            }

            DontDestroyOnLoad(_THIS);
            return _THIS;
        }
    }

    public void Login(string user, string password, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest("login", callback);
        request.FormDataValues["user"] = user;
        request.FormDataValues["password"] = password;
        // The address is passed as a function, so Config is read only when a request goes online.
        Send(request, CalvinorBackendStandalone.DoLogin, () => Config.GetLoginAddress());
    }

    /// <summary>
    /// The request carries the old session; LoggedIn and the session are cleared at once.
    /// </summary>
    public void Logout(Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest("logout", callback);
        LoggedIn = false;
        session = "";
        Send(request, CalvinorBackendStandalone.DoLogout, () => Config.GetLogoutAddress());
    }

    public CalvinorRequest LogAction(string actionType, string actionInfo, Action<CalvinorRequest> callback = null)
    {
        CalvinorRequest request = NewRequest("log_action", callback);
        request.FormDataValues["action_type"] = actionType;
        request.FormDataValues["action_info"] = actionInfo;
        // Returns the request, and the callback defaults to null.
        return Send(request, CalvinorBackendStandalone.DoLogAction, () => Config.GetLogActionAddress());
    }

    public void GetState(string query, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest("get_state", callback);
        request.FormDataValues["query_json"] = query;
        Send(request, CalvinorBackendStandalone.DoGetState, () => Config.GetGetStateAddress());
    }

    public CalvinorRequest SetState(Dictionary<string, string> state, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest("set_state", callback);
        // The state goes in RequestSetState, not in the form fields. Send posts each pair as
        // state[key], so IntroSeen=yes becomes state[IntroSeen]=yes.
        request.RequestSetState = state;
        return Send(request, CalvinorBackendStandalone.DoSetState, () => Config.GetSetStateAddress());
    }

    public void ResetState(Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest("reset_state", callback);
        Send(request, CalvinorBackendStandalone.DoResetState, () => Config.GetResetStateAddress());
    }

    public void StartChapter(string chapterName, string variantName, int puzzleIndex, bool firstRun, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewChapterRequest("start_chapter", chapterName, variantName, puzzleIndex, firstRun, callback);
        Send(request, CalvinorBackendStandalone.DoStartChapter, () => Config.GetStartChapterAddress());
    }

    public void EndChapter(string chapterName, string variantName, int puzzleIndex, bool firstRun, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewChapterRequest("end_chapter", chapterName, variantName, puzzleIndex, firstRun, callback);
        Send(request, CalvinorBackendStandalone.DoEndChapter, () => Config.GetEndChapterAddress());
    }

    /// <summary>
    /// Every request carries the session (empty before login) and the running chapter, variant and
    /// screen.
    /// </summary>
    private CalvinorRequest NewRequest(string service, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = new CalvinorRequest(service, callback);
        request.FormDataValues["session"] = session;
        // These come from CalvinorState. NewChapterRequest then overwrites chapter and variant
        // with the chapter being started or ended.
        request.FormDataValues["chapter_name"] = CalvinorState.THIS.ChapterName;
        request.FormDataValues["variant_name"] = CalvinorState.THIS.Variant;
        request.FormDataValues["screen_name"] = CalvinorState.THIS.Screen;
        return request;
    }

    private CalvinorRequest NewChapterRequest(string service, string chapterName, string variantName, int puzzleIndex, bool firstRun, Action<CalvinorRequest> callback)
    {
        CalvinorRequest request = NewRequest(service, callback);
        request.FormDataValues["chapter_name"] = chapterName;
        request.FormDataValues["variant_name"] = variantName;
        // The puzzle index is sent as a decimal string and first_run as "true" or "false".
        request.FormDataValues["puzzle_index"] = puzzleIndex.ToString();
        request.FormDataValues["first_run"] = firstRun ? "true" : "false";
        return request;
    }

    private CalvinorRequest Send(CalvinorRequest request, Action<CalvinorRequest> standalone, Func<string> address)
    {
        if (Standalone)
        {
            // The handler fills the reply synchronously, and Finish runs before Send returns, so
            // the caller's callback has already run when the call ends.
            standalone(request);
            Finish(request);
            return request;
        }

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> field in request.FormDataValues)
        {
            form.AddField(field.Key, field.Value);
        }
        foreach (KeyValuePair<string, string> field in request.RequestSetState)
        {
            form.AddField("state[" + field.Key + "]", field.Value);
        }
        // SendWebRequest starts the transfer without waiting; Update finishes the request in a
        // later frame.
        request.WebRequest = UnityWebRequest.Post(address(), form);
        request.WebRequest.SendWebRequest();
        pending.Add(request);
        return request;
    }

    void Update()
    {
        // A callback may send new requests, so the list is copied first.
        foreach (CalvinorRequest request in pending.ToArray())
        {
            // Unfinished requests stay for a later frame. Finished ones are removed before their
            // callback, so a request sent from a callback only joins the list.
            if (!request.WebRequest.isDone)
            {
                continue;
            }
            pending.Remove(request);
            ReadReply(request);
            Finish(request);
        }
    }

    private void ReadReply(CalvinorRequest request)
    {
        UnityWebRequest web = request.WebRequest;
        // A failed connection is logged and adds no reply data. Update still calls Finish, so
        // callbacks run on failure too.
        if (web.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"{nameof(CalvinorBackend)}[{request.Service}] connection failed: {web.error}");
            return;
        }

        // The raw reply is kept in Response whatever the service.
        string text = request.Response = web.downloadHandler.text;
        bool ok;
        switch (request.Service)
        {
            case "login":
                ResponseLogin login = Parse<ResponseLogin>(text);
                ok = login != null && login.result == "Ok";
                // A session is stored only from an Ok reply with a non-empty session, and Finish
                // uses its presence to log in.
                if (ok && login.data != null && !string.IsNullOrEmpty(login.data.session))
                {
                    request.ResponseGetState["session"] = login.data.session;
                }
                break;
            case "get_state":
            case "start_chapter":
            case "end_chapter":
                // These three services return key/value pairs, which are copied into
                // ResponseGetState. A key that appears twice keeps its last value.
                ResponseGetState state = Parse<ResponseGetState>(text);
                ok = state != null && state.result == "Ok";
                if (ok && state.data != null)
                {
                    foreach (KeyValue item in state.data)
                    {
                        request.ResponseGetState[item.key] = item.value;
                    }
                }
                break;
            default:
                // Other services only report whether the result was Ok.
                ResponseError reply = Parse<ResponseError>(text);
                ok = reply != null && reply.result == "Ok";
                break;
        }

        if (!ok)
        {
            // The reply is parsed again as an error so its msg can be logged; if that fails, the
            // raw text is logged instead.
            ResponseError error = Parse<ResponseError>(text);
            Debug.LogError($"{nameof(CalvinorBackend)}[{request.Service}] failed: " + (error != null && error.data != null ? error.data.msg : text));
        }
    }

    /// <summary>
    /// An error reply's "data" is an object where an Ok reply may hold a list, so a reply that does
    /// not fit the type gives null.
    /// </summary>
    private static T Parse<T>(string text) where T : class
    {
        try
        {
            return JsonUtility.FromJson<T>(text);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// A login that brought back a session logs the player in before the callback runs.
    /// </summary>
    private void Finish(CalvinorRequest request)
    {
        // Both the standalone and the online path finish through here, so a login sets LoggedIn
        // the same way on either.
        if (request.Service == "login" && request.ResponseGetState.TryGetValue("session", out string newSession))
        {
            session = newSession;
            LoggedIn = true;
        }
        request.Finish();
    }

    void OnApplicationQuit()
    {
        if (LoggedIn)
        {
            // Logs out on quit only when logged in, and with no callback.
            Logout(null);
        }
    }

    void OnDestroy()
    {
        // Passes this object's destruction on to CalvinorBackendStandalone's static OnDestroy.
        CalvinorBackendStandalone.OnDestroy();
    }
}
