/*
 * Tracks the one selected chapter button. Assigning deselects the old button, then selects the new
 * one, and assigning null clears the selection.
 */
using UnityEngine;

public class ChapterButtonsController : MonoBehaviour
{
    CalvinorChapterButton _Selected = null;

    public CalvinorChapterButton Selected
    {
        get => _Selected;
        set
        {
            _Selected?.Deselected();
            _Selected = value;
            _Selected?.Selected();
        }
    }
}
