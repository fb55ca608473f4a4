// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and AudioSettings (Unity engine): no sound.
// A source keeps its settings and plays on the audio clock (dspTime, the game's unscaled time) as if it
// sounded: playing from its scheduled start, until stopped, its scheduled end, or its clip's end unless looping.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Clips here hold no samples.
        public float length
        {
            get { return 0f; }
        }
    }

    public sealed class AudioSettings
    {
        public static double dspTime
        {
            get { return Time.realtimeSinceStartup; }
        }
    }

    public class AudioListener : Behaviour
    {
        private static float s_volume = 1f;

        public static float volume
        {
            get { return s_volume; }
            set { s_volume = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private bool m_loop;
        private float m_volume = 1f;
        private float m_pitch = 1f;
        private bool m_playOnAwake = true;
        private bool m_ignoreListenerVolume;
        private bool m_ignoreListenerPause;
        private bool m_bypassListenerEffects;
        private bool m_playing;
        private double m_start;
        private double m_end;

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public float volume { get { return m_volume; } set { m_volume = value; } }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
        public bool ignoreListenerVolume { get { return m_ignoreListenerVolume; } set { m_ignoreListenerVolume = value; } }
        public bool ignoreListenerPause { get { return m_ignoreListenerPause; } set { m_ignoreListenerPause = value; } }
        public bool bypassListenerEffects { get { return m_bypassListenerEffects; } set { m_bypassListenerEffects = value; } }

        public bool isPlaying
        {
            get
            {
                double now = AudioSettings.dspTime;
                if (!m_playing || m_clip == null || now >= m_end)
                {
                    return false;
                }
                // Every clip's length is zero here, so a source that does not loop counts as
                // playing only until its scheduled start, where Unity's plays on to the end of the
                // clip.
                return m_loop || now < m_start + m_clip.length;
            }
        }

        // Seconds into the clip.
        public float time
        {
            get
            {
                if (!isPlaying)
                {
                    return 0f;
                }
                double elapsed = System.Math.Max(0.0, AudioSettings.dspTime - m_start);
                if (m_loop && m_clip.length > 0f)
                {
                    elapsed %= m_clip.length;
                }
                return (float)elapsed;
            }
        }

        public void PlayScheduled(double time)
        {
            m_playing = true;
            m_start = time;
            m_end = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time)
        {
            m_end = time;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
