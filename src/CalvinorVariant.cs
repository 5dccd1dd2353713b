using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The variants the object belongs to; null or empty means every variant.
/// </summary>
public class CalvinorVariant : MonoBehaviour
{
    public List<string> Variants;

    public List<string> GetVariants()
    {
        return Variants;
    }
}
