/*
 * Picks a music track from the difficulty of each combat as it starts. It listens to the minigame
 * manager's Started event, which StartCombat raises after its own combat music call, and plays the
 * easy, medium or hard track.
 */
using Scaffold;
using Scaffold.Audio;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class MinigameMusicPlayer : MonoBehaviour
	{
		[SerializeField] private MusicTrack m_EasyMusic;
		[SerializeField] private MusicTrack m_MediumMusic;
		[SerializeField] private MusicTrack m_HardMusic;

		private ServiceRef<MinigameManager> m_MinigameManager;
		private ServiceRef<BackgroundMusicManager> m_MusicManager;
		public void Start()
		{
			if (m_MinigameManager.HasRef)
			{
				m_MinigameManager.Ref.Started += MinigameManager_StartMinigameEvent;
			}
		}

		private void OnDestroy()
		{
			if (m_MinigameManager.HasRef)
			{
				m_MinigameManager.Ref.Started -= MinigameManager_StartMinigameEvent;
			}
		}

		private void MinigameManager_StartMinigameEvent()
		{
			switch (m_MinigameManager.Ref.Settings.Difficulty)
			{
				// Any difficulty other than Medium or Hard, Tutorial included, plays the easy
				// track.
				default:
				case MinigameDifficulty.Easy:
					m_MusicManager.Ref.PlayTrack(m_EasyMusic);
					break;
				case MinigameDifficulty.Medium:
					m_MusicManager.Ref.PlayTrack(m_MediumMusic);
					break;
				case MinigameDifficulty.Hard:
					m_MusicManager.Ref.PlayTrack(m_HardMusic);
					break;
			}
		}
	}
}
