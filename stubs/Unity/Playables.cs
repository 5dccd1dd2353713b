// Stand-in for the Unity engine's UnityEngine.Playables (PlayableDirector); not the real engine.
// A director here plays no timeline: it only keeps its time, which runs with the frames.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public enum DirectorUpdateMode { DSPClock, GameTime }

    public class PlayableDirector : Behaviour
    {
        public double time;
        // Settable in the stand-in (the engine takes it from the timeline asset), so that a blank
        // animation has a length.
        public double duration;
        // Kept only; every mode advances with Time.deltaTime here.
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;

        bool pausedMidway;

        public PlayState state { get; private set; } = PlayState.Paused;

        public void Play()
        {
            state = PlayState.Playing;
            pausedMidway = false;
        }

        public void Stop()
        {
            state = PlayState.Paused;
            pausedMidway = false;
            time = 0;
        }

        public void Pause()
        {
            if (state == PlayState.Playing)
            {
                pausedMidway = true;
            }
            state = PlayState.Paused;
        }

        public void Resume()
        {
            if (pausedMidway)
            {
                Play();
            }
        }

        // Reaching the duration stops the director, so its state leaves Playing (callers wait on that).
        internal override void EngineUpdate()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= duration)
            {
                Stop();
            }
        }
    }
}
