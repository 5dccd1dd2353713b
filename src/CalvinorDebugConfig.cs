/*
 * Debug settings component kept across scene loads. THIS finds it lazily and can return null,
 * because no instance is ever created.
 */
using UnityEngine;

public class CalvinorDebugConfig : MonoBehaviour
{
    private static CalvinorDebugConfig _THIS = null;
    public static CalvinorDebugConfig THIS
    {
        get
        {
            if(_THIS != null)
            {
                return _THIS;
            }
            return _THIS = FindObjectOfType<CalvinorDebugConfig>();
        }
    }

    /// <summary>
    /// A constant false, independent of any instance or inspector value.
    /// </summary>
    public static bool IsDebug => false;

    [Tooltip("TRUE == midnight checks for opening new puzzle indices / variants always pass")]
    public bool AlwaysPastMidnight = true;

    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
