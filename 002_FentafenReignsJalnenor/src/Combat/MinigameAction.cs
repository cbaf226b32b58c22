/*
 * Base for minigame objects that reach shared services through ServiceRef fields and expose them
 * as protected properties, along with an upgrade-level lookup.
 */
using UnityEngine;
using DG.Tweening;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	/// <summary>
	/// An object present in the Minigame that typically responds to CardsEventManager's events.
	/// For instance, MinigameSign is an instance of this.
	/// </summary>
	public abstract class MinigameAction : MonoBehaviour
	{
		/// <summary>
		/// SignSpawner compares this Id with those of signs already on the board, so that only one
		/// sign of each kind is shown at a time.
		/// </summary>
		[SerializeField]
		private string m_Id;
		public string Id => m_Id;
		
		private ServiceRef<CardManager> m_CardManager;
		private ServiceRef<MinigameManager> m_MinigameManager;
		private ServiceRef<MinigameCardsEventManager> m_CardsEventManager;
		private ServiceRef<MinigameUpgradeManager> m_UpgradeManager;
		private ServiceRef<CombatView> m_MinigameView;

		protected virtual void OnDestroy()
		{
			// Kills the DOTween tweens tied to this GameObject so that none keep running after it
			// is destroyed; overrides must call base.
			DG.Tweening.DOTween.Kill(gameObject);
		}

		public int GetUpgradeLevel(UpgradeTypes upgradeType)
		{
			return m_UpgradeManager.Ref.GetUpgradeLevel(upgradeType);
		}

		protected CardManager CardManager => m_CardManager.Ref;
		protected MinigameManager MinigameManager => m_MinigameManager.Ref;
		protected MinigameCardsEventManager CardsEventManager => m_CardsEventManager.Ref;
		protected MinigameUpgradeManager UpgradeManager => m_UpgradeManager.Ref;
		protected CombatView CombatView => m_MinigameView.Ref;
	}
}
