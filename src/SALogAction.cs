/*
 * Sends an action log, with type and info taken from JSON metadata, to the backend on Start, and
 * holds the script until that request completes.
 */
using UnityEngine;

[System.Serializable]
public class SALogActionMetadata
{
	public string 	ActionType;
    public string 	ActionInfo;
}

public class SALogAction : ScriptActionBase
{
    public SALogActionMetadata Metadata;
    CalvinorRequest request;

    public SALogAction(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SALogActionMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SALogActionMetadata();
        }
    }

    public override void Start()
    {
        request = CalvinorBackend.THIS.LogAction(Metadata.ActionType, Metadata.ActionInfo);
    }

    public override bool Tick()
    {
        // True while the request is pending; this relies on Start having created the request.
        return (!request.IsDone());
    }
}
