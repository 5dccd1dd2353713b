// Stand-in for the Unity engine's GameObject; not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene scene;
        Transform t;

        public string tag = "Untagged";

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (t.parent == null || t.parent.gameObject.activeInHierarchy);

        public Transform transform => t;

        // The root object of this one's hierarchy; the root's scene is the object's scene.
        internal GameObject Root => t.parent == null ? this : t.parent.gameObject.Root;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            scene = EngineHost.active;
            EngineHost.objects.Add(this);
            AddComponent<Transform>();
        }

        public static GameObject Find(string name)
        {
            // Only the object's own name is compared here, unlike the engine, where a name
            // containing '/' is taken as a path through the hierarchy.
            return EngineHost.objects.FirstOrDefault(go => go && go.name == name && go.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            if (activeInHierarchy)
            {
                EngineHost.AwakePending();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // A Transform subtype (RectTransform) takes the place of the object's Transform, as in the engine.
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform nt && t != null)
            {
                if (type.IsInstanceOfType(t))
                {
                    return t;
                }
                nt.TakeOver(t);
                components[0] = nt;
                EngineHost.components.Remove(t);
                t = nt;
            }
            else
            {
                components.Add(c);
                t = t ?? (Transform)c;
            }
            EngineHost.components.Add(c);
            EngineHost.TryAwake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        // Self first, then the children depth-first; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in t.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        // Calls the parameterless method of that name on every component of the object that has one.
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                if (c)
                {
                    EngineHost.Call(c, methodName);
                }
            }
        }
    }
}
