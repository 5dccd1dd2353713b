using UnityEngine;

/// <summary>
/// On the object tagged "SmileScale": keeps the chosen smiley, null until one is chosen.
/// </summary>
public class SmileScaleController : MonoBehaviour
{
    public CalvinorSmileButton Selected;

    public void ButtonSelected(CalvinorSmileButton button)
    {
        Selected = button;
    }
}
