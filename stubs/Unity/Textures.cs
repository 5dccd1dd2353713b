// Stand-in for the Unity engine's Texture2D, Sprite and Material; not the real engine.
// Pixels and material values are kept in memory only; nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] pixels;

        public int width { get; }
        public int height { get; }

        // A new texture starts transparent black.
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    // The stand-in allows a parameterless material (the engine's takes a shader); a float not yet
    // set reads 0.
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }
}
