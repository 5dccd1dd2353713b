using System;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// One call to the backend: the form fields sent, the keys to set, and the reply. Standalone
/// requests are done as soon as they are made; online ones hold their web request until
/// CalvinorBackend.Update finishes them.
/// </summary>
public class CalvinorRequest
{
    public Dictionary<string, string> FormDataValues = new Dictionary<string, string>();
    public Dictionary<string, string> RequestSetState = new Dictionary<string, string>();
    public string Response = "";
    /// <summary>
    /// Stays empty when the reply carries no keys or the request failed.
    /// </summary>
    public Dictionary<string, string> ResponseGetState = new Dictionary<string, string>();
    public Action<CalvinorRequest> Callback;

    /// <summary>
    /// The service name, for example "login" or "get_state".
    /// </summary>
    public string Service;
    public UnityWebRequest WebRequest;
    bool done = false;

    public CalvinorRequest(string service, Action<CalvinorRequest> callback)
    {
        Service = service;
        Callback = callback;
    }

    public bool IsDone()
    {
        return done;
    }

    /// <summary>
    /// Marks the request done and runs the caller's callback, whatever the result.
    /// </summary>
    public void Finish()
    {
        done = true;
        if (Callback != null)
        {
            Callback(this);
        }
    }
}
