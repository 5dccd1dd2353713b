/*
 * Watches a child PlayableDirector and, when Blurring is set, starts an SAShowBlur run on the
 * frame the director stops playing. RevertBlur starts the reverse run. Update ticks whichever run
 * is active until Tick or RevertTick returns false. Paused freezes all of it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;

public class BlurAnimationAfterEnd : MonoBehaviour
{
    public PlayableDirector Director;
    public bool Playing;
    public bool Blurring;
    public bool Paused;
    public bool BlurActionRunning;
    public bool BlurActionReverting;

    public SAShowBlur BlurAction;

    void Start()
    {
        BlurAction = new SAShowBlur();
        Director = gameObject.GetComponentInChildren<PlayableDirector>();
        if(Director == null)
        {
            return;
        }
        Playing = Director.state == PlayState.Playing;
    }
    void Update()
    {
        if(Director == null)
        {
            return;
        }
        if(Paused)
        {
            return;
        }
        // While a run is in progress, the director is not sampled, so Playing keeps the value from
        // before the run.
        if(BlurActionRunning)
        {
            BlurActionRunning = BlurAction.Tick();
            return;
        } else if(BlurActionReverting)
        {
            BlurActionReverting = BlurAction.RevertTick();
            return;
        }
        // Edge-triggered: Playing holds the previous frame's state, so Blur fires once, when
        // playing changes to not playing.
        if (Playing && Blurring && Director.state != PlayState.Playing)
            Blur();

        Playing = Director.state == PlayState.Playing;
    }
    /// <summary>
    /// A revert in progress is stopped first, so only one direction ever ticks.
    /// </summary>
    void Blur()
    {
        if(BlurActionReverting)
        {
            BlurAction.Stop();
            BlurActionReverting = false;
        }
        BlurAction.Start();
        BlurActionRunning = true;
    }
    /// <summary>
    /// Mirrors Blur: a forward run is stopped before the revert starts.
    /// </summary>
    public void RevertBlur()
    {
        if(BlurActionRunning)
        {
            BlurAction.Stop();
            BlurActionRunning = false;
        }
        BlurAction.Revert();
        BlurActionReverting = true;
    }
}
