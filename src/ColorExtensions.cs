using UnityEngine;

public static class ColorExtensions
{
    /// <summary>
    /// The same colour with alpha a.
    /// </summary>
    public static Color WithA(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
