/*
 * Script action that plays the AudioClip and SubtitlesAudio found at ClipIndex in the scene's
 * AudioTracks, on the AudioSource found under the config's Target. With Loop set, it also arms a
 * LoopSound helper on that AudioSource's object. Only ClipIndex and Loop come from the JSON; the
 * other fields are filled by lookup.
 */
using UnityEngine;

[System.Serializable]
public class SAPlaySoundMetadata {
	[System.NonSerialized]
	public AudioSource Audio;
	[System.NonSerialized]
	public AudioClip Clip;
	[System.NonSerialized]
	public SubtitlesAudio Subtitles;

	public int ClipIndex;
	public bool Loop;

}

public class SAPlaySound: ScriptActionBase {

	public SAPlaySoundMetadata Metadata = new SAPlaySoundMetadata();

	public SAPlaySound(ScriptActionConfig cfg) : base(cfg) {
		if(cfg.Target != null) {
			Metadata = JsonUtility.FromJson<SAPlaySoundMetadata>(cfg.Metadata);
			Metadata.Audio = UFind.FirstAll<AudioSource>(cfg.Target);
			// A negative ClipIndex is clamped to 0, so -3 plays track 0. An index past the end of
			// either array leaves that field null, and a null Clip makes Start do nothing.
			int index = Metadata.ClipIndex;
			if(index < 0) {
				index = 0;
			}
			AudioTracks tracks = Object.FindObjectOfType<AudioTracks>();
			if(tracks != null) {
				if(index >= 0 && index < tracks.Tracks.Length) {
					Metadata.Clip = tracks.Tracks[index];
				}
				if(index >= 0 && index < tracks.Subtitles.Length) {
					Metadata.Subtitles = tracks.Subtitles[index];
				}
			}
		}
	}

	public override void Start() {
		if(Metadata.Clip == null) {
			return;
		}
		if(Metadata.Audio == null) {
			return;
		}

		if(Metadata.Loop) {
			// An existing LoopSound is reused and given the current clip instead of a new one
			// being added.
			LoopSound loopSound = Metadata.Audio.gameObject.GetComponent<LoopSound>();
			if(loopSound != null) {
				loopSound.Clip = Metadata.Clip;
				loopSound.Playing = false;
				loopSound.Looping = true;
			} else {
				loopSound = Metadata.Audio.gameObject.AddComponent<LoopSound>();
				loopSound.Clip = Metadata.Clip;
				loopSound.Playing = false;
				loopSound.Looping = true;
			}
		}

		Metadata.Audio.clip = Metadata.Clip;
		Metadata.Audio.Play();
		Metadata.Subtitles?.PlaySubtitles(Metadata.Audio);
	}

	/// <summary>
	/// Stop needs only the AudioSource, so it also switches off any LoopSound left from an earlier
	/// Start.
	/// </summary>
	public override void Stop() {
		if(Metadata.Audio == null) {
			return;
		}
		LoopSound loopSound = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loopSound != null) {
			loopSound.Looping = false;
		}

		Metadata.Audio.Stop();
		Metadata.Subtitles?.StopSubtitles();
	}

	public override void PauseTick() {
		if(Metadata.Audio == null) {
			return;
		}
		LoopSound loopSound = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loopSound != null) {
			loopSound.Paused = true;
		}
		// Pause and UnPause keep the playback position, so ResumeTick continues where the clip
		// stopped.
		Metadata.Audio.Pause();
	}

	public override void ResumeTick() {
		if(Metadata.Audio == null) {
			return;
		}
		LoopSound loopSound = Metadata.Audio.gameObject.GetComponent<LoopSound>();
		if(loopSound != null) {
			loopSound.Paused = false;
		}
		Metadata.Audio.UnPause();
	}

}
