/*
 * Stops a target's AudioSource and any active LoopSound, saving the clip, position and loop state
 * so that Revert can restart the same clip from where it stopped.
 */
using UnityEngine;

public class SAStopSoundMetadata
{
	public AudioSource Audio;
}

public class SAStopSound : ScriptActionBase
{
	public bool wasPlaying;
	public AudioClip wasPlayingClip;
	public bool wasLooping;
	public float stoppedAtTime;
	public SAStopSoundMetadata Metadata = new SAStopSoundMetadata();

    public SAStopSound(ScriptActionConfig cfg) : base(cfg)
    {
		if(Config.Target != null)
		{
			Metadata.Audio = UFind.FirstAll<AudioSource>(cfg.Target);
		}
    }

    public override void Start()
    {
		if(Metadata.Audio == null)
		{
			return;
		}
		wasPlaying = Metadata.Audio.isPlaying;
		// Clip and position are captured before Stop, so they reflect what was audible.
		if(wasPlaying)
		{
			wasPlayingClip = Metadata.Audio.clip;
			stoppedAtTime = Metadata.Audio.time;
		}
        Metadata.Audio.Stop();
		LoopSound loop = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loop == null)
		{
			wasLooping = false;
		}
		else
		{
			wasLooping = loop.Playing && loop.Looping;
			if(wasLooping)
			{
				loop.Playing = false;
				loop.Looping = false;
			}
		}
    }

	public override void Revert()
	{
		if(wasPlaying && Metadata.Audio != null)
		{
			// The clip is set before the time, so the position applies to the restored clip.
			Metadata.Audio.clip = wasPlayingClip;
			Metadata.Audio.time = stoppedAtTime;
			Metadata.Audio.Play();
			if(wasLooping)
			{
				LoopSound loop = Metadata.Audio.gameObject.GetComponent<LoopSound>();
				if(loop == null)
				{
					// A missing LoopSound is re-added and given the saved clip so looping can
					// resume.
					loop = Metadata.Audio.gameObject.AddComponent<LoopSound>();
				}
				loop.Clip = wasPlayingClip;
				loop.Playing = true;
				loop.Looping = true;
			}
		}
	}
}
