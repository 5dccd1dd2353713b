// Stand-in for small parts of the Unity engine (Time, Input, Screen, Application, Debug, Mathf,
// Color, Vector2, Vector3, Rect and the script attributes); not the real engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only three of Unity's key codes are here, each with Unity's value.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Space = 32,
    }

    public static class Input
    {
        // True during the one frame after EngineHost.ReleaseKey(key).
        public static bool GetKeyUp(KeyCode key)
        {
            return EngineHost.keysUp.Contains(key);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 until EngineHost.SetScreen changes it, where Unity reports the
        /// real screen or window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Application
    {
        internal static string dataDir = Path.Combine(Path.GetTempPath(), "engine-stand-in-data");

        // The folder exists once asked for, as the engine's does.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataDir);
                return dataDir;
            }
        }

        /// <summary>
        /// Always false and true here; Unity reports whether the game runs in the editor and in
        /// play mode.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }
    }

    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);

        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        /// <summary>
        /// Exact float comparison, unlike Unity, whose == takes vectors a tiny distance apart as
        /// equal.
        /// </summary>
        public static bool operator ==(Vector2 p, Vector2 q) => p.Equals(q);
        public static bool operator !=(Vector2 p, Vector2 q) => !p.Equals(q);
        public bool Equals(Vector2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);

        public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header is ignored here; Unity shows it above the field in the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
