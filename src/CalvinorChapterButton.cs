/*
 * Chapter-selection button bound by ChapterIndex to an entry of CalvinorChaptersConfig. A click
 * makes it the selected button of ChapterButtonsController, which then toggles its Outline child
 * through Selected and Deselected.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalvinorChapterButton : MonoBehaviour
{
    public int ChapterIndex;

    /// <summary>
    /// Looked up again on every read. It is null when the index is out of range.
    /// </summary>
    public CalvinorChapterSO ChapterConfig => GetChapter();

    public void Start()
    {
        // Interactable only if the chapter exists and CalvinorState has it opened by name. This is
        // set once.
        GetComponentInChildren<Button>().interactable = ChapterConfig != null && CalvinorState.THIS.IsChapterOpened(ChapterConfig.ChapterName);
    }

    void Deactivate()
    {
        GetComponentInChildren<Button>().interactable = false;
    }

    public void Clicked()
    {
        Singles.Get<ChapterButtonsController>().Selected = this;
        gameObject.SendMessage("CalvinorAction");
    }

    public void Selected()
    {
        transform.Find("Outline").gameObject.SetActive(true);
    }

    public void Deselected()
    {
        transform.Find("Outline").gameObject.SetActive(false);
    }

    CalvinorChapterSO GetChapter()
    {
        // Example: with 3 chapters, indices 0 to 2 resolve, while -1 or 3 give null.
        if (ChapterIndex < 0 || ChapterIndex >= CalvinorChaptersConfig.THIS.Config.Chapters.Length)
        {
            return null;
        }
        return CalvinorChaptersConfig.THIS.Config.Chapters[ChapterIndex];
    }
}
