using UnityEngine;

public class DialogNoButton : MonoBehaviour
{
    /// <summary>
    /// Forwards to Dialogs. Unlike the other buttons, this sends no CalvinorAction.
    /// </summary>
    public void Clicked()
    {
        Dialogs.THIS.NoClicked();
    }
}
