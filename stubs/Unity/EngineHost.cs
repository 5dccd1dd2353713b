// Stand-in for the Unity engine: the host's part (not an engine API). It keeps the objects and
// scenes, runs the frame loop and the life cycle, and lets a host or a test drive the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        // Every live component in creation order.
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Scene kept = new Scene("DontDestroyOnLoad");
        internal static Scene active = new Scene("");
        internal static string pendingLoad;
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysReleased = new HashSet<KeyCode>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        // One frame: Start, Update, engine components, then pending destroys and a pending scene load.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            keysUp = keysReleased;
            keysReleased = new HashSet<KeyCode>();

            Component[] snapshot = components.ToArray();
            foreach (Component c in snapshot.Where(c => c.Running && c.awoken && !c.started))
            {
                c.started = true;
                SafeCall(c, "Start");
            }
            foreach (Component c in snapshot.Where(c => c.Running && c.started))
            {
                SafeCall(c, "Update");
            }
            foreach (Component c in snapshot.Where(c => c.Running))
            {
                Guard(c.EngineUpdate);
            }

            FinishDestroys();
            if (pendingLoad != null)
            {
                LoadNow();
            }
            keysUp.Clear();
        }

        public static void ReleaseKey(KeyCode key)
        {
            keysReleased.Add(key);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetDataPath(string dir)
        {
            Application.dataDir = dir;
        }

        // OnApplicationQuit on every live component, then the active scene is unloaded (OnDestroy,
        // sceneUnloaded) and the objects kept across loads are destroyed (OnDestroy).
        public static void Quit()
        {
            foreach (Component c in components.Where(c => c).ToArray())
            {
                SafeCall(c, "OnApplicationQuit");
            }
            foreach (GameObject go in active.GetRootGameObjects())
            {
                Destroy(go);
            }
            FinishDestroys();
            if (active.name != "")
            {
                SceneManager.RaiseUnloaded(active);
            }
            foreach (GameObject go in objects.Where(go => go && go.transform.parent == null).ToArray())
            {
                Destroy(go);
            }
            FinishDestroys();
        }

        // Drops everything with no callbacks; tests call it between tests.
        public static void Reset()
        {
            foreach (Object o in objects.Cast<Object>().Concat(components).Concat(pendingDestroy))
            {
                o.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            builders.Clear();
            active = new Scene("");
            pendingLoad = null;
            building = false;
            keysUp.Clear();
            keysReleased.Clear();
            SceneManager.ClearSubscribers();
            PlayerPrefs.DropCache();
            Time.deltaTime = 0;
            Time.time = 0;
            Time.frameCount = 0;
            SetScreen(1920, 1080);
        }

        // Old scene's objects destroyed, sceneUnloaded, the new scene built, then its Awakes in creation order.
        static void LoadNow()
        {
            string name = pendingLoad;
            pendingLoad = null;
            Scene old = active;
            foreach (GameObject go in old.GetRootGameObjects())
            {
                Destroy(go);
            }
            FinishDestroys();
            // The unnamed scene before the first load was never loaded, so it is not reported.
            if (old.name != "")
            {
                SceneManager.RaiseUnloaded(old);
            }
            active = new Scene(name);
            building = true;
            try
            {
                builders[name]();
            }
            finally
            {
                building = false;
            }
            AwakePending();
        }

        // Marks the object (with its children and components) as destroyed at once and detaches it;
        // OnDestroy runs in FinishDestroys.
        internal static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                MarkDestroyed(go);
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
                return;
            }
            pendingDestroy.Add(obj);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        static void FinishDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj is GameObject go)
                {
                    foreach (Component c in go.GetComponentsInChildren<Component>(true))
                    {
                        Drop(c);
                    }
                    foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                    {
                        objects.Remove(t.gameObject);
                    }
                }
                else
                {
                    Drop((Component)obj);
                }
            }
        }

        static void Drop(Component c)
        {
            if (c.awoken)
            {
                SafeCall(c, "OnDestroy");
            }
            components.Remove(c);
        }

        // Awake for every component not yet awoken whose object is active in hierarchy, in creation order.
        internal static void AwakePending()
        {
            foreach (Component c in components.ToArray())
            {
                TryAwake(c);
            }
        }

        internal static void TryAwake(Component c)
        {
            if (!building && c && !c.awoken && c.gameObject.activeInHierarchy)
            {
                c.awoken = true;
                SafeCall(c, "Awake");
            }
        }

        // Calls a parameterless message method (public or not) if the component's type has one.
        internal static void Call(Component c, string name)
        {
            Lookup(c.GetType(), name)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // As the engine does, an exception in a message is logged and the loop goes on.
        static void SafeCall(Component c, string name)
        {
            Guard(() => Call(c, name));
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static MethodInfo Lookup(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }
    }
}
