using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flood fill of a texture from a start pixel, painting the 4-connected region of the start pixel's
/// colour with the fill colour one ring at a time.
/// </summary>
public class FloodFillStepped
{
    Texture2D texture;
    Color regionColor;
    Color fillColor;
    bool[] reached;
    List<int> frontier = new List<int>();

    /// <summary>
    /// A start pixel already of the fill colour leaves nothing to paint.
    /// </summary>
    public FloodFillStepped(Texture2D texture, int x, int y, Color fillColor)
    {
        this.texture = texture;
        this.fillColor = fillColor;
        regionColor = texture.GetPixel(x, y);
        reached = new bool[texture.width * texture.height];
        if (!SameColor(regionColor, fillColor))
        {
            Reach(x, y);
        }
    }

    public bool IsDone()
    {
        return frontier.Count == 0;
    }

    /// <summary>
    /// Paints every pixel of the current frontier, then the next frontier is their unpainted
    /// neighbours of the region's colour.
    /// </summary>
    public void PerformFloodFillStep()
    {
        List<int> ring = frontier;
        frontier = new List<int>();
        int width = texture.width;
        foreach (int i in ring)
        {
            int x = i % width;
            int y = i / width;
            texture.SetPixel(x, y, fillColor);
            Reach(x - 1, y);
            Reach(x + 1, y);
            Reach(x, y - 1);
            Reach(x, y + 1);
        }
        texture.Apply();
    }

    public void PerformFloodFill()
    {
        while (!IsDone())
        {
            PerformFloodFillStep();
        }
    }

    void Reach(int x, int y)
    {
        if (x < 0 || y < 0 || x >= texture.width || y >= texture.height)
        {
            return;
        }
        int i = y * texture.width + x;
        if (reached[i] || !SameColor(texture.GetPixel(x, y), regionColor))
        {
            return;
        }
        reached[i] = true;
        frontier.Add(i);
    }

    static bool SameColor(Color a, Color b)
    {
        return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
    }
}
