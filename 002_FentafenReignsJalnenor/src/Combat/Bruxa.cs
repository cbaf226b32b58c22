using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;
using System.Linq;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Bruxa : Monster
	{
		[SerializeField]
		private int m_SonicWaveDuration;
		[SerializeField]
		private float m_SonicWaveProbability;
		[SerializeField]
		private GameObject m_SonicWaveVfx;
		[SerializeField]
		private ParticleSystem m_SonicWaveStartVfx;

		private int m_Countdown;

		/// <summary>
		/// Replaces the base Start and stops the start effect so it doesn't play before the first
		/// wave.
		/// </summary>
		protected override void Start()
		{
			m_SonicWaveStartVfx.Stop();
		}

		public override void Init(CombatView view, HealthView healthView)
		{
			base.Init(view, healthView);
			m_Countdown = 0;
		}

		/// <summary>
		/// Starts a sonic wave on a random column now and then, as long as no other sonic wave is happening.
		/// </summary>
		public override void Tick()
		{
			base.Tick();

			// Counts down one per tick; waves are tried only once it reaches 0.
			m_Countdown = Mathf.Max(0, m_Countdown - 1);
			if (m_Countdown > 0)
				return;
			
			// Only one loud column at a time.
			if (MinigameManager.View.Columns.Any(c => c.IsSuperLoud))
				return;
			
			if (Random.value < m_SonicWaveProbability)
				StartSonicWave();
		}

		private void StartSonicWave()
		{
			// A random column that is already hurtful skips the wave without a retry, and the
			// countdown is left at 0.
			var column = MinigameManager.View.GetColumn(Random.Range(0, MinigameManager.View.NumColumns));
			
			// Skip columns that are already hurtful
			if (column.IsHurtful)
				return;
			
			// Restart the start VFX
			m_SonicWaveStartVfx.Stop();
			// Stop then Play restarts the effect even if it is still playing.
			m_SonicWaveStartVfx.Play(true);
			
			CardsEventManager.SonicWave(column, m_SonicWaveDuration);
			CardsEventManager.SpawnVFX(m_SonicWaveVfx, column, m_SonicWaveDuration);

			// Reset the countdown after the VFX
			m_Countdown = 5 + m_SonicWaveDuration;
		}
	}
}
