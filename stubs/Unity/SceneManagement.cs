// Stand-in for the Unity engine's UnityEngine.SceneManagement (SceneManager, Scene); not the real engine.
// Scenes are not read from files: each name maps to a builder registered with EngineHost.RegisterScene.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }

        // Root objects of this scene, in creation order (objects kept across loads are not in it).
        public GameObject[] GetRootGameObjects()
        {
            return EngineHost.objects.Where(go => go && go.transform.parent == null && go.scene == this).ToArray();
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return EngineHost.active;
        }

        // Takes effect at the end of the current (or next) frame.
        public static void LoadScene(string sceneName)
        {
            if (!EngineHost.builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
                return;
            }
            EngineHost.pendingLoad = sceneName;
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ClearSubscribers()
        {
            sceneUnloaded = null;
        }
    }
}
