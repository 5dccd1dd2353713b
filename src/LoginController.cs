using UnityEngine;
using TMPro;

/// <summary>
/// Logs in with the texts of its input fields and opens SceneToSwitchToAfterLogin once logged in.
/// A failed login stays on the login screen.
/// </summary>
public class LoginController : MonoBehaviour
{
    public static LoginController THIS => Singles.Get<LoginController>();

    public TMP_InputField UserName;
    public TMP_InputField Password;
    public string SceneToSwitchToAfterLogin = "0.05_MENU";

    bool restartWhenLoaded = false;

    /// <summary>
    /// The profile is reset only once CalvinorState has loaded the state after the login, so that
    /// load cannot bring the old state back.
    /// </summary>
    void Update()
    {
        if (restartWhenLoaded && CalvinorState.THIS.IsLoaded())
        {
            restartWhenLoaded = false;
            CalvinorState.THIS.RestartProfile((request) =>
            {
                // The reset profile has no chapter opened until the chapters are evaluated again.
                CalvinorState.THIS.EvaluateChapters(CalvinorController.THIS.Chapters);
                SceneSwitcherController.THIS.SwitchToScene(SceneToSwitchToAfterLogin);
            });
        }
    }

    public void Login()
    {
        CalvinorBackend.THIS.Login(UserName.text, Password.text, (request) =>
        {
            if (CalvinorBackend.THIS.LoggedIn)
            {
                SceneSwitcherController.THIS.SwitchToScene(SceneToSwitchToAfterLogin);
            }
        });
    }

    /// <summary>
    /// Logs in like Login, then resets the profile before opening the scene.
    /// </summary>
    public void LoginAndRestart()
    {
        CalvinorBackend.THIS.Login(UserName.text, Password.text, (request) =>
        {
            restartWhenLoaded = CalvinorBackend.THIS.LoggedIn;
        });
    }
}
