/*
 * Sign that on landing sends an Igni event for its column and upgrade level, showing the upgraded
 * VFX once the level is above zero.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Igni : MinigameSign
	{
		public override bool CanBeSpawned()
		{
			if (GetUpgradeLevel(UpgradeTypes.Igni) < 0)
				return false;

			return true;
		}

		protected override void Activate()
		{
			var level = GetUpgradeLevel(UpgradeTypes.Igni);

			var column = Column;
			CardsEventManager.Igni(column.Index, level);

			var vfx = (level > 0) ? UpgradedVfx : Vfx;
			CardsEventManager.SpawnVFX(vfx, null, 1, false);
			
			base.Activate();
		}
	}
}
