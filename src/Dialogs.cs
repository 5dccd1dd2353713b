using System;
using UnityEngine;
using TMPro;

/// <summary>
/// A yes/no confirmation dialog. The running scene script is paused while it is shown.
/// </summary>
public class Dialogs : MonoBehaviour
{
    public static Dialogs THIS => Singles.Get<Dialogs>();

    public GameObject Dialog;
    public TextMeshProUGUI Text;
    public TextMeshProUGUI YesText;
    public TextMeshProUGUI NoText;

    /// <summary>
    /// Kept after a click; callers set both before each Confirm.
    /// </summary>
    public Action YesCallback;
    public Action NoCallback;

    public void Confirm(string text, string yesText, string noText)
    {
        if (Text != null)
        {
            Text.text = text;
        }
        if (YesText != null)
        {
            YesText.text = yesText;
        }
        if (NoText != null)
        {
            NoText.text = noText;
        }
        Dialog.SetActive(true);
        SceneScript.THIS?.Pause();
    }

    public void YesClicked()
    {
        Dialog.SetActive(false);
        SceneScript.THIS?.Resume();
        YesCallback?.Invoke();
    }

    public void NoClicked()
    {
        Dialog.SetActive(false);
        SceneScript.THIS?.Resume();
        NoCallback?.Invoke();
    }
}
