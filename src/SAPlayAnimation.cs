/*
 * Script action that plays the PlayableDirector and subtitles found under the config's Target.
 * Optional looping and blur-after-end are handled by helper components on the director's object.
 * Loop and BlurAfterEnd come from the config's JSON. Director and Subtitles are NonSerialized and
 * are filled by lookup. Start arms the helpers and plays, while Stop, PauseTick, ResumeTick and
 * Revert switch off, pause, resume or undo the same director and helpers.
 */
using UnityEngine.Playables;
using UnityEngine;

[System.Serializable]
public class SAPlayAnimationMetadata {
	[System.NonSerialized]
	public PlayableDirector Director;
	[System.NonSerialized]
	public SubtitlesAnimation Subtitles;
	public bool Loop;
	public bool BlurAfterEnd;

}

public class SAPlayAnimation: ScriptActionBase {

	public SAPlayAnimationMetadata Metadata = new SAPlayAnimationMetadata();

	/// <summary>
	/// Without a Target, Metadata keeps its defaults and Director stays null, so every method
	/// returns at once.
	/// </summary>
	public SAPlayAnimation(ScriptActionConfig cfg) : base(cfg) {
		if(cfg.Target != null) {
			Metadata = JsonUtility.FromJson<SAPlayAnimationMetadata>(cfg.Metadata);
			Metadata.Director = UFind.FirstAll<PlayableDirector>(cfg.Target);
			// The director is stopped here so it stays idle until Start runs.
			Metadata.Director?.Stop();
			Metadata.Subtitles = UFind.FirstAll<SubtitlesAnimation>(cfg.Target);
		}
	}

	public override void Start() {
		if(Metadata.Director == null)
			return;

		LoopAnimation loopAnim = null;
		if(Metadata.Loop) {
			// An existing helper is reused rather than a second one being added on every Start.
			loopAnim = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
			if(loopAnim != null) {
				loopAnim.Playing = false;
				loopAnim.Looping = true;
			} else {
				loopAnim = Metadata.Director.gameObject.AddComponent<LoopAnimation>();
				loopAnim.Playing = false;
				loopAnim.Looping = true;
			}
		}

		BlurAnimationAfterEnd blurAnim = null;
		if(Metadata.BlurAfterEnd) {
			blurAnim = Metadata.Director.gameObject.GetComponent<BlurAnimationAfterEnd>();
			if(blurAnim != null) {
				blurAnim.Playing = false;
				blurAnim.Blurring = true;
			} else {
				blurAnim = Metadata.Director.gameObject.AddComponent<BlurAnimationAfterEnd>();
				blurAnim.Playing = false;
				blurAnim.Blurring = true;
			}
		}

		// DSPClock drives the director from the audio DSP clock.
		Metadata.Director.timeUpdateMode = DirectorUpdateMode.DSPClock;
		Metadata.Director.Play();
		Metadata.Subtitles?.PlaySubtitles(Metadata.Director);

		// The looping helper receives the subtitles only after playback and subtitles have
		// started.
		if(loopAnim != null) {
			loopAnim.Subtitles = Metadata.Subtitles;
		}
	}

	public override void Stop() {
		if(Metadata.Director == null)
			return;

		// The helpers are looked up regardless of the Loop and BlurAfterEnd flags, so helpers
		// added by an earlier Start are switched off as well.
		LoopAnimation loopAnim = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loopAnim != null) {
			loopAnim.Looping = false;
		}

		BlurAnimationAfterEnd blurAnim = Metadata.Director.gameObject.GetComponent<BlurAnimationAfterEnd>();
		if(blurAnim != null) {
			blurAnim.Blurring = false;
		}

		Metadata.Director.Stop();
		Metadata.Subtitles?.StopSubtitles();
	}

	public override void PauseTick() {
		if(Metadata.Director == null) {
			return;
		}
		LoopAnimation loopAnim = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loopAnim != null) {
			loopAnim.Paused = true;
		}
		BlurAnimationAfterEnd blurAnim = Metadata.Director.gameObject.GetComponent<BlurAnimationAfterEnd>();
		if(blurAnim != null) {
			blurAnim.Paused = true;
		}
		Metadata.Director.Pause();
	}

	public override void ResumeTick() {
		if(Metadata.Director == null) {
			return;
		}
		LoopAnimation loopAnim = Metadata.Director.gameObject.GetComponent<LoopAnimation>();
		if(loopAnim != null) {
			loopAnim.Paused = false;
		}
		BlurAnimationAfterEnd blurAnim = Metadata.Director.gameObject.GetComponent<BlurAnimationAfterEnd>();
		if(blurAnim != null) {
			blurAnim.Paused = false;
		}
		Metadata.Director.Resume();
	}

	public override void Revert() {
		if(Metadata.Director == null)
			return;

		// The director is stopped only if it is still playing, but the blur is reverted in either
		// case.
		if(Metadata.Director.state == PlayState.Playing) {
			Metadata.Director.Stop();
			Metadata.Subtitles?.StopSubtitles();
		}

		BlurAnimationAfterEnd blurAnim = Metadata.Director.gameObject.GetComponent<BlurAnimationAfterEnd>();
		if(blurAnim != null) {
			blurAnim.RevertBlur();
		}
	}

}
