using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CalvinorLoginButton : MonoBehaviour
{
    /// <summary>
    /// Does nothing when no LoginController exists. No CalvinorAction is sent.
    /// </summary>
    public void Clicked()
    {
        LoginController.THIS?.Login();
    }
    public void Restart()
    {
        LoginController.THIS?.LoginAndRestart();
    }
}
