using UnityEngine;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	/// <summary>
	/// Base for monster cards; each one subscribes to the Igni event in Init and unsubscribes in
	/// OnDestroy.
	/// </summary>
	public abstract class MonsterCard : MinigameCard
	{
		[SerializeField]
		private GameObject m_AxiiVfx;

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Unsubscribe so the event manager never calls back into a destroyed card.
			CardsEventManager.IgniEvent -= CardsEventManager_Igni;
		}

		protected virtual void Update()
		{
			// Shows the Axii effect only while the manager reports Axii active, checked every
			// frame.
			m_AxiiVfx.SetActive(MinigameManager.HasAxii);
		}

		public override void Init(CombatAttackSettings settings, Combat.Column column)
		{
			BackgroundColor = new Color(31/255f, 31/255f, 31/255f);
			PoisonedColor = new Color(33/255f, 60/255f, 28/255f);

			base.Init(settings, column);

			// Removing before adding keeps one subscription even when Init runs more than once on
			// the same card.
			CardsEventManager.IgniEvent -= CardsEventManager_Igni;
			CardsEventManager.IgniEvent += CardsEventManager_Igni;
		}

		protected override void OnAard(int columnID, int level, bool isInBlowAway)
		{
			// A card in cell 0 has no previous cell to be pushed into, so it disappears instead.
			if (Cell.Index == 0)
			{
				Disappear();
				return;
			}
			else if (isInBlowAway)
			{
				FlyOff();
				return;
			}

			var cell = Cell.PreviousInColumn;
			MoveToCell(cell, true);
		}

		/// <summary>
		/// Burn the cards close to the footer. An upgraded sign also burns every card in the sign's column.
		/// </summary>
		protected void OnIgni(int columnID, int level)
		{
			// Dragons can't be burned at all.
			if (MinigameManager.Settings.Monster is Dragon)
				return;

			// Cells with index 4 and up count as close to the footer and always burn.
			var needsToBurnFromSign = (Cell.Index > 3);
			// Upgraded sign: also burn every card in the sign's column
			if (level > 0)
				needsToBurnFromSign = needsToBurnFromSign || (Column.Index == columnID);

			if (needsToBurnFromSign)
				StartCoroutine(Disappear_Coroutine(false));
		}

		/// <summary>
		/// Virtual so a monster card can change how it reacts to Igni while still able to call
		/// OnIgni.
		/// </summary>
		protected virtual void CardsEventManager_Igni(int columnID, int level)
		{
			OnIgni(columnID, level);
		}
	}
}
