/*
 * Uses the same wall-clock wait as SAWaitTime, but the metadata time is already in milliseconds.
 */
using UnityEngine;

[System.Serializable]
public class SAWaitTimeMSMetadata
{
    public float time;
}

public class SAWaitTimeMS : ScriptActionBase
{
    public SAWaitTimeMSMetadata Metadata;
    long timeStartMillis;

    public SAWaitTimeMS(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SAWaitTimeMSMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SAWaitTimeMSMetadata();
        }
    }

    public override void Start()
    {
        timeStartMillis = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
    }

    public override bool Tick()
    {
        // Example: a time of 250 returns true through 249 ms elapsed and false from 250 ms on; the
        // default of 0 ends on the first Tick.
        return (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond - timeStartMillis) < Metadata.time;
    }
}
