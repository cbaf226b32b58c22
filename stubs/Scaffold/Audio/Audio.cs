// Stand-in for the studio framework's audio assets and services (Scaffold.Audio: SoundEffect, MusicTrack, PlaySfx, ISfxManager, IAmbientSfxManager, IMusicManager), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.Audio
{
    /// <summary>A sound asset: one or more clips, one picked per play, played through the sfx service.</summary>
    public class SoundEffect : ScriptableObject
    {
        [SerializeField] AudioClip[] m_Clips = new AudioClip[0];
        [SerializeField] bool m_Loop;

        internal bool Loop => m_Loop;

        /// <summary>Plays the effect (the clip at the index, or a random one for -1); returns the voice id, -1 when nothing plays.</summary>
        public int Play(UnityEngine.Object context = null, int clipIndex = -1)
        {
            var sfx = Services.Get<ISfxManager>(false) as SfxManager;
            return sfx != null ? sfx.Play(this, clipIndex) : -1;
        }

        /// <summary>The clip a play uses: the one at the index, or a random one; null when there is none.</summary>
        internal AudioClip PickClip(int clipIndex)
        {
            if (m_Clips == null || m_Clips.Length == 0)
            {
                return null;
            }

            return clipIndex >= 0 && clipIndex < m_Clips.Length ? m_Clips[clipIndex] : m_Clips[UnityEngine.Random.Range(0, m_Clips.Length)];
        }
    }

    /// <summary>A music asset played by the music service.</summary>
    public class MusicTrack : ScriptableObject
    {
    }

    /// <summary>A track made of an intro clip played once, then a body clip.</summary>
    public class IntroAndBodyMusicTrack : MusicTrack
    {
        [SerializeField] AudioClip m_IntroClip;
        [SerializeField] AudioClip m_BodyClip;

        public AudioClip IntroClip => m_IntroClip;

        public AudioClip BodyClip => m_BodyClip;
    }

    /// <summary>A component that plays its sound effect and can stop the voice it started.</summary>
    public class PlaySfx : MonoBehaviour
    {
        [SerializeField] SoundEffect m_Sfx;

        int m_Voice = -1;

        public void Play()
        {
            if (m_Sfx != null)
            {
                m_Voice = m_Sfx.Play(this);
            }
        }

        public void Stop()
        {
            if (m_Voice >= 0)
            {
                Services.Get<ISfxManager>(false)?.Stop(m_Voice);
                m_Voice = -1;
            }
        }
    }

    public interface ISfxManager
    {
        /// <summary>Plays the effect; returns its voice id.</summary>
        int Play(SoundEffect sfx);

        void Stop(int voice, float fadeSeconds = 0f);
    }

    public interface IAmbientSfxManager
    {
        bool IsPlaying { get; }

        void Play(SoundEffect sfx);

        void Stop(int layer);
    }

    public interface IMusicManager
    {
        void Play(MusicTrack track);

        void Stop();
    }

    /// <summary>
    /// The sound effect service with no audio device: it keeps the voices that are playing. A voice ends when its
    /// clip's length has passed (a looping one when stopped); a stop with a fade ends it after the fade.
    /// Registers itself as <see cref="ISfxManager"/> in Awake. It holds the mixer's channel volumes (linear, 0 to 1,
    /// -3 dB by default), each a console variable <c>volume_&lt;channel&gt;</c>.
    /// </summary>
    public class SfxManager : MonoBehaviour, ISfxManager
    {
        static readonly string[] k_Channels = { "master", "music", "sfx", "ambient", "voice", "ui" };

        /// <summary>The channels' volumes, by channel name.</summary>
        public readonly Dictionary<string, float> Volumes = new Dictionary<string, float>();

        sealed class Voice
        {
            public SoundEffect Sfx;
            public float EndTime;
        }

        readonly Dictionary<int, Voice> m_Voices = new Dictionary<int, Voice>();
        int m_NextVoice;

        /// <summary>The effects playing now.</summary>
        public IEnumerable<SoundEffect> Playing
        {
            get
            {
                foreach (var voice in m_Voices.Values)
                {
                    yield return voice.Sfx;
                }
            }
        }

        void Awake() => Services.Register<ISfxManager>(this);

        void Start()
        {
            foreach (var channel in k_Channels)
            {
                Volumes[channel] = 0.7079458f;
                Services.Get<Console.ICVarManager>(false)?.Register(new Console.FloatCVar("volume_" + channel, this, $"Volume of the {channel} channel",
                    () => Volumes[channel], value => Volumes[channel] = value, new FloatRange(0f, 1f)));
            }
        }

        void OnDestroy()
        {
            Services.Unregister<ISfxManager>(this);
            Services.Get<Console.ICVarManager>(false)?.UnregisterAll(this);
        }

        void Update()
        {
            var now = Time.unscaledTime;
            var ended = new List<int>();
            foreach (var pair in m_Voices)
            {
                if (pair.Value.EndTime <= now)
                {
                    ended.Add(pair.Key);
                }
            }

            foreach (var voice in ended)
            {
                m_Voices.Remove(voice);
            }
        }

        public int Play(SoundEffect sfx) => Play(sfx, -1);

        internal int Play(SoundEffect sfx, int clipIndex)
        {
            if (sfx == null)
            {
                return -1;
            }

            var clip = sfx.PickClip(clipIndex);
            var length = clip != null ? clip.length : 0f;
            var voice = m_NextVoice++;
            m_Voices[voice] = new Voice { Sfx = sfx, EndTime = sfx.Loop ? float.PositiveInfinity : Time.unscaledTime + length };
            return voice;
        }

        public void Stop(int voice, float fadeSeconds = 0f)
        {
            if (!m_Voices.TryGetValue(voice, out var playing))
            {
                return;
            }

            if (fadeSeconds > 0f)
            {
                playing.EndTime = Math.Min(playing.EndTime, Time.unscaledTime + fadeSeconds);
            }
            else
            {
                m_Voices.Remove(voice);
            }
        }
    }

    /// <summary>
    /// The ambience service with no audio device: it keeps the ambience playing on each layer (an ambience loops
    /// until stopped or replaced). Registers itself as <see cref="IAmbientSfxManager"/> in Awake.
    /// </summary>
    public class AmbientSfxManager : MonoBehaviour, IAmbientSfxManager
    {
        const int k_BaseLayer = 0;

        readonly Dictionary<int, SoundEffect> m_Layers = new Dictionary<int, SoundEffect>();

        /// <summary>The ambiences playing now.</summary>
        public IEnumerable<SoundEffect> Playing => m_Layers.Values;

        public bool IsPlaying => m_Layers.Count > 0;

        void Awake() => Services.Register<IAmbientSfxManager>(this);

        void OnDestroy() => Services.Unregister<IAmbientSfxManager>(this);

        /// <summary>Plays the ambience on the base layer, in place of the one there.</summary>
        public void Play(SoundEffect sfx)
        {
            if (sfx == null)
            {
                m_Layers.Remove(k_BaseLayer);
            }
            else
            {
                m_Layers[k_BaseLayer] = sfx;
            }
        }

        /// <summary>Stops the ambience on the layer.</summary>
        public void Stop(int layer) => m_Layers.Remove(layer);
    }

    /// <summary>
    /// The music service with no audio device: it keeps the track playing until stopped or replaced.
    /// Registers itself as <see cref="IMusicManager"/> in Awake.
    /// </summary>
    public class MusicManager : MonoBehaviour, IMusicManager
    {
        public MusicTrack CurrentTrack { get; private set; }

        void Awake() => Services.Register<IMusicManager>(this);

        void OnDestroy() => Services.Unregister<IMusicManager>(this);

        public void Play(MusicTrack track) => CurrentTrack = track;

        public void Stop() => CurrentTrack = null;
    }
}
