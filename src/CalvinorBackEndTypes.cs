using System;
using System.Collections.Generic;

/// <summary>
/// Implements class *Data names as per the CalvinorBackend* API used in request.Response string
/// </summary>

[Serializable]
public class ErrorData
{
    public string severity;
    public string error_code;
    public string msg;
}

[Serializable]
public class ResponseError
{
    public string result;
    public ErrorData data;
    public string text;
}

[Serializable]
public class KeyValue
{
    public string key;
    public string value;
}

[Serializable]
public class ResponseGetState
{
    /// <summary>
    /// JsonUtility cannot serialize a Dictionary, so the state is sent as a list of key and value
    /// pairs.
    /// </summary>
    public string result;
    // API does not really have state as Dictionary due to JSON restrictions so make it a list for easier implementation
    public List<KeyValue> data; 
    public string text;
}

/// <summary>
/// An empty class stands for the empty "data" object in the response.
/// </summary>
[Serializable]
public class LogActionData
{
    //Empty indeed
}

[Serializable]
public class ResponseLogAction
{
    public string result;
    public LogActionData data;
    public string text;
}

[Serializable]
public class LoginData
{
    public string session;
}

[Serializable]
public class ResponseLogin
{
    public string result;
    public LoginData data;
    public string text;
}

[Serializable]
public class LogoutData
{
    // Empty indeed
}

[Serializable]
public class ResponseLogout
{
    public string result;
    public LogoutData data;
    public string text;
}


[Serializable]
public class ResetStateData
{
    // Empty indeed
}

[Serializable]
public class ResponseResetState
{
    public string result;
    public ResetStateData data;
    public string text;
}

[Serializable]
public class SetStateData
{
    // Empty indeed
}

[Serializable]
public class ResponseSetState
{
    public string result;
    public SetStateData data;
    public string text;
}
