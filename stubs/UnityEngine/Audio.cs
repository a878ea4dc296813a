// Stand-in for Unity (UnityEngine): not the engine; no sound is made: audio sources keep their state and play for the clip's length in unscaled time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { name = ""; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        // Playback position is measured from this unscaled start time.
        float m_start;
        bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        float m_volume = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        // Sounds play in unscaled time, sped up or slowed by pitch.
        float Elapsed => (Time.unscaledTime - m_start) * System.Math.Abs(pitch);

        public bool isPlaying
        {
            get
            {
                if (!m_playing || clip == null) return false;
                if (loop) return true;
                if (Elapsed < clip.length) return true;
                m_playing = false;
                return false;
            }
        }

        public void Play() { m_playing = true; m_start = Time.unscaledTime; }
        public void Stop() { m_playing = false; }
        // One-shots mix over the source without touching clip or isPlaying.
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
