/// <summary>
/// On Start, begins the chapter currently selected on the object tagged ChapterController.
/// </summary>
public class SAStartChapter : ScriptActionBase
{
    public SAStartChapter(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
        CalvinorController.THIS.StartChapter(
            Singles.GetTagged("ChapterController").GetComponent<ChapterButtonsController>().Selected);
    }
}
