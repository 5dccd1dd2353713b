// Stand-in for the Unity engine's UnityEngine.Object; not the real engine.
// A destroyed object compares equal to null and converts to false, as the engine's objects do.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Identity, so lists of objects stay correct after a destroy.
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // The object counts as null at once; OnDestroy runs and the object is dropped at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.Destroy(obj);
            }
        }

        // Moves the root of the object (or of the component's object) into the kept-across-loads set.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.Root.scene = EngineHost.kept;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        // Components on objects active in hierarchy, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.components.OfType<T>().Where(c => c && (c as Component).gameObject.activeInHierarchy).ToArray();
        }
    }
}
