/*
 * Chooses background music for each screen and hands it to the music manager service, either as
 * one track or as a shuffled rotation. Each public Play method replaces the playlist and restarts
 * a single coroutine. A one-track playlist is handed over once and the coroutine ends, while a
 * longer one is shuffled and stepped through on a timer, reshuffling when the queue runs dry. Stop
 * and OnDisable end both the coroutine and the music manager's playback, and the component
 * registers itself as a service in Awake and removes itself in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentafen.Reigns.Jalnenor.Combat;
using Fentafen.Reigns.Jalnenor.Automation;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;
using UnityEngine.Assertions;

namespace Fentafen.Reigns.Jalnenor
{
    public class BackgroundMusicManager : MonoBehaviour
    {
        [SerializeField]
        private MusicTrack m_TitleTrack;

        [SerializeField]
        private MusicTrack m_InterReignTrack;

        [SerializeField]
        private MusicTrack m_SongPuzzleTrack;

        [SerializeField]
        private MusicTrack m_OnboardingTrack;

        [SerializeField]
        private MusicTrack m_CombatEasyTrack;

        [SerializeField]
        private MusicTrack m_CombatMediumTrack;

        [SerializeField]
        private MusicTrack m_CombatHardTrack;

        /// <summary>
        /// m_Playlist holds the tracks chosen by the last Play call; m_Queue holds the shuffled
        /// order still to play in the current pass.
        /// </summary>
        private readonly List<MusicTrack> m_Playlist = new List<MusicTrack>();
        private readonly List<MusicTrack> m_Queue = new List<MusicTrack>();

        private ServiceRef<IMusicManager> m_MusicManager;

        /// <summary>
        /// Handle to the running playback coroutine, kept so StartPlayer can stop it before
        /// starting another; it is null when none runs.
        /// </summary>
        private Coroutine m_PlayCoroutine;

        //------------------------------------------------------------------------
        private void Awake()
        {
            Services.Register<BackgroundMusicManager>(this);
        }

        //------------------------------------------------------------------------
        private void OnDisable()
        {
            Stop();
        }

        //------------------------------------------------------------------------
        private void OnDestroy()
        {
            Services.Unregister<BackgroundMusicManager>(this);
        }

        //------------------------------------------------------------------------
        public void PlayTitle()
        {
            SetPlaylist(m_TitleTrack);
        }

        //------------------------------------------------------------------------
        public void PlayInterReign()
        {
            SetPlaylist(m_InterReignTrack);
        }

        //------------------------------------------------------------------------
        public void PlaySongPuzzle()
        {
            SetPlaylist(m_SongPuzzleTrack);
        }

        //------------------------------------------------------------------------
        public void PlayOnboarding()
        {
            SetPlaylist(m_OnboardingTrack);
        }

        //------------------------------------------------------------------------
        public void PlayCombat(MinigameDifficulty difficulty)
        {
            // Tutorial, VeryEasy, Easy and any value not listed share the easy track, while Hard
            // and VeryHard share the hard track.
            switch (difficulty)
            {
                case MinigameDifficulty.Tutorial:
                case MinigameDifficulty.VeryEasy:
                case MinigameDifficulty.Easy:
                default:
                    SetPlaylist(m_CombatEasyTrack);
                    break;

                case MinigameDifficulty.Medium:
                    SetPlaylist(m_CombatMediumTrack);
                    break;

                case MinigameDifficulty.Hard:
                case MinigameDifficulty.VeryHard:
                    SetPlaylist(m_CombatHardTrack);
                    break;
            }
        }

        //------------------------------------------------------------------------
        public void PlayTrack(MusicTrack track)
        {
            // A null track is ignored, and whatever is playing carries on.
            if (track == null)
            {
                return;
            }

            SetPlaylist(track);
        }

        //------------------------------------------------------------------------
        public void Stop()
        {
            StopPlayer();
            m_MusicManager.Ref?.Stop();
        }

        //-------------------------------------------------------------------------
        private void SetPlaylist(MusicTrack track)
        {
            SetPlaylist(new[] { track });
        }

        //-------------------------------------------------------------------------
        private void SetPlaylist(IEnumerable<MusicTrack> tracks)
        {
            m_Playlist.Clear();
            m_Playlist.AddRange(tracks);
            // The queue is cleared so that a rotation from the previous playlist doesn't continue
            // into the new one.
            m_Queue.Clear();

            StartPlayer();
        }

        //-------------------------------------------------------------------------
        private void StartPlayer()
        {
            // During automated tests the playlist is still replaced but nothing starts, and a
            // coroutine that is already running is left alone.
            if (AutomatedTesting.IsRunning)
            {
                return;
            }

            // Stopping first keeps at most one playback coroutine alive.
            StopPlayer();

            m_PlayCoroutine = StartCoroutine(PlayQueue_Coroutine());
        }

        //-------------------------------------------------------------------------
        private void StopPlayer()
        {
            if (m_PlayCoroutine != null)
            {
                StopCoroutine(m_PlayCoroutine);
            }

            m_PlayCoroutine = null;
        }

        //-------------------------------------------------------------------------
        private IEnumerator PlayQueue_Coroutine()
        {
            m_Queue.Clear();
            if (m_Playlist.Count == 0)
            {
                m_MusicManager.Ref?.Stop();
                yield break;
            }

            // A single track is passed to the music manager once, and this coroutine never replays
            // it.
            if (m_Playlist.Count == 1)
            {
                var track = m_Playlist[0];

                m_MusicManager.Ref?.Play(track);

                yield break;
            }

            while (true)
            {
                // When the queue empties, a new pass is built from a fresh shuffle of the whole
                // playlist, so every track plays once per pass.
                if (m_Queue.Count == 0)
                {
                    m_Queue.AddRange(m_Playlist);
                    m_Queue.Shuffle();
                }

                var track = m_Queue[0];
                m_Queue.RemoveAt(0);

                m_MusicManager.Ref?.Play(track);

                // Tracks that aren't intro-and-body tracks get a fixed 120 seconds before the next
                // track starts.
                float trackDuration = 120;

                if (track is IntroAndBodyMusicTrack introAndBody)
                {
                    var introLength = introAndBody.IntroClip.Ref()?.length ?? 0;
                    var bodyLength = introAndBody.BodyClip.Ref()?.length ?? 0;

                    // The intro counts once and the body twice: a 10-second intro with a 60-second
                    // body gives a wait of 10 + 60 × 2 = 130 seconds. A missing clip counts as 0.
                    trackDuration = introLength + bodyLength * 2;
                }

                yield return new WaitForSeconds(trackDuration);
            }
        }
    }
}
