using UnityEngine;

/// <summary>
/// One inspector row of the script; Metadata is parsed by the action's constructor.
/// </summary>
[System.Serializable]
public class ScriptActionConfig {
	public ScriptActionEnum action;
	public GameObject Target; // optional property
	public string Metadata; // optional property, can be any JSON but I recommend defining a [System.Serializable] class
}
