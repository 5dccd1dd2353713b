/*
 * Repeat button: records the click in WasClicked, sends CalvinorAction, then calls
 * SceneScript.THIS.RepeatClicked, which must be non-null here.
 */
using UnityEngine;

public class CalvinorRepeatButton : MonoBehaviour
{
    public bool WasClicked = false;

    public static CalvinorRepeatButton THIS
    {
        get => Singles.Get<CalvinorRepeatButton>();
    }

    public void Clicked()
    {
        WasClicked = true;
        gameObject.SendMessage("CalvinorAction");
        SceneScript.THIS.RepeatClicked();
    }
}
