/*
 * Jumps the scene script to a configured action index when a global state key holds a given value,
 * both read from JSON metadata; Tick never waits.
 */
using UnityEngine;

[System.Serializable]
public class SAIfGotoMetadata
{
    public string key;
    public string value;
	public int actionIndex;
}

public class SAIfGoto : ScriptActionBase
{
    public SAIfGotoMetadata Metadata;

    public SAIfGoto(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SAIfGotoMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SAIfGotoMetadata();
        }
    }

    public override bool Tick()
    {
		// A missing or empty key skips the comparison, so no jump happens.
		if((Metadata.key == null) || (Metadata.key.Length == 0))
		{
			return false;
		}
        if(CalvinorState.THIS.GetGlobalState(Metadata.key) == Metadata.value)
		{
			SceneScript.THIS.GoTo(Metadata.actionIndex);
		}
        return false;
    }
}
