/*
 * Fades a full-screen black Image from opaque to clear when the scene loads. SwitchToScene saves
 * the state, fades back to opaque, and loads the named scene when that fade ends. The fade
 * duration comes from CalvinorFadeConfig.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Uween;

public class SceneSwitcherController: MonoBehaviour {
	public float fadeTime {
		get {
			return CalvinorFadeConfig.THIS.ScreenFadeTime;
		}
	}

	private Image black;

	public static SceneSwitcherController THIS {
		get {
			return Singles.Get<SceneSwitcherController>();
		}
	}

	private void Awake() {
		black = GetComponent<Image>();
		// The image starts opaque so that the scene appears out of black. fadingCallback is still
		// null during this first fade, so nothing runs when it ends.
		black.color = black.color.WithA(1.0f);
		FadeIn();
	}

	private System.Action fadingCallback;

	private void FadeIn() {
		black.gameObject.TweenA(fadeTime, 0f).EaseOutCubic().Then(() => {
			fadingCallback?.Invoke();
		});
	}

	private void FadeOut() {
		black.gameObject.TweenA(fadeTime, 1f).EaseOutCubic().Then(() => {
			fadingCallback?.Invoke();
		});
	}

	public void SwitchToScene(string sceneName) {
		CalvinorState.THIS.SaveInDb(null);

		// The callback is set before FadeOut starts, so the scene loads only when the screen is
		// fully black.
		fadingCallback = () => {
			SceneManager.LoadScene(sceneName);
		};
		FadeOut();
	}
}
