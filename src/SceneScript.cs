/*
 * Runs a scene's actions, built by SAFactory from script, as a state machine driven from Update.
 * STARTING starts the current action. RUNNING ticks it and steps forward when it returns false.
 * REVERTING walks backwards, reverting each action until RepeatIndex, and then restarts there.
 * Every write to ActionIndex is saved to the screen state when a chapter is set, and Restore
 * fast-forwards to that saved index. Pause and Resume freeze and unfreeze the current action
 * together with every director and audio source playing in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class SceneScript: MonoBehaviour {
	[Header("=== CONFIG ===")]
	public ScriptActionConfig[] script;
	[Header("=== RUNTIME ===")]
	public SceneScriptState State;
	public int RepeatIndex;
	private int _ActionIndex;
	[Header("=== TICK TO SKIP TO NEXT SCENE ===")]
	public bool DEBUG_SKIP;

	public IScriptAction[] Actions;
	public bool NextClick;
	public static SceneScript THIS {
		get {
			return Singles.Get<SceneScript>();
		}
	}

	public List<PlayableDirector> PausedAnimations = new List<PlayableDirector>();
	public List<AudioSource> PausedSounds = new List<AudioSource>();

	public int ActionIndex {
		get {
			return _ActionIndex;
		}
		set {
			// The index is persisted only when a chapter name is set, and that includes the 0
			// written by Awake.
			if(CalvinorState.THIS.ChapterName != "") {
				CalvinorState.THIS.AsInt().SetScreenState("LastActionIndex", value);
			}
			_ActionIndex = value;
		}
	}

	public IScriptAction Action {
		get {
			// An index equal to Actions.Length gives null, which GoTo treats as the end of the
			// script.
			if(Actions != null && ActionIndex >= 0 && ActionIndex < Actions.Length) {
				return Actions[ActionIndex];
			} else {
				return null;
			}
		}
	}

	public void Awake() {
		Actions = SAFactory.Build(script);
		State = SceneScriptState.STARTING;
		ActionIndex = 0;
		DEBUG_SKIP = false;
	}

	public void Update() {
		if(Action == null) {
			return;
		}
		// The debug skip jumps to the last action, the scene's SANextScene.
		if(DEBUG_SKIP) {
			DEBUG_SKIP = false;
			Action?.Stop();
			GoToAndStart(Actions.Length - 1);
			State = SceneScriptState.RUNNING;
		}

		int loops = 0;
		// Up to 50 state steps run per frame, so actions that finish at once chain within one
		// frame without being able to hang it. Any remaining work continues on the next frame.
		while(loops < 50) {
			loops++;

			switch(State) {

				case SceneScriptState.NONE:
					Debug.LogError("SceneScript.State == NONE, invalid!");
					return;

				case SceneScriptState.STARTING:
					Action.Start();
					State = SceneScriptState.RUNNING;
					break;

				case SceneScriptState.RUNNING: {
						// Tick may jump elsewhere itself. A changed index shows this, and the
						// jumped-to action is then started without a step forward.
						int originalIndex = ActionIndex;
						if(Action.Tick()) {
							return; // nothing to do now
						}
						// when not paused
						if(originalIndex == ActionIndex) {
							// if not changed by any of previous steps
							if(Action is SANextScene) {
								State = SceneScriptState.FINISHED;
								return;
							} else {
								GoTo(ActionIndex + 1);
								if(Action == null)
									return;
							}
						}
						// This starts the action at the new index, whether it was reached by
						// stepping or by a jump; a jump past the last action has finished the script.
						Action?.Start();
					};
					break;

				case SceneScriptState.RUNNING_PAUSED:
				case SceneScriptState.REVERTING_PAUSED:
					return; // do nothing

				case SceneScriptState.REVERTING: {
						if(Action.RevertTick()) {
							return; // nothing to do now
						}
						// when not paused
						if(ActionIndex == RepeatIndex) {
							State = SceneScriptState.STARTING;
						} else {
							ActionIndex--;
							Action?.Revert();
						}
						break;
					}
				case SceneScriptState.FINISHED:
					return;
			} // switch
		} // while

	}

	public void NextClicked() {
		Debug.Log("SceneScript.NextClicked()");
		NextClick = true;
	}

	/// <summary>
	/// This only takes effect while running. The current action is stopped and reverted here, and
	/// Update then reverts the earlier actions back to RepeatIndex.
	/// </summary>
	public void RepeatClicked() {
		Debug.Log("SceneScript.RepeatClicked()");
		if(State == SceneScriptState.RUNNING) {
			Action?.Stop();
			Action?.Revert();
			State = SceneScriptState.REVERTING;
		}
	}

	/// <summary>
	/// Fast-forwards every action before the saved index, in order, and then starts the action at
	/// that index. The saved index defaults to 0.
	/// </summary>
	public void Restore() {
		if(CalvinorState.THIS.Screen == "") {
			return;
		}
		int index = CalvinorState.THIS.AsInt().GetScreenState("LastActionIndex", 0);
		for(int i = 0; i < index; i++) {
			Actions[i].FastForward();
		}
		ActionIndex = index;
		State = SceneScriptState.STARTING;
	}

	public void Pause() {
		if(State == SceneScriptState.RUNNING) {
			Action?.PauseTick();
			State = SceneScriptState.RUNNING_PAUSED;
		} else if(State == SceneScriptState.REVERTING) {
			Action?.PauseRevert();
			State = SceneScriptState.REVERTING_PAUSED;
		}

		// Only sources that are playing are paused and recorded, so Resume restarts exactly what
		// Pause stopped.
		PlayableDirector[] directors = FindObjectsOfType<PlayableDirector>();
		foreach(var pd in directors) {
			if(pd.state == PlayState.Playing) {
				pd.Pause();
				PausedAnimations.Add(pd);
			}
		}

		AudioSource[] sounds = FindObjectsOfType<AudioSource>();
		foreach(var src in sounds) {
			if(src.isPlaying) {
				src.Pause();
				PausedSounds.Add(src);
			}
		}
	}

	public void Resume() {
		foreach(var src in PausedSounds) {
			src.Play();
		}
		PausedSounds.Clear();
		foreach(var pd in PausedAnimations) {
			pd.Resume();
		}
		PausedAnimations.Clear();
		if(State == SceneScriptState.RUNNING_PAUSED) {
			Action?.ResumeTick();
			State = SceneScriptState.RUNNING;
		} else if(State == SceneScriptState.REVERTING_PAUSED) {
			Action?.ResumeRevert();
			State = SceneScriptState.REVERTING;
		}
	}

	public void MarkRepeatPoint() {
		RepeatIndex = ActionIndex;
	}

	public void GoToAndStart(int actionIndex) {
		GoTo(actionIndex);
		// An invalid index leaves the script where it is, and its action is not started again.
		if(ActionIndex == actionIndex) {
			Action?.Start();
		}
	}

	public void GoTo(int actionIndex) {
		// actionIndex may equal script.Length, one past the last entry. That leaves Action null
		// and finishes the script.
		if(actionIndex < 0 || actionIndex > script.Length) {
			Debug.LogError("Cannot move SceneScript to action index " + actionIndex + ", invalid script line!");
			return;
		}
		ActionIndex = actionIndex;
		// The log shows the index as a 1-based number.
		Debug.Log("[" + Time.frameCount + "] SCENE SCRIPT: switching to action index " + (ActionIndex + 1));
		if(Action == null) {
			State = SceneScriptState.FINISHED;
			Debug.Log("[" + Time.frameCount + "] SCENE SCRIPT: FINISHED!");
		} else {
			Debug.Log("[" + Time.frameCount + "] SCENE SCRIPT: current action is " + Action.GetType().Name);
		}
	}

}
