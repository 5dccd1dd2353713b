using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Finds the single objects of the loaded scenes. Found objects are kept until a scene unloads
/// (once Init has run); a kept object that was destroyed is looked up again.
/// </summary>
public static class Singles
{
    static Dictionary<System.Type, UnityEngine.Object> found = new Dictionary<System.Type, UnityEngine.Object>();

    /// <summary>
    /// Hooks the scene unload. Safe to call again: the handler is removed before it is added.
    /// </summary>
    public static void Init()
    {
        SceneManager.sceneUnloaded -= SceneUnloaded;
        SceneManager.sceneUnloaded += SceneUnloaded;
    }

    static void SceneUnloaded(Scene scene)
    {
        found.Clear();
    }

    /// <summary>
    /// The one active object of type T in the loaded scenes, or null.
    /// </summary>
    public static T Get<T>() where T : UnityEngine.Object
    {
        UnityEngine.Object obj;
        if (found.TryGetValue(typeof(T), out obj) && obj != null)
        {
            return (T)obj;
        }
        T result = UnityEngine.Object.FindObjectOfType<T>();
        if (result != null)
        {
            found[typeof(T)] = result;
        }
        else
        {
            found.Remove(typeof(T));
        }
        return result;
    }

    /// <summary>
    /// The GameObject with that tag, or null. Inactive ones are searched among the active scene's
    /// objects; objects kept across loads are found while active. Not kept, since a tag may move.
    /// </summary>
    public static GameObject GetTagged(string tag, bool includeInactive = false)
    {
        if (includeInactive)
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    if (t.gameObject.tag == tag)
                    {
                        return t.gameObject;
                    }
                }
            }
        }
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.gameObject.tag == tag)
            {
                return t.gameObject;
            }
        }
        return null;
    }
}
