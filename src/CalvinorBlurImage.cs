using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The blur overlay, on an object with an Image: the blur strength is the Image material's "_Size"
/// value and the tint is the Image colour.
/// </summary>
public class CalvinorBlurImage : MonoBehaviour
{
    public float GetBlurSize()
    {
        return GetComponent<Image>().material.GetFloat("_Size");
    }

    public void SetBlurSize(float size)
    {
        GetComponent<Image>().material.SetFloat("_Size", size);
    }

    public Color GetBlurColor()
    {
        return GetComponent<Image>().color;
    }

    public void SetBlurColor(Color color)
    {
        GetComponent<Image>().color = color;
    }
}
