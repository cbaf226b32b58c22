using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	/// <summary>
	/// Base for hero cards, with light colours against the dark monster cards.
	/// </summary>
	public abstract class JalnenorCard : MinigameCard
	{
		public override void Init(CombatAttackSettings settings, Column column)
		{
			BackgroundColor = new Color(245/255f, 237/255f, 217/255f);
			PoisonedColor = new Color(106/255f, 144/255f, 106/255f);

			base.Init(settings, column);
		}

		protected override void OnAard(int columnID, int level, bool isInBlowAway)
		{
			// Cards that were just spawned due to an attack will have a null column, since Attacks
			// don't need a column to know which column they'll belong to.
			//
			// In this case, AardSign will only move cards it knows, which is why we can just return early here.
			if (Column == null)
				return;

			// Cell 0 has no previous cell, so the card disappears instead of moving.
			if (Cell.Index == 0)
			{
				Disappear();
				return;
			}
			else if (isInBlowAway)
			{
			}
			else
			{
				var cell = Cell.PreviousInColumn;
				MoveToCell(cell, true);
			}
		}
	}
}
