using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{

	public class Dryad : Monster
	{

		[SerializeField]
		private float m_BowProbability;
		[SerializeField]
		private DryadBow m_BowTemplate;

		private int m_Countdown;
		private DryadBow m_Bow;
		/// <summary>
		/// Empty override replaces the base Start.
		/// </summary>
		protected override void Start() { }

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_Bow != null)
				Destroy(m_Bow);
		}

		public override void Init(CombatView view, HealthView healthView)
		{
			base.Init(view, healthView);
			m_Countdown = 0;
		}

		/// <summary>
		/// Fires a bow at a random column now and then, as long as no other bow is active and the Jalnenor is in a column.
		/// The bow is created as a child of this monster.
		/// </summary>
		public override void Tick()
		{
			base.Tick();

			m_Countdown = Mathf.Max(0, m_Countdown - 1);
			if (m_Countdown > 0)
				return;
			
			// Only one bow at a time.
			if (m_Bow != null)
				return;

			// Fires only while the jalnenor is in a column.
			if (View.JalnenorColumn != null)
			{
				if (Random.value < m_BowProbability)
					FireBow();
			}
		}

		private void FireBow()
		{
			var columnID = Random.Range(0, View.NumColumns);
			// The bow is a child of this monster, so it goes when the monster goes.
			m_Bow = (DryadBow)Instantiate(m_BowTemplate, transform, worldPositionStays:false);
			m_Bow.Init(columnID);
			// 5 ticks of cooldown.
			m_Countdown = 5;
		}
	}

}
