/*
 * Sign spawnable at any Quen upgrade level of zero or above; landing raises a Quen event with that
 * level.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Quen : MinigameSign
	{
		public override bool CanBeSpawned()
		{
			if (GetUpgradeLevel(UpgradeTypes.Quen) < 0)
				return false;

			return true;
		}

		protected override void Activate()
		{
			CardsEventManager.Quen(GetUpgradeLevel(UpgradeTypes.Quen));
			
			base.Activate();
		}
	}
}
