/// <summary>
/// One step of a SceneScript. ScriptActionBase implements every method as a no-op, so actions
/// override only what they need.
/// </summary>
public interface IScriptAction
{
    void FastForward();
    void Start();
    /// <returns>TRUE to be ticked again next frame, FALSE when finished.</returns>
    bool Tick();
    void Stop();
    void PauseTick();
    void ResumeTick();
    void Revert();
    /// <returns>TRUE to be ticked again next frame, FALSE when reverted.</returns>
    bool RevertTick();
    void PauseRevert();
    void ResumeRevert();
}
