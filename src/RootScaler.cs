/*
 * Shrinks its transform uniformly when the screen's aspect ratio is narrower than
 * ReferenceResolution's, and re-runs the check in Update whenever the screen size changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RootScaler: MonoBehaviour {

	public Vector2 ReferenceResolution = new Vector2(1920.0f, 1080.0f);
	[Header("=== RUNTIME ===")]
	public Vector2 _lastsize;

	void Awake() {
		Resize();
	}

	void Resize() {
		// For example, a 1080x1080 screen against 1920x1080 gives refHeightScale 1 and a scale of
		// 1080/1920 = 0.5625.
		if(Screen.width / (float)Screen.height < ReferenceResolution.x / ReferenceResolution.y) {
			float refHeightScale = ReferenceResolution.y / Screen.height;
			float width = (Screen.width / ReferenceResolution.x) * refHeightScale;
			this.transform.localScale = new Vector3(width, width, width);
		} else {
			this.transform.localScale = Vector3.one;
		}
		_lastsize = new Vector2(Screen.width, Screen.height);
	}

	void Update() {
		if(_lastsize != new Vector2(Screen.width, Screen.height)) {
			Resize();
		}
	}
}
