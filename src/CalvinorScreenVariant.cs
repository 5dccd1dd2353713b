using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects a screen shows and hides when activated for the variant VariantName.
/// </summary>
[System.Serializable]
public class CalvinorScreenVariant
{
    public string VariantName;
    public List<GameObject> ActivateObjects = new List<GameObject>();
    public List<GameObject> DeactivateObjects = new List<GameObject>();
}
