/*
 * Loads the named scene at once, with no fade and no state save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitching: MonoBehaviour {
	public void SwitchToScene(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}


}
