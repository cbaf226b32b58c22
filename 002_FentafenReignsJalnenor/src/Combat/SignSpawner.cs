using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Fentafen.Reigns.Jalnenor.Combat;
using DG.Tweening;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class SignSpawner : MonoBehaviour
	{
		private Scaffold.ServiceRef<MinigameManager> m_MinigameManager;
		private Scaffold.ServiceRef<CombatView> m_MinigameView;

		/// <summary>
		/// 0 means no override, so a real zero chance cannot be set through this property.
		/// </summary>
		private float m_OverridenProbability = 0f;
		/// <summary>
		/// The chance of a sign spawning. This value overrides Settings.SignsSpawnProbability in MinigameManager.
		/// Use 0 to set the original value.
		/// </summary>
		public float OverridenProbability
		{
			get => m_OverridenProbability;
			set => m_OverridenProbability = value;
		}

		/// <summary>
		/// A set of owners: registering one owner twice adds one block, and a single unregister
		/// clears it.
		/// </summary>
		private readonly HashSet<object> m_SpawnBlocks = new();
		/// <summary>
		/// Signs are allowed only while no owner holds a block.
		/// </summary>
		public bool AllowSigns => !m_SpawnBlocks.Any();

		private void Awake()
		{
			Services.Register(this);
		}

		public void Tick()
		{
			if (!AllowSigns)
				return;

			// Signs spawn only while combat is running.
			if (m_MinigameManager.Ref.State != MinigameManager.CombatStates.Running)
				return;

			var probability = (OverridenProbability != 0f) ?
				OverridenProbability :
				m_MinigameManager.Ref.Settings.SignsSpawnProbability
			;

			// A Wraith adds 0.1 to the chance; for example 0.2 becomes 0.3.
			if (m_MinigameManager.Ref.Settings.Monster is Wraith)
				probability += 0.1f;

			if (Random.value < probability)
				SpawnSign();
		}

		/// <summary>
		/// Prevent the sign spawner from spawning any signs, until the same owner unregisters its block.
		/// 
		/// This method can be called as many times you want, as long as the object is unique.
		/// 
		/// Example: 
		/// ``` C#
		/// // Block sign spawning until the animation is done
		/// SpawnerSpawner.RegisterSpawnBlock(this);
		/// StartCoroutine(HandleAnimation_Coroutine());
		/// 
		/// private IEnumerator HandleAnimation_Coroutine()
		/// {
		///		// ...
		///		
		///		SpawnerSpawner.UnregisterSpawnBlock(this);
		/// }
		/// ```
		/// </summary>
		public void RegisterSpawnBlock(object owner)
		{
			// A null owner is ignored, so it can neither block nor unblock.
			if (owner is null)
				return;

			m_SpawnBlocks.Add(owner);
		}

		public void UnregisterSpawnBlock(object owner)
		{
			if (owner is null)
				return;

			m_SpawnBlocks.Remove(owner);
		}

		private void SpawnSign()
		{
			var minigameView = m_MinigameView.Ref;
			var minigameManager = m_MinigameManager.Ref;
			
			if (minigameView == null)
				return;
			
			if (minigameManager == null)
				return;

			// Ids of signs already on the board; each sign type appears at most once at a time.
			string[] spawnedSigns = minigameView.Columns
				.Where(c => c.Sign != null)
				.Select(c => c.Sign?.Id)
				.Distinct()
				.ToArray()
			;

			var potentialSigns = minigameManager.Settings.Signs.Where(s => !spawnedSigns.Contains(s.Id)).ToArray();
			if (!potentialSigns.Any())
				return;

			// A column takes a sign only if it has none and is not selected.
			var potentialColumns = minigameView.Columns.Where(c => (c.Sign == null) && !c.IsSelected).ToArray();
			if (!potentialColumns.Any())
				return;

			var column = potentialColumns.RandomElement();
			var sign = potentialSigns.RandomElement();

			// If it's a Wraith, we'll pick a Yrden sign instead half of the time
			if (minigameManager.Settings.Monster is Wraith && Random.value < .5f)
				sign = potentialSigns.FirstOrDefault(s => s is Yrden);
			if (sign == null)
				return;

			// A failed check skips this tick; no other sign is tried.
			if (!sign.CanBeSpawned())
				return;

			var columnID = column.Index;
			// The sign is a child of the column's footer cell, where the jalnenor lands.
			column.Sign = Instantiate(sign, minigameView.GetFooterCell(columnID));
			// Init must follow right after Instantiate; the sign's Update reads its column every
			// frame.
			column.Sign.Init(column);
		}
	}

}
