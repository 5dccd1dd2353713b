/// <summary>
/// On Start, hands the raw metadata string to the scene switcher.
/// </summary>
public class SANextScene : ScriptActionBase
{
    public SANextScene(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
        SceneSwitcherController.THIS.SwitchToScene(Config.Metadata);
    }
}
