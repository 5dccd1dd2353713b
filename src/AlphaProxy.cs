/*
 * Applies one alpha value to the Image on a child named Visuals and to the components on its Text
 * and Image children, keeping each component's own RGB.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets Alpha Value for all components inside this component
/// </summary>
public class AlphaProxy : MonoBehaviour
{
    public Color color
    {
        // The getter returns only the stored alpha on white, not any child's actual color.
        get { return Color.white.WithA(_a); }
        set
        {
            _a = value.a;

            // Visuals, Visuals/Text and Visuals/Image must all exist with these components, or the
            // setter fails after _a has already been stored.
            var visuals = transform.Find("Visuals");

            var bImg = visuals.GetComponent<Image>();
            bImg.color = bImg.color.WithA(_a);

            var text = visuals.Find("Text");
            var tText = text.GetComponent<TMPro.TextMeshProUGUI>();
            tText.color = tText.color.WithA(_a);

            var image = visuals.Find("Image");
            var iImg = image.GetComponent<Image>();
            iImg.color = iImg.color.WithA(_a);
        }
    }

    float _a;
}
