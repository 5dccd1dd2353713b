/*
 * Stops a target's PlayableDirector and any active LoopAnimation on it, recording enough state for
 * Revert to resume playback at the same time with subtitles and looping restored.
 */
using UnityEngine;
using UnityEngine.Playables;

public class SAStopAnimationMetadata
{
	public PlayableDirector Director;
	public SubtitlesAnimation Subtitles;
}

public class SAStopAnimation : ScriptActionBase
{
	public bool wasPlaying;
	public bool wasLooping;
	public double stoppedAtTime;
	public SAStopAnimationMetadata Metadata = new SAStopAnimationMetadata();

    public SAStopAnimation(ScriptActionConfig cfg) : base(cfg)
    {
		if(Config.Target != null)
		{
			Metadata.Director = UFind.FirstAll<PlayableDirector>(cfg.Target);
			Metadata.Subtitles = UFind.FirstAll<SubtitlesAnimation>(cfg.Target);
		}
    }

    public override void Start()
    {
		if(Metadata.Director == null)
		{
			return;
		}
		// The time is saved only while playing, and Revert does nothing unless wasPlaying is set.
		wasPlaying = (Metadata.Director.state == PlayState.Playing);
		if(wasPlaying)
		{
			stoppedAtTime = Metadata.Director.time;
		}
        Metadata.Director.Stop();
		LoopAnimation loop = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loop == null)
		{
			wasLooping = false;
		}
		else
		{
			// Looping counts as active only when the loop is both playing and set to loop.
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
		if(wasPlaying && Metadata.Director != null)
		{
			Metadata.Director.timeUpdateMode = DirectorUpdateMode.DSPClock;
			Metadata.Director.Play();
			// The time is assigned after Play, so playback resumes from the stopped position.
			Metadata.Director.time = stoppedAtTime;
			if(Metadata.Subtitles != null)
			{
				Metadata.Subtitles.PlaySubtitles(Metadata.Director);
			}
			if(wasLooping)
			{
				LoopAnimation loop = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
				if(loop == null)
				{
					// The loop component is re-added if it has gone missing, so looping can still
					// be restored.
					loop = Metadata.Director.gameObject.AddComponent<LoopAnimation>();
				}
				loop.Playing = true;
				loop.Looping = true;
				loop.Subtitles = Metadata.Subtitles;
			}
		}
	}
}
