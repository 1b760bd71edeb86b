// Stand-in for UnityEngine.AudioSource and AudioListener (engine stand-in): nothing is heard. A source keeps its
// clip, volume and pitch; it is playing from Play until Stop while it is active and enabled (clips are blank, so
// the play position stays at the start).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        [SerializeField]
        float m_Volume = 1f;
        [SerializeField]
        float m_Pitch = 1f;
        bool playing;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled; }
        }

        public int timeSamples
        {
            get { return 0; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        // A one-shot plays over whatever the source plays and changes none of its state.
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class AudioListener : Behaviour
    {
        static float globalVolume = 1f;

        public static float volume
        {
            get { return globalVolume; }
            set { globalVolume = value; }
        }
    }
}
