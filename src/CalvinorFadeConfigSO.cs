/*
 * Asset with the fade durations read by CalvinorFadeConfig: object fade-in, object fade-out and
 * whole-screen fade.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CalvinorFadeConfig", menuName = "Calvinor/Devel/Calvinor Fade Config", order = 1)]
public class CalvinorFadeConfigSO : ScriptableObject
{
    public float ObjectFadeInTime = 0.5f;
    public float ObjectFadeOutTime = 0.8f;
    public float ScreenFadeTime = 0.5f;
}
