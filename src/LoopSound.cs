using UnityEngine;

/// <summary>
/// On an AudioSource's object: while Looping and not Paused, plays Clip again each time the source
/// stops after playing (back at time 0; a paused source keeps its time). Playing follows the
/// source.
/// </summary>
public class LoopSound : MonoBehaviour
{
    public AudioClip Clip;
    public bool Playing;
    public bool Looping;
    public bool Paused;

    AudioSource source;

    void Start()
    {
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (source == null || Paused)
        {
            return;
        }
        if (Playing && Looping && !source.isPlaying && source.time <= 0)
        {
            source.clip = Clip;
            source.Play();
        }
        Playing = source.isPlaying;
    }
}
