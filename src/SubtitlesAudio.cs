using UnityEngine;

/// <summary>
/// Shows the subtitles in step with an AudioSource's time, while it plays the clip it played
/// when they were started.
/// </summary>
public class SubtitlesAudio : SubtitlesPlayer
{
    AudioSource source;
    AudioClip clip;

    public void PlaySubtitles(AudioSource audioSource)
    {
        source = audioSource;
        clip = audioSource == null ? null : audioSource.clip;
        Follow();
    }

    protected override bool SourceFollowed()
    {
        return source != null && clip != null && source.clip == clip;
    }

    protected override bool SourcePlaying()
    {
        return source.isPlaying;
    }

    protected override double SourceTime()
    {
        return source.time;
    }

    protected override double SourceLength()
    {
        return clip.length;
    }
}
