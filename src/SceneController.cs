using UnityEngine;

[System.Serializable]
public class SceneVersion {
	public string Id;
	public GameObject[] Objects;
}

public class SceneController: MonoBehaviour {
	[Header("=== CONFIG ===")]
	[Tooltip("This variable is used for identifying the scene within the database.")]
	public string SceneName = "Scene1";
	[Header("=== OBMĚNY ===")]
	public SceneVersion[] Versions;

	/// <summary>
	/// Resolved through Singles on every access; no instance is cached here.
	/// </summary>
	public static SceneController THIS {
		get {
			return Singles.Get<SceneController>();
		}
	}

	// Start is called before the first frame update
	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

	/// <summary>
	/// Button clicks routed here currently do nothing.
	/// </summary>
	public void Clicked(CalvinorGenericButton button) {

	}
}
