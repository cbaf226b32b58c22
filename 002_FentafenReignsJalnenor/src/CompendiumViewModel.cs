/*
 * Tracks which compendium page is on screen as a stack of states, and answers progress queries
 * from the game model. Open, GoTo, GoBack and Close change the stack and raise StateChanged with
 * the new top state and whether the move went forwards, while IsActive tracks visibility on its
 * own. Start builds the bearer and combat ID arrays, and those queries depend on it having run.
 * Deaths and deeds are listed from their enums and checked against the current game's per-ID
 * arrays.
 */
using MonsterLove.Data;
using Scaffold;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumViewModel : MonoBehaviour
	{
		//--------------------------------------------------------------------------
		#region Constants and Definitions

		public enum CompendiumState
		{
			None = 0,
			Stats,
			Victories,
			VictoryDetails,
			Deaths,
			DeathDetails,
			Bearers,
			BearerDetails,
			Deeds,
			DeedDetails,
			ActiveDeeds,
			Settings,
			Credits
		}

		public delegate void StateChangedDelegate(CompendiumState state, bool isForwards);

		public event StateChangedDelegate StateChanged;

		#endregion

		//--------------------------------------------------------------------------
		#region Public Properties

		public bool IsOpen => IsActive.Value;

		/// <summary>
		/// The top of the stack is the page on screen, and an empty stack reads as None.
		/// </summary>
		public CompendiumState CurrentState
		{
			get
			{
				return m_StatesStack.Any() ? m_StatesStack.Peek() : CompendiumState.None;
			}
		}

		public readonly PropertyStore<bool> IsActive = new PropertyStore<bool>(false);
		public readonly PropertyStore<BearerType> SelectedVictoryID = new PropertyStore<BearerType>();
		public readonly PropertyStore<ObjectiveType> SelectedDeedID = new PropertyStore<ObjectiveType>();
		public readonly PropertyStore<DeathType> SelectedDeathID = new PropertyStore<DeathType>();
		public readonly PropertyStore<int> SelectedActiveDeedID = new PropertyStore<int>();

		#endregion

		//-------------------------------------------------------------------------
		#region Serialized Fields

		[SerializeField]
		private Combat.MinigameSettingsCollection m_Combats = null;

		#endregion

		//-------------------------------------------------------------------------
		#region Private Properties

		private ServiceRef<IGameModel> m_GameModel;

		/// <summary>
		/// Navigation history, with the most recently opened root page at the bottom.
		/// </summary>
		private readonly Stack<CompendiumState> m_StatesStack = new Stack<CompendiumState>();

		private const CompendiumState ms_DefaultState = CompendiumState.Stats;

		/// <summary>
		/// Both ID arrays stay null until Start fills them.
		/// </summary>
		private BearerType[] m_MeetableBearerIDs = null;

		private BearerType[] m_CombatBearerIDs = null;

		#endregion

		//-------------------------------------------------------------------------
		// Methods

		//-------------------------------------------------------------------------
		#region MonoBehaviour

		protected void Awake()
		{
			Services.Register(this);
		}

		protected void Start()
		{
			// Collapses meetable bearers to their portrait IDs and drops duplicates, so bearers
			// that share a portrait are listed once.
			m_MeetableBearerIDs = m_GameModel.Ref.BearerData.GetBearersByTrait(TraitType.Meetable)
				.Select(BearerTypeHelper.CollapseForPortraits).Distinct().ToArray();

			// Combat IDs are collapsed for victories in the same way, giving one entry per
			// distinct collapsed ID.
			m_CombatBearerIDs = m_Combats.All.Select(c => c.Id.CollapseForVictories()).Distinct().ToArray();
		}

		protected void OnDestroy()
		{
			Services.Unregister(this);
		}

		#endregion

		//--------------------------------------------------------------------------
		#region Public Methods

		public void Open()
		{
			Open(ms_DefaultState);
		}

		public void Open(CompendiumState state)
		{
			// IsActive is set before the state change so StateChanged listeners already see IsOpen
			// as true.
			IsActive.Value = true;
			GoTo(state);
		}

		public void Close()
		{
			// Clearing IsActive first means listeners of the backwards StateChanged already see
			// IsOpen as false.
			IsActive.Value = false;
			GoTo(CompendiumState.None);
		}

		public void GoTo(CompendiumState state)
		{
			if (state == CompendiumState.None)
			{
				// If the stack is already empty, no event is raised, so a repeated Close stays
				// silent.
				if (CurrentState != CompendiumState.None)
				{
					m_StatesStack.Clear();
					StateChanged?.Invoke(state, false);
				}
				return;
			}

			switch(state)
			{
				// Stats, ActiveDeeds and Settings are root pages that wipe the history. Other
				// states stack on top: Stats then Deeds gives [Stats, Deeds], and GoBack returns
				// to Stats.
				case CompendiumState.Stats:
				case CompendiumState.ActiveDeeds:
				case CompendiumState.Settings:
					m_StatesStack.Clear();
					break;
			}

			m_StatesStack.Push(state);
			StateChanged?.Invoke(CurrentState, true);
		}

		public void GoBack()
		{
			// An empty stack is ignored. Popping the last entry leaves CurrentState as None and
			// raises StateChanged(None, false), and IsActive keeps its value.
			if (!m_StatesStack.Any())
				return;

			m_StatesStack.Pop();
			StateChanged?.Invoke(CurrentState, false);
		}

		public IEnumerable<BearerType> GetBearers()
		{
			return m_MeetableBearerIDs;
		}

		public IEnumerable<BearerType> GetBearersMet()
		{
			return GetBearers().Where(HasMetBearer);
		}

		public bool HasMetBearer(BearerType bearerID)
		{
			return m_GameModel.Ref.CurrentContext.IsBearerMet(bearerID);
		}

		public bool GetHasMetAllBearers()
		{
			return GetBearers().All(HasMetBearer);
		}

		public IEnumerable<BearerType> GetCombats()
		{
			return m_CombatBearerIDs;
		}

		public IEnumerable<BearerType> GetCombatsWon()
		{
			return GetCombats().Where(IsCombatWon);
		}

		public bool IsCombatWon(BearerType combatID)
		{
			// Collapsing here lets callers pass an uncollapsed bearer ID, and the result indexes
			// the current game's CombatWins array.
			combatID = combatID.CollapseForVictories();
			return m_GameModel.Ref.CurrentGame.CombatWins[(int)combatID];
		}

		public int GetTotalCombatWins()
		{
			return m_GameModel.Ref.CurrentGame.CombatTotalWins;
		}

		public bool GetHasWonAllCombats()
		{
			return GetCombats().All(IsCombatWon);
		}

		public IEnumerable<DeathType> GetDeaths()
		{
			// Lists every DeathType value returned by EnumHelper except the first two.
			return EnumHelper.GetValues<DeathType>().Skip(2);
		}

		public IEnumerable<DeathType> GetDeathsMet()
		{
			return GetDeaths().Where(deathID => m_GameModel.Ref.CurrentGame.DeathsMet[(int)deathID]);
		}

		public bool IsDeathMet(DeathType deathID)
		{
			return GetDeathsMet().Contains(deathID);
		}

		public bool GetHasMetAllDeaths()
		{
			// The met deaths are materialized once, so the All check does not re-query the game
			// model for every death.
			var deathsMet = GetDeathsMet().ToArray();

			return GetDeaths().All(deathID => deathsMet.Contains(deathID));
		}

		public IEnumerable<ObjectiveType> GetDeeds()
		{
			return EnumHelper.GetValues<ObjectiveType>().Skip(2);
		}

		public IEnumerable<ObjectiveType> GetDeedsUnlocked()
		{
			return GetDeeds().Where(IsDeedUnlocked);
		}

		public IEnumerable<ObjectiveType> GetDeedsCompleted()
		{
			return GetDeeds().Where(IsDeedCompleted);
		}

		public bool IsDeedUnlocked(ObjectiveType deedID)
		{
			// Any state above zero counts as unlocked.
			return m_GameModel.Ref.CurrentGame.ObjectivesState[(int)deedID] > 0;
		}

		public bool IsDeedCompleted(ObjectiveType deedID)
		{
			// A rating of three or more counts as completed.
			return m_GameModel.Ref.CurrentGame.ObjectiveRatings[(int)deedID] >= 3;
		}

		public bool GetHasUnlockedAllDeeds()
		{
			return GetDeeds().All(IsDeedUnlocked);
		}

		public bool GetHasCompletedAllDeeds()
		{
			return GetDeeds().All(IsDeedCompleted);
		}

		#endregion
	}
}
