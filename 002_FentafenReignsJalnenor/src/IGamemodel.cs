/*
 * Declares the model contract: events for node, header, combat and reign changes, read access to
 * the data tables and live state, and the turn loop and progression calls that GameModel
 * implements. Three partial declarations here, together with the delegates declared elsewhere,
 * form one interface. Default-implemented helpers at the end derive counts from CurrentContext's
 * bearer, companion and form arrays, so implementers get them without writing any code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
	public partial interface IGameModel
	{
		event OnNodeIndexChangedDelegate OnNodeIndexChanged;
        event Action OnSuspend;
        event Action OnDeath;

        event Action<string, string> OnProgressionUnlock;
		event Action OnTimeIncremented;

		event HeaderChangedDelegate OnHeaderChanged;
		event Action OnHeaderRefresh; 		// manual event raising to trigger full callback on VMs.
		event Action OnPreHeaderUpdates;
		event PostHeaderUpdateDelegate OnPostHeaderUpdates;
		event Action<int> OnNewBearerMet;
        event Action OnShuffleRequest;
        event Action<int> OnHeaderIntroTrigger;
		event Action OnHeaderValuePopupTrigger;
        event Action OnEndRequest;
        event Action OnRateGame;

        event CombatTriggeredDelegate CombatTriggered;
		event CombatCompletedDelegate OnCombatCompleted;
		event OnCombatWinDelegate OnCombatWin;

		event OnCustomValueSetDelegate OnCustomValueSet;

		event ReignEndedDelegate ReignEnded;
	}

	public partial interface IGameModel
	{
		/// <summary>
		/// Data tables are exposed read-only; GameModel returns serialized assets, and NodeData
		/// comes from the node manager.
		/// </summary>
		NodeData NodeData { get; }

		BearerData BearerData { get; }
        ObjectiveData ObjectiveData { get; }
        DeathData DeathData { get; }
        EffectsData EffectsData { get; }
        BackgroundData BackgroundData { get; }
        LocationData LocationData { get; }
        ReputationProgressionData ReputationProgressionData { get; }
        SongPuzzleData SongPuzzleData { get; }

        /// <summary>
        /// CurrentGame is settable, and every state property below reads through the GameState it
        /// holds.
        /// </summary>
        GameState CurrentGame { get; set; }
		RunRecord CurrentRunRecord { get; }
		int CurrentNodeIndex { get; }
		ChoiceType CurrentNodeChoice { get; }
		ReignState CurrentReign { get; }

		Context CurrentContext { get; }
		Context PreviousContext { get; }
		IReadOnlyCollection<int> ActivePath { get; }
		List<ChoiceType> ActivePathChoices { get; }

		bool RequiresTutorial { get; }
		string[] CurrentNarration { get; }
		bool ProcessingNarration { get; }
		bool ChoiceBeforeNarration { get; }

		bool RefreshFromLoad { get; }

		void AddHeaderOutcomeProcessor(Func<DataElement, DataElement> processor);
		void RemoveHeaderOutcomeProcessor(Func<DataElement, DataElement> processor);

		// UI requests
		UnityEngine.Sprite GetDeathSprite(int deathID);
		string GetLevelName(int level);
		/// <summary>
		/// In GameModel, every active deed gets its selection outcome forced, not only the ones
		/// just registered.
		/// </summary>
		void ApplySelectionOutcomes();
		void RemoveAllActiveDeedEffects();


		// Main game loop.
		void CheckNewGame();
		/// <summary>
		/// GameModel returns the resumed or first node index, or -1 when no first node could be
		/// selected.
		/// </summary>
		int Init();
		(Context newContext, bool hasTrigger) IntegrateOutcomes(params DataElement[] outcomes);
		(Context newContext, bool hasTrigger) IntegrateOutcomes(List<DataElement> outcomes);
		(Context newContext, bool hasTrigger) IntegrateOutcomes(Context context, DataElement[] outcomes);

		(Context newContext, bool hasTrigger) IntegrateOutcome(DataElement outcome);
		(Context newContext, bool hasTrigger) IntegrateOutcome(Context context, DataElement outcome);

		void TriggerCombat(BearerType combatID, string winID, string lossID, bool isNarrative);
		int  GetNextNode(bool isLeft = false); 	// -1 if index reset is required
		DataElement[] GetOutcomeValues(bool left);

		void ApplyContextDefaults();
		void PrepareNewReign();
		void ProgressionUnlockTrigger();
		void CompleteReign();
		void RequireRefreshFromLoad();
		void ClearRefreshFromLoad();

		void RecordChoice(CardSelectionZones input);

		/// <summary>
		/// GameModel returns -1 when the current node ends the reign or no node is selected; an
		/// explicit index is recorded as a Chance choice.
		/// </summary>
		int SelectNode(int index = AppConstants.Addresser.invalidIndex);

		void NotifyHeaderRefreshed();
		void NotifyHeaderChanged(int uid, int before, int after, bool silentUpdate);
		void NotifyBearerChanged(int nodeID, ViewSnapshot snapshot);

		// Useful Sugar
		// ---------------------
		public bool                CreatedBearer(BearerType id) => this.CurrentContext.bearer[(int)id].value > 0 && this.CurrentContext.bearer[(int)id].value % 2 == 0;
		/// <summary>
		/// CreatedBearer above is true for a positive even value. An odd value counts one less
		/// here: 3 gives 2 and 1 gives 0, while 4 stays 4.
		/// </summary>
		public int                 GetBearerUpgradeCount(BearerType id) => (this.CurrentContext.bearer[(int)id].value % 2 > 0) ? this.CurrentContext.bearer[(int)id].value - 1 : this.CurrentContext.bearer[(int)id].value;

		// Charlvl & overuse potentially defective for deck dark count, level naming
		public int                 GetCharacterCount()      => this.CurrentContext.bearer.Count(e => e.value > 0 && BearerData.BearerTypes[Array.IndexOf(this.CurrentContext.bearer, e)] == BearerCategory.Character);
		/// <summary>
		/// A bearer counts when its value is positive and BearerTypes, at the position
		/// Array.IndexOf finds for it, has the matching category; characters and prey are counted
		/// the same way.
		/// </summary>
		public int                 GetObjectiveCount()      => this.CurrentContext.bearer.Count(e => e.value > 0 && BearerData.BearerTypes[Array.IndexOf(this.CurrentContext.bearer, e)] == BearerCategory.Objective);
		/// <summary>
		/// Counts companions whose value is positive, the same rule IntegrateOutcome uses for the
		/// companion count.
		/// </summary>
		public int                 GetCompanionCount()      => this.CurrentContext.companions.Count(e           => e.value > 0);
		public int                 GetPreyCount()           => this.CurrentContext.bearer.Count(e => e.value > 0 && BearerData.BearerTypes[Array.IndexOf(this.CurrentContext.bearer, e)] == BearerCategory.Target);

		/// <summary>
		/// A form at position i stands for the i-th BearerType in Enum.GetValues order, and the
		/// form tests are made on that bearer; the four counts below use the same mapping.
		/// </summary>
		public int    			   GetLightenedCount()      => this.CurrentContext.forms.Count(e => e.value > 0 && System.Enum.GetValues(typeof(BearerType)).Cast<BearerType>().ElementAt(Array.IndexOf(this.CurrentContext.forms, e)).IsLightenedForm());
		public int                 GetBloodiedCount()       => this.CurrentContext.forms.Count(e => e.value > 0 && System.Enum.GetValues(typeof(BearerType)).Cast<BearerType>().ElementAt(Array.IndexOf(this.CurrentContext.forms, e)).IsBloodiedForm());
		public int                 GetPrettifiedCount()     => this.CurrentContext.forms.Count(e => e.value > 0 && System.Enum.GetValues(typeof(BearerType)).Cast<BearerType>().ElementAt(Array.IndexOf(this.CurrentContext.forms, e)).IsPrettifiedForm());
		public int                 GetBlackenedCount()      => this.CurrentContext.forms.Count(e => e.value > 0 && System.Enum.GetValues(typeof(BearerType)).Cast<BearerType>().ElementAt(Array.IndexOf(this.CurrentContext.forms, e)).IsBlackenedForm());
		public int                 GetRuinedCount()         => this.CurrentContext.forms.Count(e => e.value > 0 && System.Enum.GetValues(typeof(BearerType)).Cast<BearerType>().ElementAt(Array.IndexOf(this.CurrentContext.forms, e)).IsRuinedForm());

		// ---------------------
	}

	public partial interface IGameModel
	{
		/// <summary>
		/// GameModel keeps the index until ApplySelectionOutcomes adds it to the deed manager,
		/// which then clears the list.
		/// </summary>
		void AddSelectionOutcomes(int index);
	}


}
