using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lookups that, unlike the engine's, can include inactive objects.
/// </summary>
public static class UFind
{
    /// <summary>
    /// The first GameObject of that name in the active scene, inactive ones included, or null.
    /// </summary>
    public static GameObject FirstAll(string name)
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject.name == name)
                {
                    return t.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The first T on root or below it, inactive ones included; null when root is null.
    /// </summary>
    public static T FirstAll<T>(GameObject root) where T : Component
    {
        if (root == null)
        {
            return null;
        }
        return root.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// The first T in the loaded scenes; with includeInactive, the active scene's inactive objects
    /// are searched too.
    /// </summary>
    public static T First<T>(bool includeInactive = false) where T : Component
    {
        if (!includeInactive)
        {
            return Object.FindObjectOfType<T>();
        }
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            T result = root.GetComponentInChildren<T>(true);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
