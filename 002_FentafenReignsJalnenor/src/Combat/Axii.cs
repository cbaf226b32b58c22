/*
 * Sign spawnable while the Axii upgrade level is at least zero and no Axii is active; landing
 * raises an Axii event at that level.
 */
using UnityEngine;
using Fentafen.Reigns.Jalnenor.Combat;

namespace Fentafen.Reigns.Jalnenor.Combat
{

	public class Axii : MinigameSign
	{

		public override bool CanBeSpawned()
		{
			if (GetUpgradeLevel(UpgradeTypes.Axii) < 0)
				return false;

			if (MinigameManager.HasAxii)
				return false;

			return true;
		}

		protected override void Activate()
		{
			CardsEventManager.Axii(GetUpgradeLevel(UpgradeTypes.Axii));
			
			base.Activate();
		}
	}
}
