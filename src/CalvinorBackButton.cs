/*
 * Back button. At Start it hides itself when CalvinorController reports no back step. On click, or
 * on Backspace release, it sends CalvinorAction and asks the controller to go back.
 */
using UnityEngine;

public class CalvinorBackButton : MonoBehaviour
{
    public bool AllowToMoveByPressingBackspace = true;

    public void Start()
    {
        if (!CalvinorController.THIS.ChapterScene_CanDoBack())
        {
            gameObject.SetActive(false);
        }
    }
    public void Update()
    {
        if (AllowToMoveByPressingBackspace && Input.GetKeyUp(KeyCode.Backspace))
        {
            // Backspace is ignored while the scene script runs any action other than SAWaitNext.
            // With no SceneScript, or no current action, it goes through.
            if (SceneScript.THIS != null && SceneScript.THIS.Action != null && !(SceneScript.THIS.Action is SAWaitNext))
                return;

            Clicked();
        }
    }

    public void Clicked()
    {
        // Sent before navigating, so CalvinorAction receivers run while the current scene is still
        // active.
        gameObject.SendMessage("CalvinorAction");
        CalvinorController.THIS.ChapterScene_DoBack();
    }
}
