/*
 * Binds SubtitlesPlayer to a PlayableDirector: PlaySubtitles keeps it and starts following, then
 * each base Update polls these overrides for presence, state, time and duration.
 */
using UnityEngine.Playables;

/// <summary>
/// Shows the subtitles in step with a PlayableDirector's time.
/// </summary>
public class SubtitlesAnimation : SubtitlesPlayer
{
    PlayableDirector director;

    public void PlaySubtitles(PlayableDirector playableDirector)
    {
        director = playableDirector;
        Follow();
    }

    protected override bool SourceFollowed()
    {
        // Only a null or destroyed director ends following; the played asset is not checked.
        return director != null;
    }

    protected override bool SourcePlaying()
    {
        return director.state == PlayState.Playing;
    }

    protected override double SourceTime()
    {
        return director.time;
    }

    protected override double SourceLength()
    {
        return director.duration;
    }
}
