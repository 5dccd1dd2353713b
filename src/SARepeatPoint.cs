/// <summary>
/// On Start, asks the scene script to mark a repeat point.
/// </summary>
public class SARepeatPoint : ScriptActionBase
{
    public SARepeatPoint(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
        SceneScript.THIS.MarkRepeatPoint();
    }
}
