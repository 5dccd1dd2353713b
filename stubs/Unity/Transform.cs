// Stand-in for the Unity engine's Transform and RectTransform; not the real engine.
// Only the hierarchy and plain position/scale values are kept; nothing is laid out or drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentT;

        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentT;

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A direct child with that name, or null.
        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public void SetParent(Transform p)
        {
            Scene scene = gameObject.Root.scene;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            gameObject.scene = scene;
            if (gameObject.activeInHierarchy)
            {
                EngineHost.AwakePending();
            }
        }

        // Used when a RectTransform replaces the object's plain Transform.
        internal void TakeOver(Transform old)
        {
            parentT = old.parentT;
            children = old.children;
            position = old.position;
            localScale = old.localScale;
            foreach (Transform c in children)
            {
                c.parentT = this;
            }
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(old)] = this;
            }
        }
    }

    // Marks an object as part of the UI.
    public class RectTransform : Transform
    {
    }
}
