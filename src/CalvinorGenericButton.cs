/*
 * Button whose click sends CalvinorAction to its GameObject and then invokes OnClick. SwitchScene
 * lets an OnClick listener change scene through SceneSwitcherController.
 */
using UnityEngine;
using UnityEngine.Events;

public class CalvinorGenericButton : MonoBehaviour
{
    public UnityEvent OnClick;

    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");
        
        // CalvinorAction receivers run before the OnClick listeners.
        OnClick.Invoke();
    }

    public void SwitchScene(string sceneName)
    {
        SceneSwitcherController.THIS.SwitchToScene(sceneName);
    }
}
