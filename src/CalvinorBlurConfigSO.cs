/*
 * Asset with the blur defaults read by CalvinorBlurConfig: show and hide durations, blur strength,
 * and an opaque light grey tint.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CalvinorBlurConfig", menuName = "Calvinor/Devel/Calvinor Blur Config", order = 1)]
public class CalvinorBlurConfigSO : ScriptableObject
{
    public float ShowTime = 1.0f;
    public float HideTime = 1.0f;
    public float Blur = 1.2f;
    public Color Color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
}
