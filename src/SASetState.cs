/*
 * Writes one global state key/value pair, parsed from JSON metadata, on its first Tick and
 * finishes within that same Tick.
 */
using UnityEngine;

[System.Serializable]
public class SASetStateMetadata
{
    public string key;
    public string value;
}

public class SASetState : ScriptActionBase
{
    public SASetStateMetadata Metadata;

    public SASetState(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SASetStateMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SASetStateMetadata();
        }
    }

    public override bool Tick()
    {
        // Empty metadata passes a null key and a null value through unchanged.
        CalvinorState.THIS.SetGlobalState(Metadata.key, Metadata.value);
        return false;
    }
}
