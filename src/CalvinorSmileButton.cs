using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Mood button: on click it sends CalvinorAction and, if one exists, passes itself with its
/// MoodValue to the SmileScaleController.
/// </summary>
public class CalvinorSmileButton : MonoBehaviour
{
    public int MoodValue;
    
    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");
        FindObjectOfType<SmileScaleController>()?.ButtonSelected(this);
    }
}
