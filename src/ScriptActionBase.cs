using UnityEngine;

/// <summary>
/// Implement your own custom logic by extending this class.
/// Then add your new scripting action in the first dropdown of the inspector for the SceneScript component.
/// </summary>
public class ScriptActionBase: IScriptAction {
	/// <summary>
	/// Base class with no-op hooks; SceneScript calls Start, then Tick every frame until it returns
	/// false.
	/// </summary>
	public ScriptActionConfig Config;

	public ScriptActionBase(ScriptActionConfig cfg) {
		Config = cfg;
	}

	/// <summary>
	/// Called on restore for each action before the saved one; it should leave the scene as if the
	/// action had finished.
	/// </summary>
	public virtual void FastForward() {
	}

	/// <summary>
	/// Called before the first tick.
	/// </summary>
	public virtual void Start() {
	}

	/// <summary>
	/// Called each frame, until finished.
	/// </summary>
	/// <returns>FALSE to move to the next action in the list.
	/// TRUE to wait for next frame and call Tick() again.</returns>
	public virtual bool Tick() {
		return false;
	}

	/// <summary>
	/// Called when the SceneScript wants to jump to another action.
	/// Implement this method to cleanup, stop sounds, animations, anything...
	/// </summary>
	public virtual void Stop() {
	}

	/// <summary>
	/// Called while running when the scene is paused; SceneScript pauses the directors and audio
	/// sources itself.
	/// </summary>
	public virtual void PauseTick() {
	}

	public virtual void ResumeTick() {
	}

	/// <summary>
	/// Revert steps: Stop() is called first, then this method.
	/// </summary>
	public virtual void Revert() {
	}

	/// <summary>
	/// Called each frame while reverting.
	/// </summary>
	/// <returns>TRUE to wait for next frame and call RevertTick() again.</returns>
	public virtual bool RevertTick() {
		return false;
	}

	public virtual void PauseRevert() {
	}

	public virtual void ResumeRevert() {
	}
}
