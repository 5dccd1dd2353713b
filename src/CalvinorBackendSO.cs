/*
 * Config asset holding the backend base address and one file name per web service. Each
 * Get...Address method joins the base and a service name with one slash.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CalvinorBackendConfig", menuName = "Calvinor/Devel/Calvinor Backend Config", order = 1)]
public class CalvinorBackendSO : ScriptableObject
{
    /// <summary>
    /// Used as-is in every address, so a trailing slash here yields a double slash.
    /// </summary>
    public string BackendAddress = "https://backend.example/Services";

    public string WS_Login = "login.php";
    public string WS_Logout = "logout.php";

    public string WS_LogAction = "log_action.php";

    public string WS_SetState = "set_state.php";
    public string WS_ResetState = "reset_state.php";
    public string WS_GetState = "get_state.php";

    public string WS_StartChapter = "start_chapter.php";
    public string WS_EndChapter = "end_chapter.php";

    /// <summary>
    /// Example: a base ending in "/Services" with WS_Login "login.php" gives
    /// ".../Services/login.php". The other getters follow the same pattern.
    /// </summary>
    public string GetLoginAddress()
    {
        return BackendAddress + "/" + WS_Login;
    }

    public string GetLogoutAddress()
    {
        return BackendAddress + "/" + WS_Logout;
    }

    public string GetLogActionAddress()
    {
        return BackendAddress + "/" + WS_LogAction;
    }

    /// <summary>
    /// The doubled "Get" is the getter prefix plus the service name. It returns the WS_GetState
    /// address.
    /// </summary>
    public string GetGetStateAddress()
    {
        return BackendAddress + "/" + WS_GetState;
    }

    public string GetSetStateAddress()
    {
        return BackendAddress + "/" + WS_SetState;
    }
    
    public string GetResetStateAddress()
    {
        return BackendAddress + "/" + WS_ResetState;
    }

    public string GetStartChapterAddress()
    {
        return BackendAddress + "/" + WS_StartChapter;
    }

    public string GetEndChapterAddress()
    {
        return BackendAddress + "/" + WS_EndChapter;
    }

}
