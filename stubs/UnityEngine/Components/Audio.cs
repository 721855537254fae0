// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener), written from this project's callers, with
// no sound device: a source only tracks whether it is playing, by Time.time and the clip's length.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Linear
    }

    public class AudioClip : Object
    {
        /// <summary>Made by the host program in place of an imported sound.</summary>
        public AudioClip(string name)
        {
            this.name = name;
        }

        /// <summary>Seconds.</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        bool playing;
        float playStart;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }

        /// <summary>A non-looping source stops playing clip.length seconds of Time.time after Play.</summary>
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - playStart < clip.length); }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Like Unity: a temporary "One shot audio" object plays the clip and is destroyed after its length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }
}
