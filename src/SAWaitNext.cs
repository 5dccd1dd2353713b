/*
 * Script action that waits until SceneScript records a Next click, then clears the flag so one
 * click advances only one wait.
 */
using UnityEngine;

public class SAWaitNext: ScriptActionBase {

	public SAWaitNext(ScriptActionConfig cfg) : base(cfg) {
	}

	public override bool Tick() {
		// check SceneScript next click event
		if(SceneScript.THIS.NextClick) {
			SceneScript.THIS.NextClick = false;
			return false;
		}
		return true;
	}
}
