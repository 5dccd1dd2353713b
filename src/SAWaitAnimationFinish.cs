/*
 * Holds the script while a target's PlayableDirector is playing, and forwards stop, pause and
 * resume to the director and to any LoopAnimation on its object.
 */
using Uween;
using UnityEngine;
using UnityEngine.Playables;

public class SAWaitAnimationFinishMetadata
{
	public PlayableDirector Director;
}

public class SAWaitAnimationFinish : ScriptActionBase
{
    public SAWaitAnimationFinishMetadata Metadata = new SAWaitAnimationFinishMetadata();

    public SAWaitAnimationFinish(ScriptActionConfig cfg) : base(cfg)
    {
		if(Config.Target != null)
		{
			Metadata.Director = UFind.FirstAll<PlayableDirector>(cfg.Target);
			// The director is stopped as soon as the action is built, so Tick waits only if the
			// director is playing again by the time Tick runs.
			Metadata.Director?.Stop();
		}
    }

    public override void Start()
    {
    }

    public override bool Tick()
    {
		if(Metadata.Director == null)
		{
			return false;
		}
		if(Metadata.Director.state != PlayState.Playing)
		{
			// Logs the frame, state, duration and time on each Tick where playback is not running,
			// including the Tick that ends the wait.
			Debug.Log("[" + Time.frameCount + "] SAWaitAnimationFinish.Tick(): ANIMATION STATE = " + Metadata.Director.state + ", DURATION = " + Metadata.Director.duration + ", TIME = " + Metadata.Director.time);
		}
        return Metadata.Director.state == PlayState.Playing;
    }

	public override void Stop()
	{
		if(Metadata.Director == null)
		{
			return;
		}
		LoopAnimation loop = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loop != null)
		{
			// Stopping clears the loop's Looping flag, whereas pausing only sets Paused and leaves
			// looping on.
			loop.Looping = false;
		}
		Metadata.Director.Stop();
	}

	public override void PauseTick ()
	{
		if(Metadata.Director == null)
		{
			return;
		}
		LoopAnimation loop = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loop != null)
		{
			loop.Paused = true;
		}
		Metadata.Director.Pause();
	}

	public override void ResumeTick()
	{
		if(Metadata.Director == null)
		{
			return;
		}
		LoopAnimation loop = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loop != null)
		{
			loop.Paused = false;
		}
		Metadata.Director.Resume();
	}
}
