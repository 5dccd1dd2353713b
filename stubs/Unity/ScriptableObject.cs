// Stand-in for the Unity engine's ScriptableObject; not the real engine. There are no asset
// files: instances are made in code and carry their field defaults.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }

        // The type is looked up by its full name in all loaded assemblies.
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className))
                .FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null)
            {
                Debug.LogError("Instance of " + className + " couldn't be created: no such ScriptableObject type.");
                return null;
            }
            return (ScriptableObject)Activator.CreateInstance(type);
        }
    }
}
