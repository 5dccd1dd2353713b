using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// On a PlayableDirector's object: while Looping and not Paused, plays the director again from the
/// start, with its Subtitles, each time it stops after playing (back at time 0; a paused director
/// keeps its time). Playing follows the director.
/// </summary>
public class LoopAnimation : MonoBehaviour
{
    public bool Playing;
    public bool Looping;
    public bool Paused;
    public SubtitlesAnimation Subtitles;

    PlayableDirector director;

    void Start()
    {
        director = GetComponentInChildren<PlayableDirector>();
    }

    void Update()
    {
        if (director == null || Paused)
        {
            return;
        }
        if (Playing && Looping && director.state != PlayState.Playing && director.time <= 0)
        {
            director.time = 0;
            director.Play();
            Subtitles?.PlaySubtitles(director);
        }
        Playing = director.state == PlayState.Playing;
    }
}
