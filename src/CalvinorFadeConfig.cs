/*
 * Persistent singleton exposing a CalvinorFadeConfigSO's object fade-in, object fade-out and
 * screen fade times. THIS finds an existing instance, or creates a GameObject named CalvinorFade
 * holding one, and marks it DontDestroyOnLoad.
 */
using UnityEngine;

public class CalvinorFadeConfig : MonoBehaviour
{
    private static CalvinorFadeConfig _THIS = null;
    public static CalvinorFadeConfig THIS
    {
        get
        {
            if(_THIS != null)
            {
                return _THIS;
            }
            _THIS = FindObjectOfType<CalvinorFadeConfig>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = "CalvinorFade";
                _THIS = go.AddComponent<CalvinorFadeConfig>();
            }
            DontDestroyOnLoad(_THIS);
            return _THIS;
        }
    }


    /// <summary>
    /// Each property reads straight through to this, so it must be assigned first. An instance
    /// created by THIS starts with it unset.
    /// </summary>
    public CalvinorFadeConfigSO Config;

    public float FadeInTime { get => Config.ObjectFadeInTime; }

    public float FadeOutTime { get => Config.ObjectFadeOutTime; }

    public float ScreenFadeTime { get => Config.ScreenFadeTime; }



    public void Start()
    {
        DontDestroyOnLoad(THIS);
    }
}
