// Stand-in for the Unity engine's audio classes (AudioClip, AudioSource); not the real engine.
// No sound is made: a source only keeps its playback position, which runs with the frames.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int lengthSamples;
        int frequency;

        public float length => frequency <= 0 ? 0f : (float)lengthSamples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, lengthSamples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;

        bool playing;
        bool paused;

        // As in the engine, a paused source does not count as playing.
        public bool isPlaying => playing && !paused;

        // Plays from the current time: a paused source goes on from where it was paused, one that
        // is playing starts again from 0.
        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (playing && !paused)
            {
                time = 0;
            }
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0;
        }

        public void Pause()
        {
            if (playing)
            {
                paused = true;
            }
        }

        public void UnPause()
        {
            paused = false;
        }

        internal override void EngineUpdate()
        {
            if (!playing || paused)
            {
                return;
            }
            time += Time.deltaTime;
            if (clip == null || time >= clip.length)
            {
                Stop();
            }
        }
    }
}
