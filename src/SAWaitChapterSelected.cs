/*
 * Script action whose Tick keeps the scene script waiting while the tagged chapter controller's
 * Selected is null, and lets the script move on if the controller is missing.
 */
using UnityEngine;

public class SAWaitChapterSelected: ScriptActionBase {

	public SAWaitChapterSelected(ScriptActionConfig cfg) : base(cfg) {
	}

	public override bool Tick() {
		GameObject go = Singles.GetTagged("ChapterController");
		if(go == null) {
			// controller not yet spawned
			return false;
		}
		ChapterButtonsController ctrl = go.GetComponent<ChapterButtonsController>();
		if(ctrl == null) {
			return false;
		}
		return ctrl.Selected == null;
	}
}
