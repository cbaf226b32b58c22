using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;
using System.Linq;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Dragon : Monster
	{
		[SerializeField]
		private int m_FireBreathDuration = 4;
		[SerializeField]
		private float m_FireBreathProbability = .07f;
		[SerializeField]
		private GameObject m_FireBreathVFX;

		private int m_Countdown;

		public override void Init(CombatView view, HealthView healthView)
		{
			base.Init(view, healthView);
			m_Countdown = 0;
		}

		/// <summary>
		/// Starts a random FireBreath now and then, as long as fewer than 2 columns are hurtful.
		/// </summary>
		public override void Tick()
		{
			base.Tick();

			m_Countdown = Mathf.Max(0, m_Countdown - 1);
			if (m_Countdown > 0)
				return;
			
			// With 2 or more hurtful columns no fire breath starts.
			var hurtfulColumnCount = MinigameManager.View.Columns.Count(c => c.IsHurtful);
			if (hurtfulColumnCount >= 2)
				return;
			
			if (Random.value < m_FireBreathProbability)
				StartFireBreath();
		}

		private void StartFireBreath()
		{
			// If the picked column is hurtful nothing happens this tick and the countdown stays at
			// 0.
			var column = MinigameManager.View.GetColumn(Random.Range(0, MinigameManager.View.NumColumns));
			
			// Skip columns that are already hurtful.
			if (column.IsHurtful)
				return;

			CardsEventManager.FireBreath(column, m_FireBreathDuration);
			CardsEventManager.SpawnVFX(m_FireBreathVFX, column, m_FireBreathDuration);

			// Reset the countdown after the VFX
			m_Countdown = 5 + m_FireBreathDuration;
		}
	}
}
