// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour; not the real engine.
// Message methods (Awake, Start, Update, OnDestroy...) are found by name by EngineHost.
namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        // Not destroyed, enabled (when a Behaviour) and on an object active in hierarchy.
        internal bool Running => this && (!(this is Behaviour b) || b.enabled) && gameObject.activeInHierarchy;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        // Called by the frame loop after all Updates, for engine components (audio, directors) to advance.
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
