/*
 * Jalnenor card that spawns only once the Criticals upgrade reaches level 1 or more, with a chance
 * set by that level, and costs the monster extra health when it lands on the jalnenor.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class CriticalAttack : JalnenorCard
	{
		
		public override bool CanBeSpawned
		{
			get
			{
				if (!base.CanBeSpawned)
					return false;

				// Only spawn if the player bought an upgrade
				var upgradeLevel = GetUpgradeLevel(UpgradeTypes.Criticals);
				if (upgradeLevel <= 0)
					return false;

				// Apply the probability
				var probability = (upgradeLevel >= 2) ?
					MinigameManager.Parameters.Critical2Probability :
					MinigameManager.Parameters.Critical1Probability
				;
				return (Random.value < probability);
			}
		}

		protected override void OnLandedOnFooterTile(bool isOnJalnenor)
		{
			base.OnLandedOnFooterTile(isOnJalnenor);

			if (!isOnJalnenor)
				return;

			var upgradeLevel = GetUpgradeLevel(UpgradeTypes.Criticals);
			// Levels 1 and 2 read their own damage parameter; any other level, such as 3, falls
			// back to 1 damage.
			var damage = upgradeLevel switch
			{
				1 => MinigameManager.Parameters.Critical1Damage,
				2 => MinigameManager.Parameters.Critical2Damage,
				_ => 1
			};
			
			CardsEventManager.MonsterLosingHealth(damage);
		}
	}

}
