/*
 * Color set for text and selection states. Default builds a new in-memory instance that carries
 * the field defaults below.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TextColors", menuName = "Calvinor/Devel/TextColors", order = 2)]
public class TextColors : ScriptableObject
{
    public static TextColors Default()
    {
        // Created by type name, so the result is not saved as an asset.
        return ScriptableObject.CreateInstance("TextColors") as TextColors;
    }

    public Color selectedTextColor = Color.white;
    public Color basicTextColor = Color.black;
    /// <summary>
    /// The channels are 8-bit values divided by 255 into Unity's 0 to 1 range; for example, 139/255
    /// is about 0.545.
    /// </summary>
    public Color prefabTextColor = new Color(11.0f / 255, 68.0f / 255, 139.0f / 255, 1);
    public Color selectedBackgroundColor = new Color(58.0f / 255, 114.0f / 255, 176.0f / 255, 1);
}
