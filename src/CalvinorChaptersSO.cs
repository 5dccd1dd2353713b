using UnityEngine;

[CreateAssetMenu(fileName = "CalvinorChapters", menuName = "Calvinor/Calvinor Chapters", order = 1)]
public class CalvinorChaptersSO : ScriptableObject
{
    /// <summary>
    /// CalvinorChapterButton.ChapterIndex indexes this array directly, so the order of entries
    /// matters.
    /// </summary>
    public CalvinorChapterSO[] Chapters;
}
