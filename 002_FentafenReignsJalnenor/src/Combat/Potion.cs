using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Potion : JalnenorCard
	{

		public override bool CanBeSpawned
		{
			get
			{
				if (!base.CanBeSpawned)
					return false;

				// Only spawn if the player bought the upgrade
				if (GetUpgradeLevel(UpgradeTypes.Potion) < 0)
					return false;

				// Only spawn if the jalnenor's health is not full
				if (MinigameManager.View.Jalnenor.CurrentHealth >= MinigameManager.View.Jalnenor.MaxHealth)
					return false;

				// Apply the probability
				if (Random.value > MinigameManager.Parameters.PotionProbability)
					return false;

				return true;
			}
		}

		protected override void OnLandedOnFooterTile(bool isOnJalnenor)
		{
			base.OnLandedOnFooterTile(isOnJalnenor);

			if (!isOnJalnenor)
				return;

			CardsEventManager.Potion();
		}
	}

}
