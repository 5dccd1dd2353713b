/*
 * On click, sends CalvinorAction and then switches to the scene named in PuzzleSceneToStart.
 */
using UnityEngine;

public class CalvinorPuzzleButton : MonoBehaviour
{
    public string PuzzleSceneToStart;

    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");
        SceneSwitcherController.THIS.SwitchToScene(PuzzleSceneToStart);
    }
}
