/*
 * Monster that, whenever its countdown is idle, first rolls for roots on two adjacent columns and
 * otherwise rolls for a pair of crows. Roots show their VFX at once but are applied by a coroutine
 * after a short delay. Crows are two instantiated children. Each attack holds off the next one
 * until five ticks after its effect ends.
 */
using UnityEngine;
using System.Collections;

namespace Fentafen.Reigns.Jalnenor.Combat
{

	public class Leshen : Monster
	{

		[SerializeField]
		private int m_RootsDuration = 4;
		[SerializeField]
		private float m_RootsProbability;
		[SerializeField]
		private GameObject m_RootsVfx;

		[SerializeField]
		private Crow m_Crow;

		private int m_Countdown;

		public override void Init(CombatView view, HealthView healthView)
		{
			base.Init(view, healthView);
			m_Countdown = 0;
		}

		/// <summary>
		/// Now and then start roots on two neighbouring columns, or else send crows.
		/// </summary>
		public override void Tick()
		{
			base.Tick();
			
			m_Countdown = Mathf.Max(0, m_Countdown - 1);
			if (m_Countdown > 0)
				return;

			if (Random.value < m_RootsProbability)
			{
				StartRoots();
			}
			else if (Random.value < MinigameManager.Parameters.CrowProbability)
			{
				StartCrows();
			}
		}

		private void StartCrows()
		{
			var columnID = Random.Range(0, View.NumColumns);
			// Range(1, NumColumns) gives an offset from 1 to NumColumns-1, so the second column
			// always differs from the first: with 4 columns, columnID 3 and offset 2 give column
			// 1.
			var columnID2 = (columnID + Random.Range(1, View.NumColumns)) % View.NumColumns;

			var crow1 = (Crow)Instantiate(m_Crow, transform, worldPositionStays:false);
			var crow2 = (Crow)Instantiate(m_Crow, transform, worldPositionStays:false);
			crow1.Init(columnID);
			crow2.Init(columnID2);

			m_Countdown = 5 + Mathf.Max(crow1.DurationInTicks, crow2.DurationInTicks);
		}

		private void StartRoots()
		{
			// The upper bound is exclusive, so the first column stops at NumColumns-2 and its
			// right neighbour always exists: with 4 columns the pair is 0-1, 1-2 or 2-3.
			var columnID = Random.Range(0, View.NumColumns - 1);
			var columnID2 = columnID + 1;

			var column1 = View.GetColumn(columnID);
			var column2 = View.GetColumn(columnID2);

			// Spawn the vfx asap
			var duration = 20;
			CardsEventManager.SpawnVFX(m_RootsVfx, column1, duration);
			CardsEventManager.SpawnVFX(m_RootsVfx, column2, duration);

			// Delay the roots a little bit
			var delay = MinigameManager.FractionOfTickToSeconds(2);
			StartCoroutine(Roots_Coroutine(delay, column1, column2));

			// Reset the countdown after the VFX
			m_Countdown = 5 + duration;
		}

		private IEnumerator Roots_Coroutine(float delay, params Column[] columns)
		{
			yield return new WaitForSeconds(delay);

			foreach (var column in columns)
			{
				CardsEventManager.Roots(column, m_RootsDuration);
			}
		}
	}

}
