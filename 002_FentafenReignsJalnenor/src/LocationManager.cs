/*
 * Each frame while the narrative view model is active, this picks the current location from the
 * game model's current context. It applies the location by playing that location's ambient sound
 * and music and showing one of its backgrounds, using the serialized table. SetLocation keeps the
 * current choice while ambient sound is still playing and the request includes it, so the
 * per-frame calls from Update do not re-roll. When the narrative goes inactive, the ambient sound
 * stops and the stored location resets, so the next activation picks afresh.
 */
using System;
using System.Linq;
using ReignsCore;
using ReignsCore.DoD;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Fentafen.Reigns.Jalnenor
{
    public class LocationManager : MonoBehaviour
    {
        /// <summary>
        /// Each row holds one location's assets. A location with no row yields a default value
        /// whose null sound and music make SetLocation stop both.
        /// </summary>
        [Serializable]
        struct LocationInfo
        {
            [FormerlySerializedAs("m_Region")]
            public LocationType m_Location;

            [FormerlySerializedAs("m_Sfx")]
            public SoundEffect m_AmbientSfx;
            public MusicTrack m_Music;
            public Sprite[] m_Backgrounds;
        }
        [FormerlySerializedAs("m_Regions")]
        [SerializeField]
        LocationInfo[] m_Locations;

        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<BackgroundManager> m_BackgroundManager;
        ServiceRef<INarrativeViewModel> m_NarrativeVM;

        ServiceRef<IAmbientSfxManager> m_AmbientSfxManager;
        ServiceRef<BackgroundMusicManager> m_BgMusicManager;

        /// <summary>
        /// This is the last chosen single location, or none before the first choice and after the
        /// narrative goes inactive.
        /// </summary>
        LocationType m_Location;

        void Awake()
        {
            Services.Register(this);
        }

        void Start()
        {
            m_NarrativeVM.Ref?.IsActive.Bind(NarrativeVM_IsActiveChanged);
        }

        void OnDisable()
        {
            StopSfx();
        }

        void OnDestroy()
        {
            Services.Unregister(this);
            m_NarrativeVM.Ref?.IsActive.Unbind(NarrativeVM_IsActiveChanged);
        }

        void Update()
        {
            if (!(m_NarrativeVM.Ref?.IsActive.Value ?? false))
            {
                return;
            }

            var context = m_GameModel.Ref?.CurrentContext;
            if (context == null)
            {
                return;
            }

            var location = context.location;
            // A context without a location falls back to castle only before anything has been
            // chosen; after that, the previous location simply stays.
            if (location == LocationType.none && m_Location == LocationType.none)
            {
                location = LocationType.castle;
            }

            if (location != LocationType.none)
            {
                SetLocation(location);
            }
        }

        public LocationType Location => m_Location;

        public void SetLocation(LocationType locations)
        {
            if (!(m_NarrativeVM.Ref?.IsActive.Value ?? false))
            {
                return;
            }

            var items = Enum.GetValues(typeof(LocationType)).OfType<LocationType>();
            var validLocations = items.Where(r => r != LocationType.none).ToArray();

            // The request is a flag set. If it already contains the current location and that
            // location's ambient sound is still playing, nothing changes, which stops Update from
            // picking a new random location every frame.
            if ((m_AmbientSfxManager.Ref?.IsPlaying ?? false)
                && m_Location != LocationType.none
                && locations.HasFlag(m_Location))
            {
                return;
            }

            var selection = validLocations
                .Where(r => locations.HasFlag(r))
                .ToArray();

            // One matching flag is picked uniformly; for example, a request with two flags set
            // gives each a 1 in 2 chance.
            var chosenLocation = selection[Random.Range(0, selection.Length)];
            m_Location = chosenLocation;

            var info = m_Locations.FirstOrDefault(t => t.m_Location == chosenLocation);
            PlaySfx(info.m_AmbientSfx);
            PlayMusic(info.m_Music);

            var background = info.m_Backgrounds?.RandomElementOrDefault();
            m_BackgroundManager.Ref?.SetNarrative(new[] { background });
        }

        void PlaySfx(SoundEffect sfx)
        {
            if (sfx != null)
            {
                m_AmbientSfxManager.Ref?.Play(sfx);
            }
            else
            {
                m_AmbientSfxManager.Ref?.Stop(0);
            }
        }

        void StopSfx()
        {
            m_AmbientSfxManager.Ref?.Stop(0);
        }

        void PlayMusic(MusicTrack track)
        {
            if (track != null)
            {
                m_BgMusicManager.Ref?.PlayTrack(track);
            }
            else
            {
                m_BgMusicManager.Ref?.Stop();
            }
        }

        void StopMusic()
        {
            m_BgMusicManager.Ref?.Stop();
        }

        /// <summary>
        /// Only the ambient sound stops here; music is left playing.
        /// </summary>
        void NarrativeVM_IsActiveChanged(bool isActive)
        {
            if (!isActive)
            {
                StopSfx();
                m_Location = LocationType.none;
            }
        }
    }
}
