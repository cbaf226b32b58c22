/*
 * Tracks the combat upgrades unlocked by unique combat wins, rebuilding the set at start and
 * whenever a combat starts. Each upgrade type maps to the level of an upgrade whose wins needed
 * have been reached. GetNextUpgrade finds the next upgrade still to unlock, which MinigameManager
 * checks when a combat ends.
 */
using DG.Tweening;
using Scaffold;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class MinigameUpgradeManager : MonoBehaviour
	{
		[SerializeField] private CombatUpgradeCollection m_Upgrades;

		private readonly Dictionary<UpgradeTypes, int> m_ActiveUpgrades = new();

		private ServiceRef<CombatView> m_CombatView;
		private ServiceRef<CombatEndView> m_CombatEndView;
		private ServiceRef<MinigameManager> m_CombatManager;
		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;

		protected void Awake()
		{
			Services.Register(this);
		}
		public void Start()
		{
			m_CombatManager.Ref.Started += MinigameManager_Started;
			m_CombatView.Ref?.Hide(true);
			m_CombatEndView.Ref?.Hide(true);

			ActivateUpgrades();
		}

		private void OnDestroy()
		{
			Services.Unregister(this);

			if (m_CombatManager.HasRef)
			{
				m_CombatManager.Ref.Started -= MinigameManager_Started;
			}

		}

		public bool HasUpgrade(UpgradeTypes type, int level = 0)
		{
			return GetUpgradeLevel(type) >= level;
		}

		public int GetUpgradeLevel(UpgradeTypes type)
		{
			// A type that is not active gives -1, so HasUpgrade with the default level 0 is true
			// only for active types.
			return m_ActiveUpgrades.GetValueOrDefault(type, -1);
		}

		public int GetNumUniqueWins()
		{
			// A positive cheat win count replaces the compendium's count of won combats.
			return (m_CombatManager.Ref.Cheats.NumWins > 0) ? m_CombatManager.Ref.Cheats.NumWins : (m_CompendiumVM.Ref?.GetCombatsWon().Count() ?? 0);
		}

		public CombatUpgrade GetNextUpgrade()
		{
			int wins = GetNumUniqueWins();
			// Returns the upgrade with the lowest wins needed that is strictly above the current
			// count, or null once every upgrade is reached.
			return m_Upgrades.All.OrderBy(u => u.WinsNeeded).FirstOrDefault(u => u.WinsNeeded > wins);
		}

		private void MinigameManager_Started()
		{
			ActivateUpgrades();
		}

		private void ActivateUpgrades()
		{
			m_ActiveUpgrades.Clear();
			int numWins = GetNumUniqueWins();
			foreach (CombatUpgrade upgrade in m_Upgrades.Ref()?.All ?? Enumerable.Empty<CombatUpgrade>())
			{
				if (numWins >= upgrade.WinsNeeded)
				{
					// If several unlocked upgrades share a type, the type keeps the level of the
					// last one in collection order.
					m_ActiveUpgrades[upgrade.UpgradeType] = upgrade.Level;
				}
			}
		}
	}
}
