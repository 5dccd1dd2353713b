/*
 * Holds the script while a target's AudioSource is playing, and forwards stop, pause and resume to
 * the source and to any LoopSound on its object.
 */
using Uween;
using UnityEngine;

[System.Serializable]
public class SAWaitSoundMetadata
{
	/// <summary>
	/// Kept out of JSON serialization, since the source is found from the target rather than parsed
	/// from metadata.
	/// </summary>
	[System.NonSerialized]
	public AudioSource Audio;
}

public class SAWaitSoundFinish : ScriptActionBase
{
    public SAWaitSoundMetadata Metadata;

    public SAWaitSoundFinish(ScriptActionConfig cfg) : base(cfg)
    {
		// With no target Audio stays null, and the wait ends at once.
		Metadata = new SAWaitSoundMetadata();
		if(Config.Target != null)
		{
			Metadata.Audio = UFind.FirstAll<AudioSource>(cfg.Target);
		}
    }

    public override void Start()
    {
    }

    public override bool Tick()
    {
		if(Metadata.Audio == null)
		{
			return false;
		}
        return Metadata.Audio.isPlaying;
    }

	public override void Stop()
	{
		if(Metadata.Audio == null)
		{
			return;
		}
		LoopSound loop = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loop != null)
		{
			// Stop clears Looping on the loop component, while pausing only marks it Paused.
			loop.Looping = false;
		}
		Metadata.Audio.Stop();
	}

	public override void PauseTick ()
	{
		if(Metadata.Audio == null)
		{
			return;
		}
		LoopSound loop = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loop != null)
		{
			loop.Paused = true;
		}
		Metadata.Audio.Pause();
	}

	public override void ResumeTick()
	{
		if(Metadata.Audio == null)
		{
			return;
		}
		LoopSound loop = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loop != null)
		{
			loop.Paused = false;
		}
		// UnPause continues from the paused position, matching the Pause call above.
		Metadata.Audio.UnPause();
	}
}
