// Stand-in for the engine's AudioSource (UnityEngine): keeps the clip and settings and a playing flag; no sound is made.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float _volume = 1f;
        bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        // A blank clip has no length, so only a looping source keeps playing.
        public bool isPlaying => _playing && isActiveAndEnabled && !Object.IsNull(clip) && (loop || clip.length > 0f);

        public void Play() => _playing = true;
        public void Stop() => _playing = false;
    }
}
