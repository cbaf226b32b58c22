/*
 * Sign offered only against a Wraith that is not currently tangible, with the Yrden upgrade at
 * zero or above; landing sends a Yrden event.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Yrden : MinigameSign
	{
		public override bool CanBeSpawned()
		{
			if (GetUpgradeLevel(UpgradeTypes.Yrden) < 0)
				return false;

			var wraith = MinigameManager.View.Monster as Wraith;
			if (wraith == null)
				return false;

			if (wraith.IsTangible)
				return false;

			return true;
		}

		protected override void Activate()
		{
			CardsEventManager.Yrden(GetUpgradeLevel(UpgradeTypes.Yrden));
			
			base.Activate();
		}
	}

}
