using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class JalnenorAttack : JalnenorCard
	{

		public override bool CanBeSpawned
		{
			get
			{
				if (!base.CanBeSpawned)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Basic hit: every landing on the jalnenor costs the monster 1 health.
		/// </summary>
		protected override void OnLandedOnFooterTile(bool isOnJalnenor)
		{
			base.OnLandedOnFooterTile(isOnJalnenor);

			if (!isOnJalnenor)
				return;

			CardsEventManager.MonsterLosingHealth(1);
		}
	}

}
