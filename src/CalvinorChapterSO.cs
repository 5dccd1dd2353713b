using UnityEngine;

[CreateAssetMenu(fileName = "CalvinorChapter", menuName = "Calvinor/Calvinor Chapter", order = 1)]
public class CalvinorChapterSO : ScriptableObject
{
    /// <summary>
    /// CalvinorState looks up opened, finished and puzzle state by this name.
    /// </summary>
    public string ChapterName;
    public int ChpaterIndex;
    public string ChapterStartSceneName;
    [Tooltip("In specification 'obměny'.")]
    public string[] Variants;
}
