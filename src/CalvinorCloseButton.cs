using UnityEngine;

public class CalvinorCloseButton : MonoBehaviour
{
    /// <summary>
    /// Unlike the other buttons, this sends no CalvinorAction message before notifying the controller.
    /// </summary>
    public void Clicked()
    {
        CalvinorController.THIS.ChapterInterrupted();
    }
}
