using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class PoisonDrop : MonsterCard
	{
		/// <summary>
		/// Used both for the poison effect and for how long the hit effect is shown, so the two
		/// stay in step.
		/// </summary>
		private readonly int m_Duration = 2;

		protected override void OnLandedOnFooterTile(bool isOnJalnenor)
		{
			base.OnLandedOnFooterTile(isOnJalnenor);

			// Only a card landing on the jalnenor poisons; other footer landings only get the base
			// behaviour.
			if (!isOnJalnenor)
				return;

			Poison();
		}

		protected override void PlayHitVFX()
		{
			CardsEventManager.SpawnVFX(HitVFX, Column, m_Duration);
		}

		private void Poison()
		{
			// The jalnenor loses 1 health right away, then the column's poison runs for m_Duration.
			CardsEventManager.JalnenorLosingHealth(1);
			CardsEventManager.PoisonDrop(Column, m_Duration);
		}
	}
}
