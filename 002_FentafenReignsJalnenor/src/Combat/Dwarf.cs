/*
 * Monster that, whenever its countdown has run out, may blow every jalnenor card out of one random
 * column holding such a card. Tick lowers the countdown and rolls m_AardProbability. StartAard
 * takes its pick from GetColumnsContainingJalnenorAttack, sends those cards flying off, spawns the
 * VFX on that column and pauses for five ticks. If no column holds a jalnenor card, nothing
 * happens and the countdown stays at zero.
 */
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;
using Scaffold;
using System.Linq;
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Dwarf : Monster
	{
		[SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs("m_NailProbability")]
		private float m_AardProbability;
		[SerializeField]
		private GameObject m_MonsterAardVfx;

		private int m_Countdown;

		public override void Init(CombatView view, HealthView healthView)
		{
			base.Init(view, healthView);
			m_Countdown = 0;
		}

		/// <summary>
		/// Start an Aard every while, as long as there are Jalnenor attacks to blow away.
		/// </summary>
		public override void Tick()
		{
			base.Tick();

			m_Countdown = Mathf.Max(0, m_Countdown - 1);
			if (m_Countdown > 0)
				return;

			if (Random.value < m_AardProbability)
				StartAard();
		}

		private void StartAard()
		{
			var availableColumns = GetColumnsContainingJalnenorAttack().ToArray();
			if (availableColumns.Length == 0)
				return;

			var column = availableColumns.RandomElement();
			if (column == null)
				return;

			for (var i = 0; i < column.NumCells; i++)
			{
				var card = column.GetCell(i).Card;
				if (card is JalnenorCard)
					card.FlyOff();
			}
			
			CardsEventManager.SpawnVFX(m_MonsterAardVfx, column, 1, false);

			// Reset the countdown after the VFX
			m_Countdown = 5;
		}

		/// <summary>
		/// A column is yielded once per jalnenor card in it, so a column holding two such cards
		/// appears twice and is twice as likely to be picked.
		/// </summary>
		private IEnumerable<Column> GetColumnsContainingJalnenorAttack()
		{
			foreach (var column in MinigameManager.View.Columns)
			{
				for (var row = 0; row < column.NumCells; row++)
				{
					if (column.GetCell(row).Card is JalnenorCard)
						yield return column;
				}
			}
		}
	}
}
