/*
 * Next button. On click, or on Space release, it sends CalvinorAction and tells the current
 * SceneScript that next was pressed.
 */
using UnityEngine;

public class CalvinorNextButton : MonoBehaviour
{
    public bool AllowToMoveByPressingSpace = true;

    public void Update()
    {
        if (AllowToMoveByPressingSpace && Input.GetKeyUp(KeyCode.Space))
        {
            // Space is ignored while the scene script runs any action other than SAWaitNext.
            if (SceneScript.THIS != null && SceneScript.THIS.Action != null && !(SceneScript.THIS.Action is SAWaitNext))
                return;

            Clicked();
        }
    }

    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");
        // With no SceneScript, the click only sends CalvinorAction.
        SceneScript.THIS?.NextClicked();
    }
}
