/// <summary>
/// The states SceneScript.Update steps through.
/// </summary>
public enum SceneScriptState
{
    NONE,
    STARTING,
    RUNNING,
    RUNNING_PAUSED,
    REVERTING,
    REVERTING_PAUSED,
    FINISHED
}
