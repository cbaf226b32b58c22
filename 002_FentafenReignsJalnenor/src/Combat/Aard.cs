/*
 * Column sign that, when the jalnenor lands on its column, raises an Aard event with that column's
 * index and upgrade level, then retires.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Aard : MinigameSign
	{
		public override bool CanBeSpawned()
		{
			if (GetUpgradeLevel(UpgradeTypes.Aard) < 0)
				return false;

			return true;
		}

		protected override void Activate()
		{
			var column = Column;
			CardsEventManager.Aard(column.Index, GetUpgradeLevel(UpgradeTypes.Aard));
			CardsEventManager.SpawnVFX(Vfx, null, 1, false);
			
			base.Activate();
		}
	}
}
