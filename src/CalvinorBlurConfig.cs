/*
 * Persistent singleton exposing a CalvinorBlurConfigSO's show time, hide time, blur strength and
 * color. THIS finds an existing instance, or creates a GameObject named CalvinorBlur holding one,
 * and marks it DontDestroyOnLoad.
 */
using UnityEngine;

public class CalvinorBlurConfig : MonoBehaviour
{
    private static CalvinorBlurConfig _THIS = null;
    public static CalvinorBlurConfig THIS
    {
        get
        {
            if(_THIS != null)
            {
                return _THIS;
            }
            _THIS = FindObjectOfType<CalvinorBlurConfig>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = "CalvinorBlur";
                _THIS = go.AddComponent<CalvinorBlurConfig>();
            }
            DontDestroyOnLoad(_THIS);
            return _THIS;
        }
    }


    /// <summary>
    /// Each property reads straight through to this, so it must be assigned first. An instance
    /// created by THIS starts with it unset.
    /// </summary>
    public CalvinorBlurConfigSO Config;

    public float ShowTime { get => Config.ShowTime; }

    public float HideTime { get => Config.HideTime; }

    public float Blur { get => Config.Blur; }

    public Color Color => Config.Color;

    public void Start()
    {
        DontDestroyOnLoad(THIS);
    }
}
