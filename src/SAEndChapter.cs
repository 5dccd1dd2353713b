public class SAEndChapter : ScriptActionBase
{
    public SAEndChapter(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
        // The raw metadata string is passed to EndChapter.
        CalvinorController.THIS.EndChapter(Config.Metadata);
    }
}
