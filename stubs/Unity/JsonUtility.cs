// Stand-in for the Unity engine's JsonUtility; not the real engine. It hands on to
// System.Text.Json with the engine's rules: public fields only, [NonSerialized] fields and
// fields holding engine objects (UnityEngine.Object) skipped.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepSerializedFields } },
        };

        static void KeepSerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    info.Properties.RemoveAt(i);
                }
            }
        }

        // An empty text gives an object with its defaults.
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return Activator.CreateInstance<T>();
            }
            return JsonSerializer.Deserialize<T>(json, options);
        }

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }
    }
}
