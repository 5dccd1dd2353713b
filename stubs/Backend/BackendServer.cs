// Stand-in for the game's web backend (the PHP services that CalvinorBackendSO names); not the real backend.
// It answers form POSTs at /Services/<file>.php with the JSON of CalvinorBackEndTypes.cs and keeps
// each user's state in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

public class BackendServer
{
    const string TIME_FORMAT = "yyyy-MM-dd HH-mm-ss";
    static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    HttpListener listener = new HttpListener();
    Thread thread;
    // Requests are handled one at a time on the listener thread, so these need no lock.
    Dictionary<string, string> sessions = new Dictionary<string, string>();
    Dictionary<string, Dictionary<string, string>> states = new Dictionary<string, Dictionary<string, string>>();

    public static BackendServer Start(int port)
    {
        BackendServer server = new BackendServer();
        server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.listener.Start();
        server.thread = new Thread(server.Serve) { IsBackground = true };
        server.thread.Start();
        return server;
    }

    public void Stop()
    {
        listener.Close();
        thread.Join();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return; // the listener was stopped
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("backend: " + e.Message);
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        NameValueCollection form = HttpUtility.ParseQueryString(body);
        string path = context.Request.Url.AbsolutePath;
        object reply;
        if (context.Request.HttpMethod == "POST" && path.StartsWith("/Services/"))
        {
            reply = Answer(path.Substring("/Services/".Length), form);
        }
        else
        {
            context.Response.StatusCode = 404;
            reply = Error("not_found", "No service at " + path + ".");
        }

        byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(reply, JSON);
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    object Answer(string file, NameValueCollection form)
    {
        if (file == "login.php")
        {
            string name = form["user"] ?? "";
            if (name == "")
            {
                return Error("empty_user", "User name is empty.");
            }
            string newSession = Guid.NewGuid().ToString("N");
            sessions[newSession] = name;
            return Ok(new Dictionary<string, string> { ["session"] = newSession });
        }

        string session = form["session"] ?? "";
        if (!sessions.TryGetValue(session, out string user))
        {
            return Error("unknown_session", "Unknown session '" + session + "'.");
        }
        if (!states.TryGetValue(user, out Dictionary<string, string> state))
        {
            state = states[user] = new Dictionary<string, string>();
        }

        switch (file)
        {
            case "logout.php":
                sessions.Remove(session);
                return Ok(new Dictionary<string, string>());
            case "log_action.php":
                Console.WriteLine("[" + DateTime.Now.ToString(TIME_FORMAT, CultureInfo.InvariantCulture) + "][USER=" + user
                    + "][CHPN=" + form["chapter_name"] + "][VN=" + form["variant_name"] + "][SN=" + form["screen_name"]
                    + "][AT=" + form["action_type"] + "]: " + form["action_info"]);
                return Ok(new Dictionary<string, string>());
            case "set_state.php":
                foreach (string key in form.AllKeys.Where(k => k != null && k.StartsWith("state[") && k.EndsWith("]")))
                {
                    state[key.Substring(6, key.Length - 7)] = form[key];
                }
                return Ok(new Dictionary<string, string>());
            case "reset_state.php":
                state.Clear();
                return Ok(new Dictionary<string, string>());
            case "get_state.php":
                // query_json is not read: every stored key is given.
                Dictionary<string, string> all = new Dictionary<string, string>(state);
                all["time"] = Now();
                return Ok(all.Select(kv => Item(kv.Key, kv.Value)).ToList());
            case "start_chapter.php":
                return Chapter(state, form, "start_time");
            case "end_chapter.php":
                return Chapter(state, form, "finished_time");
        }
        return Error("unknown_service", "Unknown service '" + file + "'.");
    }

    /// <summary>
    /// Any first_run other than "false" counts as the first run, as in CalvinorBackendStandalone.
    /// </summary>
    object Chapter(Dictionary<string, string> state, NameValueCollection form, string what)
    {
        string run = (form["first_run"] ?? "false").ToLowerInvariant() != "false" ? "first" : "last";
        string key = form["chapter_name"] + "." + form["puzzle_index"] + "." + run + "." + what;
        state[key] = Now();
        return Ok(new[] { Item(key, state[key]) });
    }

    static string Now()
    {
        return DateTime.Now.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
    }

    static object Item(string key, string value)
    {
        return new Dictionary<string, string> { ["key"] = key, ["value"] = value };
    }

    static object Ok(object data)
    {
        return new Dictionary<string, object> { ["result"] = "Ok", ["data"] = data };
    }

    static object Error(string code, string msg)
    {
        return new Dictionary<string, object>
        {
            ["result"] = "Error",
            ["data"] = new Dictionary<string, string> { ["severity"] = "error", ["error_code"] = code, ["msg"] = msg },
        };
    }
}
