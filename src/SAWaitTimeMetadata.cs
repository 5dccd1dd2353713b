/*
 * Serializable holder for a single float named time, read from an action's JSON metadata.
 */
using UnityEngine;

[System.Serializable]
public class SAWaitTimeMetadata {
	public float time;

}
