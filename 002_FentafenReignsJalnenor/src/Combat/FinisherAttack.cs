/*
 * Jalnenor card that spawns only when the base rules allow it and the current monster can be both
 * hurt and finished; landing on the jalnenor raises the Finisher event.
 */
using Fentafen.Reigns.Jalnenor.Combat;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class FinisherAttack : JalnenorCard
	{
		
		public override bool CanBeSpawned
		{
			get
			{
				if (!base.CanBeSpawned)
					return false;

				if (!MinigameManager.View.Monster.CanBeHurt)
					return false;

				if (!MinigameManager.View.Monster.CanBeFinished)
					return false;

				return true;
			}
		}

		protected override void OnLandedOnFooterTile(bool isOnJalnenor)
		{
			base.OnLandedOnFooterTile(isOnJalnenor);

			if (!isOnJalnenor)
				return;

			CardsEventManager.Finisher();
		}
	}

}
