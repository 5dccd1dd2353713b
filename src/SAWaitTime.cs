/*
 * Waits for Metadata.time seconds, measured on the wall clock from Start rather than in Unity game
 * time.
 */
using UnityEngine;

public class SAWaitTime : ScriptActionBase
{
    public SAWaitTimeMetadata Metadata;
    long timeStartMillis;

    public SAWaitTime(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SAWaitTimeMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SAWaitTimeMetadata();
        }
    }

    public override void Start()
    {
        timeStartMillis = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
    }

    public override bool Tick()
    {
        // Dividing ticks by 10,000 per millisecond gives milliseconds; for a time of 1.5, the wait
        // lasts until 1500 ms have passed.
        return (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond - timeStartMillis) < (Metadata.time * 1000);
    }
}
