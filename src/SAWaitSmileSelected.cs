/*
 * Script action whose Tick keeps the scene script waiting while the tagged smile scale
 * controller's Selected is null, and lets the script move on if the controller is missing.
 */
using UnityEngine;

public class SAWaitSmileSelected: ScriptActionBase {

	public SAWaitSmileSelected(ScriptActionConfig cfg) : base(cfg) {
	}

	public override bool Tick() {
		GameObject go = Singles.GetTagged("SmileScale");
		if(go == null) {
			// controller not yet spawned
			return false;
		}
		SmileScaleController ctrl = go.GetComponent<SmileScaleController>();
		if(ctrl == null) {
			return false;
		}
		return ctrl.Selected == null;
	}
}
