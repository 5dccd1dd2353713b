/*
 * Persistent singleton holding the CalvinorChaptersSO list. THIS finds or creates the holder named
 * CalvinorChapters, marks it DontDestroyOnLoad and calls Singles.Init.
 */
using UnityEngine;

public class CalvinorChaptersConfig : MonoBehaviour
{
    private static CalvinorChaptersConfig _THIS = null;
    public static CalvinorChaptersConfig THIS
    {
        get
        {
            if(_THIS != null)
            {
                return _THIS;
            }
            _THIS = FindObjectOfType<CalvinorChaptersConfig>();
            if (_THIS == null)
            {
                GameObject go = new GameObject();
                go.name = "CalvinorChapters";
                _THIS = go.AddComponent<CalvinorChaptersConfig>();
            }
            DontDestroyOnLoad(_THIS);
            // Runs each time _THIS is resolved from scratch: on first access, and again after the
            // cached instance has been destroyed.
            Singles.Init();
            return _THIS;
        }
    }


    public CalvinorChaptersSO Config;

    public void Start()
    {
        DontDestroyOnLoad(THIS);
    }
}
