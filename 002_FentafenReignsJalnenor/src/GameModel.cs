/*
 * Holds the serialized data tables and the live GameState, and drives a reign from its first card
 * to its scoring. IntegrateOutcome is the single place where DataElements are applied to a
 * Context. It also raises events for headers, custom values and triggers. The turn loop is Init,
 * then one GetNextNode call per choice; GetNextNode applies the chosen side's outcomes and calls
 * SelectNode to load the next card. A trigger or a death node stops that flow with -1.
 * CompleteReign then scores the run into RunRecord, writes the legacy, draws reputation unlocks
 * from the bucket tables and opens song puzzles, and PrepareNewReign builds the next reign from
 * the context elements marked to keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentafen.Reigns.Jalnenor.Combat;
using ReignsCore.DoD;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Our in-house Model handling game data separately from UI and logic.
	/// </summary>
	public class GameModel : MonoBehaviour, IGameModel
	{
		/*
		 * ----------------------------- RUNTIME ------------------------------ |
								DATA/CONTENT & PARAMETRIZATION
		 */
		public NodeData NodeData => m_NodeManager.Ref?.nodeData;

		/// <summary> The bearers available during the game normal runtime. Distinct from Debug_BearerData since we don't want it. </summary>
		[SerializeField] private BearerData m_BearerData;
		public BearerData BearerData => m_BearerData;

		[SerializeField] private ObjectiveData m_ObjectiveData;
		public ObjectiveData ObjectiveData => m_ObjectiveData;

		[SerializeField] private DeathData m_DeathData;
		public DeathData DeathData => m_DeathData;

		[SerializeField] private EffectsData m_EffectsData;
		public EffectsData EffectsData => m_EffectsData;

		[SerializeField] private BackgroundData m_BackgroundData;
		public BackgroundData BackgroundData => m_BackgroundData;

		[SerializeField] private LocationData m_LocationData;
		public LocationData LocationData => m_LocationData;

		[SerializeField] private ReputationProgressionData m_ReputationProgressionData;
		public ReputationProgressionData ReputationProgressionData => m_ReputationProgressionData;

		[SerializeField] private SongPuzzleData m_SongPuzzleData;
		public SongPuzzleData SongPuzzleData => m_SongPuzzleData;

		private Scaffold.ServiceRef<NodeManager>         m_NodeManager;
		private Scaffold.ServiceRef<LocalisationManager> m_LocalisationManager;
		private Scaffold.ServiceRef<DeedEffectManager>   m_DeedEffectManager;
		private Scaffold.ServiceRef<CheatsComponent>     m_Cheats;
		private Scaffold.ServiceRef<DesignerVarsComponent> m_DesignerVars;


		/*------------------------ MODELED PROPERTIES -------------------------*/
		private GameState m_CurrentGame = new GameState();

		/// <summary>
		/// Replacing the GameState swaps everything the properties below read, because they all go
		/// through m_CurrentGame.ActiveReign.
		/// </summary>
		public GameState CurrentGame { get => m_CurrentGame;
										set => m_CurrentGame = value; }

		/// <summary>
		/// Filled by CompleteReign and replaced with an empty record in PrepareNewReign, so it
		/// describes the latest finished or ongoing run.
		/// </summary>
		private RunRecord m_CurrentRunRecord = new RunRecord();
		public RunRecord CurrentRunRecord => m_CurrentRunRecord;

		/// <summary>
		/// The current node is the last entry of the reign's node path; an empty path gives -1,
		/// which the loop treats as "no card loaded yet".
		/// </summary>
		public int CurrentNodeIndex
		{
			get
			{
				if (ActivePath.Count > 0)
					return ActivePath.Last();
				return -1;
			}
		}

		/// <summary>
		/// Reads the choice recorded for the last node; ChoicesMade runs parallel to NodePath, so
		/// this is the choice made on CurrentNodeIndex.
		/// </summary>
		public ChoiceType CurrentNodeChoice
		{
			get
			{
				if (ActivePathChoices.Count > 0)
					return ActivePathChoices[^1];
				return ChoiceType.None;
			}
		}

		public ReignState CurrentReign => m_CurrentGame.ActiveReign;

		/// <summary>
		/// PreviousContext is the newest snapshot pushed by AddActiveContextToHistory, or the
		/// default value when the history is empty.
		/// </summary>
		public Context CurrentContext => CurrentReign.ActiveContext;
		public Context PreviousContext => CurrentReign.ContextHistory.LastOrDefault();
		public IReadOnlyCollection<int> ActivePath => CurrentReign.NodePath;
		public List<ChoiceType> ActivePathChoices => CurrentReign.ChoicesMade;

		/// <summary>
		/// True only while the reign has seen fewer than two nodes and at most one legacy exists;
		/// CompleteReign appends a legacy per finished reign, so this holds for the first reign.
		/// </summary>
		public bool RequiresTutorial => (this.m_CurrentGame.ActiveReign.NodePath.Count < 2) && m_CurrentGame.ReignLegacies.Count <= 1;

		public string[] CurrentNarration => m_CurrentNarration;
		/// <summary>
		/// Narration counts as pending when the first language slot holds text; resetting the array
		/// to a new one, as SelectNode does, makes every slot null and ends it.
		/// </summary>
		public bool ProcessingNarration => !string.IsNullOrEmpty(m_CurrentNarration[0]);

		public bool ChoiceBeforeNarration => m_ChoiceBeforeNarration;

		/// <summary>
		/// The side (true = left) chosen when narration started, replayed by GetNextNode on the
		/// call that finishes the narration.
		/// </summary>
		private bool m_ChoiceBeforeNarration;
		/// <summary>
		/// Reset to false by every IntegrateOutcome call; GetNextNode suspends the reign when it is
		/// true after the chosen outcomes have been applied.
		/// </summary>
		private bool m_SuspendNarrative;
		/// <summary>
		/// One narration string per language, indexed by LocalisationUtil language order.
		/// </summary>
		private string[] m_CurrentNarration = new string[LocalisationUtil.LanguageCount];

		/// <summary>
		/// Set by RequireRefreshFromLoad and cleared by ClearRefreshFromLoad; the model itself only
		/// stores the flag.
		/// </summary>
		private bool m_RefreshFromLoad;
		public bool RefreshFromLoad => m_RefreshFromLoad;

		/// <summary>The selection deeds which have been registered to be added to the active deeds.</summary>
		private readonly List<int> m_SelectionDeedIndices = new List<int>(3);
		/// <summary>Used to intercept outcome values before to change them.</summary>
		private readonly List<Func<DataElement, DataElement>> m_HeaderOutcomeProcessors = new List<Func<DataElement, DataElement>>();
		/// <summary>Used to intercept outcomes of choices before to change them.</summary>
		private readonly List<Func<DataElement[],DataElement[]>> m_ProcessOutcomes = new List<Func<DataElement[], DataElement[]>>();
		/*---------------------------------------------------------------------*/



		/* --------------------------------------------------------------------*\
		|*								EVENTS									*|
		\*--------------------------------------------------------------------*/
		/// <summary>Triggered with the index of the newly loaded node.</summary>
		public event IGameModel.OnNodeIndexChangedDelegate 	OnNodeIndexChanged;
		/// <summary>Triggered when the game is suspended.</summary>
		public event Action 						        OnSuspend;
		/// <summary>Triggered when we hit the "killed" node, stops game but does not stop the gameloop.</summary>
		public event Action 						        OnDeath;

		/// <summary>
		/// Raised by ProgressionUnlockTrigger with the type and the name taken from the first
		/// element of the last applied unlock.
		/// </summary>
		public event Action<string, string> OnProgressionUnlock;

		/// <summary>
		/// Raised after the day and total-day counters have been incremented, which happens when a
		/// selection result asks for a time step.
		/// </summary>
		public event Action OnTimeIncremented;

		/// <summary>
		/// Raised by IntegrateOutcome for every header outcome, with the value before and after it
		/// was applied and silentUpdate set to false.
		/// </summary>
		public event IGameModel.HeaderChangedDelegate 			OnHeaderChanged;
		public event Action 									OnHeaderRefresh;
		/// <summary>Triggered just before process outcomes. Can be used for transition effects.</summary>
		public event Action 									OnPreHeaderUpdates;
		/// <summary>Triggered just after process outcomes. Can be used for transition effects.</summary>
		public event IGameModel.PostHeaderUpdateDelegate 		OnPostHeaderUpdates;
		/// <summary>
		/// Both raisers in this class pass a node index, not a bearer index, so listeners look the
		/// bearer up from the node.
		/// </summary>
		public event Action<int /* new bearer Index */> 		OnNewBearerMet;
		/// <summary>
		/// Raised for the "shuffle" trigger; the trigger does not stop node selection.
		/// </summary>
		public event Action 									OnShuffleRequest;
		public event Action<int /* headerID */> 				OnHeaderIntroTrigger;
		/// <summary>Part of old header system, triggers a popup explaining what the real numbers mean.</summary>
		public event Action 									OnHeaderValuePopupTrigger;
		/// <summary>
		/// Raised for the "end" trigger, which makes GetNextNode return -1 instead of selecting a
		/// node.
		/// </summary>
		public event Action 									OnEndRequest;
		public event Action 									OnRateGame;

		/// <summary> First: BearerID of the enemy. Second: encounter win node, Third: encounter loss node. </summary>
		public event IGameModel.CombatTriggeredDelegate			CombatTriggered;
		/// <summary>
		/// Raised by CombatComplete after the win and loss state has been recorded and before it
		/// jumps to the result node.
		/// </summary>
		public event IGameModel.CombatCompletedDelegate			OnCombatCompleted;
		public event IGameModel.OnCombatWinDelegate				OnCombatWin;

		public event IGameModel.OnCustomValueSetDelegate		OnCustomValueSet;

		/// <summary>
		/// The third argument is the ReignLegacies count after CompleteReign has appended the fresh
		/// legacy.
		/// </summary>
		public event IGameModel.ReignEndedDelegate				ReignEnded;
		/* --------------------------------------------------------------------*/



		// if you want generic "default" service registration, instead of in-scene ones,
		// you can do it here (for things that don't rely on scene references)...
		private void Awake()
		{
			// Registered under the concrete type and under the interface, so lookups by either
			// type resolve to this instance.
			Services.Register<GameModel>(this);
			Services.Register<IGameModel>(this);
		}

		/// <summary>
		/// Unregisters both keys that Awake added.
		/// </summary>
		private void OnDestroy()
		{
			Services.Unregister<GameModel>(this);
			Services.Unregister<IGameModel>(this);
		}

		/// <summary>
		/// Processors run only on Soft header outcomes, after balance scaling, in the order they
		/// were added; each one receives the previous one's result.
		/// </summary>
		public void AddHeaderOutcomeProcessor(Func<DataElement, DataElement> processor)    => m_HeaderOutcomeProcessors.Add(processor);
		public void RemoveHeaderOutcomeProcessor(Func<DataElement, DataElement> processor) => m_HeaderOutcomeProcessors.Remove(processor);

		// -------		---------		---------		---------		---------
		// -------		---------		---------		---------		---------


		int SolveFirstNode(int nID = -1) /*returns -1 if not found, otherwise nID*/
		{
			// A node id that is given and not locked is used as is; -1 or a locked id falls back
			// to NodeManager selection, and an empty selection ends with -1 and changes nothing.
			if (nID == -1 || m_CurrentGame.IsNodeLocked(nID))
			{
				var selection = m_NodeManager.Ref.Select(CurrentContext, m_CurrentGame.NodeLocks);
				if (selection.selectedNode == -1)
				{
					Log.Error("No node available for selection.");
					return -1;
				}

				nID = selection.selectedNode;
			}

			// The node goes into the path before its load outcomes are applied, so
			// CurrentNodeIndex already points at it while they run.
			CurrentReign.AddNodeChoice(nID, ChoiceType.None);
			var loadOutcomes = m_NodeManager.Ref.nodeData.load[nID];
			IntegrateOutcomes(loadOutcomes.values);
			// Locking for the node's lockTurn keeps selection from offering the same card again
			// right away.
			m_CurrentGame.LockNode(nID, m_NodeManager.Ref.nodeData.lockTurn[nID]);
			CurrentReign.AddActiveContextToHistory();
			OnNodeIndexChanged?.Invoke(nID);

			return nID;
		}

		/// <summary>
		/// Returns true only for triggers that stop normal node selection ("end" and combat); the
		/// other named triggers raise their event and return false, and unknown strings return
		/// false.
		/// </summary>
		bool ProcessTrigger(string trigger)
		{
			switch (trigger)
			{
				case "shuffle": 		OnShuffleRequest?.Invoke();    	   return false;
				case "human":			OnHeaderIntroTrigger?.Invoke((int)HeaderType.human);  return false;
				case "nonhuman":		OnHeaderIntroTrigger?.Invoke((int)HeaderType.nonhuman); return false;
				case "sorcerer":		OnHeaderIntroTrigger?.Invoke((int)HeaderType.sorcerer); return false;
				case "monster": 		OnHeaderIntroTrigger?.Invoke((int)HeaderType.monster); return false;
				case "header_popup": 	OnHeaderValuePopupTrigger?.Invoke(); return false;
				case "end": 			OnEndRequest?.Invoke();         	return true;
				case "rate_game":		OnRateGame?.Invoke(); return false;
			}

			// Combat triggers have the form "combat>Enemy>winAlias>lossAlias". Win and loss
			// aliases may be missing and then arrive as null. An enemy name that does not parse
			// becomes BearerType.none. At least one '>' segment after "combat" is required, or
			// split[1] throws.
			if (trigger.StartsWith("combat"))
			{
				// Example: "combat>Foo>win_a" splits into ["combat","Foo","win_a"]; "Foo" is
				// parsed as the enemy, winAlias is "win_a" and lossAlias is null.
				var split   = trigger.Split('>', StringSplitOptions.RemoveEmptyEntries);
				var success = Enum.TryParse(split[1], out BearerType enemyID);
				var winAlias = split.ElementAtOrDefault(2);
				var lossAlias = split.ElementAtOrDefault(3);
				CurrentReign.SetNodeChoice(ChoiceType.Battle);
				TriggerCombat(success ? enemyID : BearerType.none, winAlias, lossAlias, true);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Locks every node id listed for the alias, each one for its own lockTurn; the alias is
		/// looked up by its position in aliasKeys, whose entry in aliasValues holds the ids.
		/// </summary>
		void LockAlias(string alias)
		{
			int aliasIndex   = Array.IndexOf(m_NodeManager.Ref.nodeData.aliasKeys, alias);
			var lockedNodeID = m_NodeManager.Ref.nodeData.aliasValues[aliasIndex].values;
			foreach (var nId in lockedNodeID)
				m_CurrentGame.LockNode(nId, m_NodeManager.Ref.nodeData.lockTurn[nId]);
		}

		/// <summary>
		/// Applies the day and total-day increments as ordinary outcomes, so listeners on custom or
		/// header changes also see them, then raises OnTimeIncremented.
		/// </summary>
		void IncrementTime()
		{
			IntegrateOutcomes(ConstantDataElements.daysIncrement, ConstantDataElements.totalDaysIncrement);
			OnTimeIncremented?.Invoke();
		}

		/// <summary>
		/// For each bearer flagged as default, applies a Soft bearer element with value 1 marked to
		/// keep, so it survives CopyWithKeepElementsOnly in later reigns.
		/// </summary>
		void AddDefaultBearers()
		{
			var defaultBearers = m_BearerData.DefaultBearers;
			for (int i = 0; i < defaultBearers.Length; i++)
				if (defaultBearers[i])
					IntegrateOutcome(new DataElement(DataElementType.bearer, i, 1, ElementOp.Soft, true, ""));
		}

		/// <summary>
		/// Scans the cumulative XP thresholds from the highest down and returns the 1-based level
		/// of the first one reached. Example: thresholds {0,100,250} give level 2 for 120 XP and
		/// level 3 for 250 XP.
		/// </summary>
		private int GetCurrentLevel(int currentXP)
		{
			for (int idx = m_ReputationProgressionData.cumulativeXPForLevels.Length - 1; idx >= 0; idx--)
				if (currentXP >= m_ReputationProgressionData.cumulativeXPForLevels[idx])
					//game starts at reputation level 1, so it's idx+1
					return idx + 1;
			// Reached only when the XP is below every threshold, or when the table is empty.
			return 0;
		}

		/// <summary>
		/// Does nothing until GetNextBucketUnlock has stored an unlock with at least one element.
		/// </summary>
		public void ProgressionUnlockTrigger()
		{
			if (m_LastUnlockApplied == null || m_LastUnlockApplied.values.Length == 0)
				return;

			var payload = m_LastUnlockApplied.values[0].GetTypeAndTitle();
			OnProgressionUnlock?.Invoke(payload.type, payload.name);
		}

		/// <summary>
		/// Completing the reign also sets the reign rewards (includes hidden rewards)
		/// </summary>
		public void CompleteReign()
		{
			// Scoring order matters: entries are added first, XP is totalled from them, the legacy
			// is written, reputation is raised, and only then are unlocks drawn and puzzles
			// opened.
			var runRecord = m_CurrentRunRecord;
			// The runs counter is incremented before anything else reads the context.
			IntegrateOutcome(ConstantDataElements.runsIncrement);

			var reignLength = CurrentContext.GetTimeValue(TimeType.days);
			var daysLength  = CurrentContext.GetTimeValue(TimeType.days);
			// With no more than one legacy (the one for this reign), the run is flagged as the
			// first story, which later grants the whole first unlock bucket.
			if (m_CurrentGame.ReignLegacies.Count <= 1)
				runRecord.firstStory = true;
			// The last argument uses integer division before scaling: 27 days gives 27 / 10 = 2,
			// then 0.5f * 2 = 1.0f; 9 days gives 0.
			runRecord.AddEntry(new RunRecordEntry(RunRecordType.RunLength, $"Survived {daysLength} encounters!", daysLength, 0.5f * (daysLength / 10)));
			//+100XP Bonus for beating the previous longest run

			int longestReign = 0;
			// Compares against the longest ReignLength over all stored legacies; with no legacies
			// the bar is 0, so any run of at least one day counts as a new record.
			if (m_CurrentGame.ReignLegacies.Count > 0)
				longestReign = m_CurrentGame.ReignLegacies.Max(e => e.ReignLength);
			if (daysLength > longestReign)
				runRecord.AddEntry(new RunRecordEntry(RunRecordType.LongestRun, "New Longest Run!", 100));

//  +50XP for each new/repeated death
			var oldReputation = CurrentContext.GetCustomVarValue(CustomType.reputation);
			// The level before this reign's XP, compared later with the new level to count how
			// many unlocks to grant.
			var oldRepLevel   = GetCurrentLevel(oldReputation);

			// Marks each distinct node id in the path; the array is sized by the node count and
			// slot id - 1 stands for node id.
			var discoveredNodes = new bool[ReignsConstants.nodeCount];
			foreach (var id in CurrentReign.NodePath.Distinct())
				discoveredNodes[id - 1] = true; // start node is not included in records.

			// The death is found by matching the node the reign ended on against
			// DeathData.nodeIndex; its position doubles as the DeathType value.
			var deathIndex = Array.IndexOf(m_DeathData.nodeIndex, CurrentNodeIndex);
			var isNewDeath = !m_CurrentGame.DeathsMet[deathIndex];
			m_CurrentGame.DeathsMet[deathIndex] = true;
			runRecord.deathsSprite = GetDeathSprite(deathIndex);
			// The death entry is worth 50, and 100 is passed as its last argument only when this
			// death had not been met before this reign.
			runRecord.AddEntry(new RunRecordEntry(RunRecordType.Death, m_LocalisationManager.Ref.GetDeathLoc(deathIndex).GetSummary(), 50, 0f, isNewDeath ? 100 : 0));
//  +10XP for each musing response
			//append musings in case need to add deeds
			var musings = new List<(int nID, ChoiceType)>();
			// NodePath and ChoicesMade are read by the same index. Only Yes or No choices whose
			// summary text is not empty become a 10 XP entry and a musing for the legacy.
			for (int i = 0; i < CurrentReign.NodePath.Count; i++)
			{
				var nodeLoc = m_LocalisationManager.Ref.GetNodeLoc(CurrentReign.NodePath.ElementAt(i));

				string answerSummary = string.Empty;
				switch (CurrentReign.ChoicesMade[i])
				{
					case ChoiceType.Yes: answerSummary = nodeLoc.GetYesSummary();
						break;
					case ChoiceType.No: answerSummary = nodeLoc.GetNoSummary();
						break;
				}
				if (!string.IsNullOrEmpty(answerSummary))
				{
					runRecord.AddEntry(new RunRecordEntry(RunRecordType.MusingResponse, answerSummary, 10));
					musings.Add(new (CurrentReign.NodePath.ElementAt(i), CurrentReign.ChoicesMade[i]));
				}
			}

			// Characters met and victories won are scaled by their per-item XP from the designer
			// balance; zero counts add no entry.
			var balance = m_DesignerVars.Ref.NarrativeBalance;

			int charactersMet = CurrentContext.GetCustomVarValue(CustomType.new_characters_met);
			if (charactersMet > 0)
				runRecord.AddEntry(new RunRecordEntry(RunRecordType.Character, "", charactersMet * balance.NewCharacterXP));

			var victories = CurrentContext.GetCustomVarValue(CustomType.new_victories_won);
			if (victories > 0)
				runRecord.AddEntry(new RunRecordEntry(RunRecordType.Fight, "", victories * balance.NewVictoryXP));

			// The theme entry is added only when one theme value is above 2 (see
			// DetermineRunTheme).
			var theme = DetermineRunTheme();
			if (theme != null)
				runRecord.AddEntry(theme);

			// Inactive slots and slots the deed manager has no model for are skipped; each
			// remaining deed adds its shown results, its star-rating records if any, and a frame
			// record.
			for (int i = 0; i < m_CurrentGame.ActiveDeedEffects.Length; i++)
			{
				if (!m_CurrentGame.ActiveDeedEffects[i] || !m_DeedEffectManager.Ref.Has(i, out DeedEffectModel deedEffect))
					continue;
				foreach (var result in deedEffect.GetResults())
					if (result.WorthShowing())
						runRecord.AddEntry(result);

				var added = deedEffect.GenerateStarRatingRecords();
				if (added != null)
					foreach (var entry in added)
						runRecord.AddEntry(entry);
				runRecord.AddEntry(deedEffect.GenerateDeedFrameRecord());
			}

			// The total covers every entry added above, so any entry added after this line is not
			// counted in reputation.
			int totalXpGained = runRecord.GetXPGained();
			m_CurrentGame.CurrentLegacy.Populate(reignLength, daysLength,
				(DeathType)deathIndex, CurrentReign.ObjectivesComplete, discoveredNodes,
				musings.ToArray(),
				oldReputation, totalXpGained, oldRepLevel);
			// The current legacy is filled before a fresh Legacy is appended, and ReignEnded
			// reports the count that includes it.
			m_CurrentGame.ReignLegacies.Add(new Legacy());

			// Reputation is written with the set op as old plus gained. Example: 180 old XP plus
			// 70 gained stores 250, and with thresholds {0,100,250} the level goes from 2 to 3, a
			// delta of 1.
			int newReputation = oldReputation + totalXpGained;
			var newRepLevel  = GetCurrentLevel(newReputation);
			CurrentContext.ApplyValue(new DataElement(DataElementType.custom, (int)CustomType.reputation, newReputation, ElementOp.set, true, ""));
			var deltaRepLevel= newRepLevel - oldRepLevel;

			// Lightbulbs from deeds are counted only from Deed-type entries, before any reputation
			// unlocks are added to the same list.
			runRecord.SetLightbulbsFromLevelling(deltaRepLevel);

			List<DataElement> unlocksReceived = new List<DataElement>();
			for (int i = 0; i < runRecord.RunRecordEntries.Count; i++)
			{
				RunRecordEntry recordEntry = runRecord.RunRecordEntries[i];

				if (recordEntry.type == RunRecordType.Deed)
				{
					if (recordEntry.outcomes != null)  unlocksReceived.AddRange(recordEntry.outcomes);
				}
			}

			// At this point the list holds only the deed outcomes, so the count excludes level-up
			// and first-story unlocks.
			runRecord.SetLightbulbsFromDeeds(unlocksReceived.Count);


			// The first story draws as many unlocks as the first bucket has entries; GetNextUnlock
			// moves on to the next bucket once one is used up.
			if (runRecord.firstStory)
				for (int i = 0; i < m_ReputationProgressionData.bucket0.Length; i++)
				{
					DataElement[] upgrade = GetNextUnlock();
					if (upgrade != null)    unlocksReceived.AddRange(upgrade);
				}

//  1 progression item per new level
			for (int i = 0; i < deltaRepLevel; i++)
			{
				// A delta of zero or less draws nothing; each level gained draws one unlock, which
				// GetNextUnlock has already applied to the context.
				DataElement[] upgrade = GetNextUnlock();
				if (upgrade != null)    unlocksReceived.AddRange(upgrade);
			}

			// The run record receives the deed outcomes followed by the reputation unlocks, in the
			// order they were gathered.
			runRecord.SetUnlocksReceived(unlocksReceived.ToArray());

			// Run score is computed only after the unlocks are stored on the record.
			Services.Get<InterReignViewModel>(false).CalculateRunScoreAndMultiplier();

			// Reign-based and next-run node locks are released once the run is scored, before the
			// next reign is prepared.
			m_CurrentGame.UnlockReignBasedNodeLocks();
			m_CurrentGame.UnlockNextRunBasedNodeLocks();

			// Each song puzzle lock counts down by one per completed reign and stops at zero.
			for (int i = 0; i < m_CurrentGame.SongPuzzleLockState.Length; i++)
			{
				if (m_CurrentGame.SongPuzzleLockState[i] > 0)
				{
					m_CurrentGame.SongPuzzleLockState[i]--;
				}
			}

			// Objective ratings are recalculated before DetermineAvailableSongPuzzles reads them
			// to decide which puzzles open.
			m_DeedEffectManager.Ref.CalculateObjectiveRatings();

			DetermineAvailableSongPuzzles();

			ReignEnded?.Invoke((DeathType)deathIndex, daysLength, m_CurrentGame.ReignLegacies.Count);
		}

		/// <summary>
		/// Builds the indices 0 to bucketLength - 1, removes those already taken and returns a
		/// random one of the rest. Example: length 4 with {1,3} taken picks 0 or 2.
		/// </summary>
		public int ChooseRandomUpgradeIndex(List<int> bucket, int bucketLength)
		{
			//make sure we don't repe
			var allIndicies = Enumerable.Range(0, bucketLength).ToList();
			foreach (var takenIndex in bucket)
			{
				allIndicies.Remove(takenIndex);
			}
			return allIndicies.RandomElement();
		}

		/// <summary>
		/// Records the draw in the taken list and in m_LastUnlockApplied, so
		/// ProgressionUnlockTrigger reports this unlock and the index is not drawn again.
		/// </summary>
		public DataElement[] GetNextBucketUnlock(List<int> bucket, DataGroup<DataElement>[] dataBucket)
		{
			var selectedBucketIndex = ChooseRandomUpgradeIndex(bucket, dataBucket.Length);
			m_LastUnlockApplied = dataBucket[selectedBucketIndex];
			bucket.Add(selectedBucketIndex);
			return dataBucket[selectedBucketIndex].values;
		}

		/// <summary>
		/// Returns a DataElement either to add to the context or null
		/// </summary>
		public DataElement[] GetNextUnlock()
		{
			// Buckets are tried in order 0 to 12; the first whose taken count differs from its
			// table length supplies the unlock, so a later bucket opens only after the earlier
			// ones are used up.
			DataElement[] result = null;
			if (m_CurrentGame.Bucket0.Count != m_ReputationProgressionData.bucket0.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket0, m_ReputationProgressionData.bucket0);
			else if (m_CurrentGame.Bucket1.Count != m_ReputationProgressionData.bucket1.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket1, m_ReputationProgressionData.bucket1);
			else if (m_CurrentGame.Bucket2.Count != m_ReputationProgressionData.bucket2.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket2, m_ReputationProgressionData.bucket2);
			else if (m_CurrentGame.Bucket3.Count != m_ReputationProgressionData.bucket3.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket3, m_ReputationProgressionData.bucket3);
			else if (m_CurrentGame.Bucket4.Count != m_ReputationProgressionData.bucket4.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket4, m_ReputationProgressionData.bucket4);
			else if (m_CurrentGame.Bucket5.Count != m_ReputationProgressionData.bucket5.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket5, m_ReputationProgressionData.bucket5);
			else if (m_CurrentGame.Bucket6.Count != m_ReputationProgressionData.bucket6.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket6, m_ReputationProgressionData.bucket6);
			else if (m_CurrentGame.Bucket7.Count != m_ReputationProgressionData.bucket7.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket7, m_ReputationProgressionData.bucket7);
			else if (m_CurrentGame.Bucket8.Count != m_ReputationProgressionData.bucket8.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket8, m_ReputationProgressionData.bucket8);
			else if (m_CurrentGame.Bucket9.Count != m_ReputationProgressionData.bucket9.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket9, m_ReputationProgressionData.bucket9);
			else if (m_CurrentGame.Bucket10.Count != m_ReputationProgressionData.bucket10.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket10, m_ReputationProgressionData.bucket10);
			else if (m_CurrentGame.Bucket11.Count != m_ReputationProgressionData.bucket11.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket11, m_ReputationProgressionData.bucket11);
			else if (m_CurrentGame.Bucket12.Count != m_ReputationProgressionData.bucket12.Length)
				result = GetNextBucketUnlock(m_CurrentGame.Bucket12, m_ReputationProgressionData.bucket12);


			// The unlock is applied to the current context here, so callers only collect the
			// returned elements for display; null means every bucket is exhausted.
			if (result != null)
			{
				IntegrateOutcomes(result);
				UnityEngine.Debug.Log("GetNextUnlock:");
			}


			return result;
		}


		/// <summary>
		/// Used when starting a new reign (start).
		/// </summary>
		public void PrepareNewReign()
		{
			// The new reign starts from a copy holding only the elements marked to keep; defaults,
			// cheats and lock releases are then applied on top of that copy.
			var copy = CurrentContext.CopyWithKeepElementsOnly();
			m_CurrentGame.ActiveReign = new ReignState(copy);
			m_CurrentGame.Snapshot = null;
			ApplyContextDefaults();
			m_Cheats.Ref.ApplyNewReignCheats();
			//Trigger Reign-based node locks
			m_CurrentGame.UnlockAllReignLockedNodes();
			m_CurrentRunRecord = new RunRecord();

			// The level comes from the last populated legacy's XP before plus XP gained, or 1 when
			// no legacy has been populated.
			int repLevel = (m_CurrentGame.LastPopulatedLegacy == null) ? 1 :
				GetCurrentLevel(m_CurrentGame.LastPopulatedLegacy.XpBefore + m_CurrentGame.LastPopulatedLegacy.XpGained);
			CurrentContext.SetCustomVarValue(CustomType.level, repLevel);
		}

		/// <summary>
		/// Used whenever we begin a new reign (and at the end, start).
		/// </summary>
		public void ApplyContextDefaults()
		{
			// Applies the default elements first, then lets the region manager pick a region for
			// the context when one is registered.
			IntegrateOutcomes(ConstantDataElements.contextDefaults);

			Services.Get<RegionManager>(false)?.SelectRegion(CurrentContext);

			// Header icon positions are applied only once the context has at least one day.
			if (CurrentContext.GetTimeValue(TimeType.days) > 0)
				IntegrateOutcomes(ConstantDataElements.headerValueIconPositions);
		}

		/// <summary>
		/// The model uses this after receiving a game reset from address solveables.
		/// Then, the RefreshGameFromLoad event on the GameManager is triggered from
		/// any mediator requesting a UI update.
		/// Avoids unecessary updates while the model is busy messing around with deeds etc.
		/// </summary>
		public void RequireRefreshFromLoad() 		=> m_RefreshFromLoad = true;
		/// <summary>
		/// Read through RefreshFromLoad; this method and RequireRefreshFromLoad are the only
		/// writers.
		/// </summary>
		public void ClearRefreshFromLoad() 			=> m_RefreshFromLoad = false;

		/// <summary>Returns the index of the added node</summary>
		public int Init()
		{
			// A reign with progression and a loaded node is resumed: listeners get the current
			// node again and no outcomes are applied.
			if (CurrentReign.HasProgression && CurrentNodeIndex != -1)
			{
				OnNodeIndexChanged?.Invoke(CurrentNodeIndex);
				return CurrentNodeIndex;
			}

			int nID = -1; // WARNING: arbitrary number, see game solver to determine first node id of a reign...
			PrepareNewReign();
			// Deeds registered for selection are applied before the first node is chosen, so their
			// outcomes can shape that choice.
			ApplySelectionOutcomes();
			return SolveFirstNode(nID);
		}


		/// <summary>
		/// Both shortcuts act on CurrentContext; the List overload copies to an array first.
		/// </summary>
		public (Context newContext, bool hasTrigger) IntegrateOutcomes(params DataElement[] outcomes) => IntegrateOutcomes(CurrentContext,outcomes);
		public (Context newContext, bool hasTrigger) IntegrateOutcomes(List<DataElement> outcomes) => IntegrateOutcomes(CurrentContext,outcomes.ToArray());
		/// <summary>
		/// Outcomes are applied in array order and the context each call returns is passed to the
		/// next. Every outcome is applied even after a trigger, and the result reports whether any
		/// of them had one.
		/// </summary>
		public (Context newContext, bool hasTrigger) IntegrateOutcomes(Context context, DataElement[] outcomes)
		{
			bool hasTrigger 	  = false;

			foreach (var outcome in outcomes)
			{
				(context, var currHasTrigger) = IntegrateOutcome(context, outcome);
				hasTrigger = hasTrigger || currHasTrigger;
			}

			return (context, hasTrigger);
		}

		public (Context newContext, bool hasTrigger) IntegrateOutcome(DataElement outcome) => IntegrateOutcome(CurrentContext, outcome);
		/// <summary>
		/// Except for triggers and objectives, each outcome type writes to the context argument;
		/// objectives write to GameState and triggers raise events.
		/// </summary>
		public (Context newContext, bool hasTrigger) IntegrateOutcome(Context context, DataElement outcome)
		{
			bool hasTrigger 	 = false;
			//for narrative history
			m_SuspendNarrative = false;

			switch (outcome.type)
			{
				case DataElementType.trigger:
					hasTrigger = ProcessTrigger(outcome.extra);
					break;
				case DataElementType.header:
					// The before and after values for the event are read from CurrentContext, not
					// from the context argument.
					int headerBefore = CurrentContext.GetHeaderValue((HeaderType)outcome.uid);
					var headerOutcome = outcome;
					// Soft header values are indices into the designer's balance table, not raw
					// amounts; other ops are applied unchanged and skip the processors.
					if (headerOutcome.op == ElementOp.Soft)
					{
						var normBalance  = m_DesignerVars.Ref.NarrativeBalance;
						// The magnitude picks the table entry and the sign is restored afterwards;
						// a value of 0 takes sign -1, giving -BalanceValues[0].
						int sign         = (headerOutcome.value > 0) ? 1 : -1;
						int normValue    = (headerOutcome.value > 0) ? headerOutcome.value : headerOutcome.value * -1;
						// Magnitudes past the table are capped at its last entry. Example: a
						// 5-entry table turns -7 into -BalanceValues[4].
						normValue        = Mathf.Clamp(normValue, 0, normBalance.BalanceValues.Length - 1);
						int delta     	 = normBalance.BalanceValues[normValue];
						delta           *= sign;
						headerOutcome    = new DataElement(DataElementType.header, headerOutcome.uid, delta, headerOutcome.op, headerOutcome.toKeep, headerOutcome.extra);
						// Processors see the already scaled delta and may replace the whole
						// element.
						foreach (var processor in m_HeaderOutcomeProcessors)
							headerOutcome = processor(headerOutcome);

						context.ApplyValue(headerOutcome);
					}
					else
						context.ApplyValue(headerOutcome);
					// The event reports the processed element's uid.
					OnHeaderChanged?.Invoke(headerOutcome.uid, headerBefore, CurrentContext.GetHeaderValue((HeaderType)headerOutcome.uid), false);
					break;
				case DataElementType.companion:
					context.ApplyValue(outcome);
					// After a companion changes, the companion count element is recomputed from
					// all companions with a positive value and written to the same context.
					int companionCount = 0;
					for (int i = 0; i < context.companions.Length; i++)
						if (context.companions[i].value > 0)
							companionCount++;
					context.ApplyValue(ConstantDataElements.companionCount.SetValue(companionCount));
					break;
				case DataElementType.custom:
					// The event receives the value before, read from CurrentContext, and the raw
					// value of the outcome element.
					int customBefore = CurrentContext.GetCustomVarValue((CustomType)outcome.uid);
					context.ApplyValue(outcome);
					OnCustomValueSet?.Invoke((CustomType)outcome.uid, customBefore, outcome.value);
					break;
				case DataElementType.objective:
					int objectiveIndex = outcome.uid;
					// Only an objective still in state 0 is moved to state 1 and has its rating
					// reset; repeated outcomes leave an existing state and rating as they are.
					if (m_CurrentGame.ObjectivesState[objectiveIndex] == 0)
					{
						m_CurrentGame.ObjectivesState[objectiveIndex] = 1;
						m_CurrentGame.ObjectiveRatings[objectiveIndex] = 0;
					}
					break;
				default:
				 	context.ApplyValue(outcome);
					break;
			}

			return (context, hasTrigger);
		}

		public void TriggerCombat(BearerType combatID, string winID, string lossID, bool isNarrative)
		{
			// The skip flag is asked of the minigame manager only for narrative combats; without a
			// registered manager it is false.
			var skip = isNarrative && (Services.Get<MinigameManager>(false)?.IsToBeSkipped(combatID) ?? false);
			CombatTriggered?.Invoke(combatID, winID, lossID, isNarrative, skip);
		}


		// this one is complicated...
		public int GetNextNode(bool isLeft = false)
		{
			// Node locks and tints tick on every call, including a call that only starts
			// narration.
			m_CurrentGame.TickNodeLocks();
			CurrentGame.ActiveReign.ActiveContext.TickTints();

			var selectedNodeLoc = m_LocalisationManager.Ref.GetNodeLoc(CurrentNodeIndex);
			// When the chosen side has narration and none is pending, the side and its responses
			// are stored and the same node index is returned. The next call, with narration
			// pending, reuses the stored side whatever isLeft is.
			if (selectedNodeLoc.HasNarration(isLeft) && !ProcessingNarration)
			{
				m_ChoiceBeforeNarration = isLeft;
				m_CurrentNarration = selectedNodeLoc.GetResponses(isLeft, true);
				return CurrentNodeIndex;
			}
			else
			if (ProcessingNarration)
				isLeft = m_ChoiceBeforeNarration;

			bool hasTrigger 	  = false;

			// For initial load.
			if (CurrentNodeIndex != -1)
			{
				// Pre and post header events surround the outcome batch so listeners can wrap
				// transitions around all header changes of one choice.
				OnPreHeaderUpdates?.Invoke();

				var outcomes = GetOutcomeValues(isLeft);
				(_, hasTrigger) = IntegrateOutcomes(outcomes);

				OnPostHeaderUpdates?.Invoke(isLeft);
				// The node just answered is locked for its lockTurn before the next selection, so
				// it is not picked again at once.
				m_CurrentGame.LockNode(CurrentNodeIndex, m_NodeManager.Ref.nodeData.lockTurn[CurrentNodeIndex]);

				if (m_SuspendNarrative)
				{
					// Suspend reign.
					m_CurrentNarration = new string[LocalisationUtil.LanguageCount];
					// A suspended reign gets a -1 path entry and a history snapshot, which makes
					// CurrentNodeIndex -1 until a node is added.
					CurrentReign.AddNodeChoice(-1, ChoiceType.None);
					CurrentReign.AddActiveContextToHistory();
					OnSuspend?.Invoke();
					return CurrentNodeIndex;
				}
			}

			if (hasTrigger)
				return -1;

			// Left is recorded as No and right as Yes, on the node just answered, before
			// SelectNode adds the next node.
			CurrentReign.SetNodeChoice(isLeft ? ChoiceType.No : ChoiceType.Yes);
			var selectedIndex = SelectNode();
			return selectedIndex;
		}


		public DataElement[] GetOutcomeValues(bool left)
		{
			// Left maps to the node's no outcomes and right to its yes outcomes; registered
			// processors then run in order, each one receiving the previous result.
			DataElement[] outcomes = left ? m_NodeManager.Ref.nodeData.no[CurrentNodeIndex].values
				                          : m_NodeManager.Ref.nodeData.yes[CurrentNodeIndex].values;

			foreach (var processOutcome in m_ProcessOutcomes)
				outcomes = processOutcome(outcomes);

			return outcomes;
		}

		// Returns: selected node id, -1 if none found or other error.
		public int SelectNode(int overrideNodeIndex = -1)
		{
			// Pending narration is cleared on every call, including the calls that return -1.
			m_CurrentNarration = new string[LocalisationUtil.LanguageCount];

			// Leaving a node whose bearer is BearerType.end ends the run: OnDeath is raised and
			// nothing is selected.
			if (CurrentNodeIndex != -1 && m_NodeManager.Ref.nodeData.bearerType[CurrentNodeIndex] == BearerType.end)
			{
				OnDeath?.Invoke();
				return -1;
			}

			// An override builds a result with only selectedNode set, so its other fields, such as
			// incrementTime, keep their default values.
			SelectionResult result;
			if (overrideNodeIndex == -1)
			{
				result = m_NodeManager.Ref.Select(CurrentContext, m_CurrentGame.NodeLocks);
			}
			else
			{
				// CombatComplete supplies the override index when it jumps to a combat result
				// node.
				result = new SelectionResult
				{
					selectedNode = overrideNodeIndex
				};
			}

			int selectedNodeIndex = result.selectedNode;

			if (selectedNodeIndex == -1)
				return -1;

			if (selectedNodeIndex > m_NodeManager.Ref.nodeData.@alias.Length)
			{
				return -1;
			}


			// A non-empty alias locks every node sharing it, unless its trimmed text starts with
			// an underscore.
			string alias = m_NodeManager.Ref.nodeData.@alias[selectedNodeIndex];

			if (!string.IsNullOrEmpty(alias) && !alias.Trim().StartsWith("_"))
				LockAlias(alias);

			//every time the code chooses, even through an alias -
			//reverse lookup the ID, and then add it here otherwise you lose a choice

			if (CurrentNodeIndex == -1)
				CurrentReign.AddNodeChoice(selectedNodeIndex, ChoiceType.None);
			else
				CurrentReign.AddNodeChoice(selectedNodeIndex, overrideNodeIndex != -1 ? ChoiceType.Chance : ChoiceType.None);

			// The load outcomes run after the node is in the path, so they act with the new
			// CurrentNodeIndex.
			var outcome = m_NodeManager.Ref.nodeData.load[selectedNodeIndex];
			IntegrateOutcomes(outcome.values);

			// The context location follows the region of the newly loaded node.
			CurrentContext.location = m_NodeManager.Ref.nodeData.region[selectedNodeIndex];

			if (result.incrementTime)
				IncrementTime();

			// The history snapshot is taken after load outcomes, location and any time step, so it
			// holds the node's starting state.
			CurrentReign.AddActiveContextToHistory();

			if (selectedNodeIndex == -1)
			{
				Debug.LogWarning($"<color=red> INVALID NODE ID: </color> selected node ID: {selectedNodeIndex}? ");
				return selectedNodeIndex;
			}

			// The first node of an unmet bearer raises OnNewBearerMet with the node index and
			// marks the bearer as met, so the event fires once per bearer per context.
			var selectedBearerID = m_NodeManager.Ref.nodeData.bearerType[selectedNodeIndex];

			if (!CurrentContext.IsBearerMet(selectedBearerID))
			{
				OnNewBearerMet?.Invoke(selectedNodeIndex);
				CurrentContext.SetBearerMet(selectedBearerID, true);
			}

			// Visited flags live in GameState, so they last beyond the reign, unlike the reign's
			// node path.
			m_CurrentGame.VisitedNodesIds[selectedNodeIndex] = true;

			if (selectedNodeIndex != -1)
				OnNodeIndexChanged?.Invoke(selectedNodeIndex);

			return selectedNodeIndex;
		}

		public void RecordChoice(CardSelectionZones input)
		{
		}


		/* Manually raises event from mediators */
		public void NotifyHeaderRefreshed() 																=> OnHeaderRefresh?.Invoke();
		/// <summary>
		/// Lets mediators raise OnHeaderChanged with their own values and silent flag.
		/// </summary>
		public void NotifyHeaderChanged(int uid, int before, int after, bool silentUpdate) 	=> OnHeaderChanged?.Invoke(uid, before, after, silentUpdate);

		/* Collapse various bearer visuals to reduced set per header value icon */
		public void NotifyBearerChanged(int nodeID, ViewSnapshot snapshot)
		{
			// The bearer is collapsed to its portrait key first, so variants sharing one portrait
			// count as one met bearer.
			var collapsedType = snapshot.bearer.CollapseForPortraits();
			if (!CurrentContext.IsBearerMet(collapsedType))
			{
				OnNewBearerMet?.Invoke(nodeID);
				CurrentContext.SetBearerMet(collapsedType, true);
			}
		}

		/* Sprite holder per death Id*/
		public Sprite GetDeathSprite(int deathID)
		{
			// Looks among the end bearer's sprite variations for one whose name, with a trailing
			// "Sprite" removed, equals the DeathType name of the index; null when none matches.
			var visualsPerIndex  = m_BearerData.BearerVisuals[(int)BearerType.end].SpriteVariation;
			var nameAtDeathIndex = ((DeathType)deathID).ToString();
			Sprite targetDeath   = null;
			foreach (var art in visualsPerIndex)
				if (art.name.RemoveSuffix("Sprite").Equals(nameAtDeathIndex))
				{
					targetDeath = art;
					break;
				}

			return targetDeath;
		}

		/// <summary>
		/// Caps the level at the number of level names: with 5 names, level 8 reads
		/// "level_names_5". Without designer vars the count is 0 and "level_names_0" is read.
		/// </summary>
		public string GetLevelName(int level)
		{
			int numLevelNames = m_DesignerVars.Ref?.NarrativeBalance.NumLevelNames ?? 0;
			int maxName       = Math.Min(numLevelNames, level);
			var locCode       = $"level_names_{maxName}";
			return m_LocalisationManager.Ref.GetGeneralLoc(locCode).GetValue();
		}

		/// <summary>
		/// Diagram occurences review
		/// InterReign
		/// Main menu -> New reign
		/// </summary>
		public void CheckNewGame()
		{
			// Runs its setup only for a game with no progress, so calling it again later changes
			// nothing.
			if (m_CurrentGame.HasProgress)
				return;

			AddDefaultBearers();

			// The cheat adds only bearers whose value is still 0, so bearers already added keep
			// their value.
			if (m_Cheats.Ref.GameState.UnlockAllBearers)
			{
				for (int i = 0; i < ReignsConstants.bearerCount; i++)
				{
					//0 because we want all bearers to start as not spawnable, if test game you'll want default to use default values
					if (this.CurrentContext.bearer[i].value == 0)
					{
						IntegrateOutcome(new DataElement(DataElementType.bearer, i, 1, ElementOp.Soft, true, ""));
					}
				}
			}

			// Objectives flagged locked start in state 0, the others in state 1; every rating
			// starts at 0.
			for (int i = 0; i < ReignsConstants.objectiveCount; i++)
			{
				m_CurrentGame.ObjectivesState[i] = m_ObjectiveData.locked[i] ? 0 : 1;
				m_CurrentGame.ObjectiveRatings[i] = 0;
			}

			// The starting year is applied last, after bearers and objectives are set.
			IntegrateOutcome(ConstantDataElements.startingYear);
		}

		/// <summary>
		/// Set by GetNextBucketUnlock and read by ProgressionUnlockTrigger; it holds the last
		/// unlock drawn, across reigns.
		/// </summary>
		private DataGroup<DataElement> m_LastUnlockApplied;


		// -------		---------		---------		---------		---------
		//		Combat
		// -------		---------		---------		---------		---------

		public void CombatComplete(BearerType combatID, bool isWin, bool isNarrative, bool wasAutoWon, string nodeAlias)
		{
			// Auto-won combats count as wins for the event but not as positive wins, so they do
			// not set win flags or raise the win total.
			bool positiveWin    = isWin && !wasAutoWon;
			// First-win status is read before CombatWins is set, otherwise every win would look
			// like a repeat.
			bool isNewCombatWin = positiveWin && !m_CurrentGame.CombatWins[(int)combatID];

			m_CurrentGame.CombatTutorialCompleted       = true;
			m_CurrentGame.CombatEncounters[(int)combatID] = true;

			if (positiveWin)
			{
				CurrentContext.SetCombatWon(combatID, true);
				m_CurrentGame.CombatWins[(int)combatID] = true;
				m_CurrentGame.CombatTotalWins++;
			}

			// Only real losses mark the combat as lost; an auto-won combat is still a win here.
			if (!isWin)
				CurrentContext.SetCombatLost(combatID);

			// The event fires for any win and carries the first-win and auto-won flags so
			// listeners can tell them apart.
			if (isWin) OnCombatWin?.Invoke(combatID, isNewCombatWin, isNarrative, wasAutoWon);

			OnCombatCompleted?.Invoke();

			if (m_NodeManager.Ref != null)
			{
				// A result alias found at index 1 or later jumps straight to that node as a Chance
				// choice; a missing alias, or index 0, selects no node.
				var index = m_NodeManager.Ref.nodeData.alias.IndexOf(nodeAlias);
				if (index >= 1)
				{
					SelectNode(index);
				}
			}
		}

		/* --------------------------------------------------------------------*\
		|*							PROGRESSION/UPGRADES						*|
		\*--------------------------------------------------------------------*/

		public void AddSelectionOutcomes(int index) => m_SelectionDeedIndices.AddDistinct(index);

		/// <summary>
		/// Every active deed gets its selection outcome forced, not only the ones just added; the
		/// registered indices are cleared afterwards so the next call starts empty.
		/// </summary>
		public void ApplySelectionOutcomes()
		{
			if (m_SelectionDeedIndices == null || m_SelectionDeedIndices.Count == 0)
				return;

			foreach (var value in m_SelectionDeedIndices)
				m_DeedEffectManager.Ref.TryAdd(value);

			for (int i = 0; i < m_CurrentGame.ActiveDeedEffects.Length; i++)
				if (m_CurrentGame.ActiveDeedEffects[i])
					m_DeedEffectManager.Ref.ForceApplySelectionOutcome(i);
			m_SelectionDeedIndices.Clear
				();
		}

		/// <summary>
		/// Cheats can overwrite ratings and deaths met before counting. Puzzles are checked only
		/// when both the three-star objective count and the deaths count reach the designer
		/// minimums.
		/// </summary>
		public void DetermineAvailableSongPuzzles()
		{
			var balance = m_DesignerVars.Ref.NarrativeBalance;

			// Listed objectives are set to 3 stars and all others to 0.
			if (m_Cheats.Ref.Deeds.SetThreeStarDeeds)
			{
				for(int i = 0; i < m_CurrentGame.ObjectiveRatings.Length; i++)
					m_CurrentGame.ObjectiveRatings[i] = m_Cheats.Ref.Deeds.ThreeStarDeeds.Contains((ObjectiveType)i) ? 3 : 0;
			}

			if (m_Cheats.Ref.Deeds.SetDeathsMet)
			{
				for(int i = 0; i < m_CurrentGame.DeathsMet.Length; i++)
					m_CurrentGame.DeathsMet[i] = m_Cheats.Ref.Deeds.DeathsMet.Contains((DeathType)i);
			}

			// Only ratings of exactly 3 count as three-star objectives.
			int allStarDeeds = m_CurrentGame.ObjectiveRatings.Count(e => e == 3);
			int deathsMet    = m_CurrentGame.DeathsMet.Count(e => e);
			bool hasEnoughStarDeeds = false;
			bool hasEnoughDeaths = false;
			if (allStarDeeds >= balance.MinSongPuzzleDeeds)
				hasEnoughStarDeeds = true;
			if (deathsMet >= balance.MinSongPuzzleDeaths)
				hasEnoughDeaths = true;

			int numAvailable = 0;
			if (hasEnoughStarDeeds && hasEnoughDeaths)
			{
				// A puzzle is skipped when its data is not valid or it is already found (state 1
				// or 2).
				for (int songID = 0; songID < ReignsConstants.songPuzzleCount; songID++)
				{
					if (!m_SongPuzzleData.valid[songID])
						continue;

					//already found aka. 1 or 2
					if (m_CurrentGame.SongPuzzleState[songID] > 0)
						continue;

					//check puzzle requirements
					var valid = true;
					// Every data row whose type matches the song adds requirements; the loop runs
					// to valid.Length, so that array sets the row count.
					for (int dataID = 0; dataID < m_SongPuzzleData.valid.Length; dataID++)
					{
						if ((int)m_SongPuzzleData.type[dataID] == songID) // association element with puzzle
						{
							var allAnswers = m_SongPuzzleData.answer[dataID].values;

							// A row with no answers adds no requirement.
							if (allAnswers.Length == 0)
								continue;

							//group by two conditions
							var completeIDs   = new List<int>();
							var notMetIDs     = new List<int>();
							for (int answerID = 0; answerID < allAnswers.Length; answerID++)
							{
								// Deed answers go into one group and Death answers into the other;
								// within a group one met answer is enough.
								if (allAnswers[answerID].type == AnswerType.Deed)
									completeIDs.Add(allAnswers[answerID].id);
								if (allAnswers[answerID].type == AnswerType.Death)
									notMetIDs.Add(allAnswers[answerID].id);
							}

							bool completeConditionsMet = false;
							// A deed answer is met when its objective is unlocked and rated 3.
							// Example: answers {Deed 2, Deed 5, Death 1} pass when objective 2 or
							// 5 is three-starred and death 1 has been met.
							for (int i = 0; !completeConditionsMet && i < completeIDs.Count; i++)
								completeConditionsMet = m_CurrentGame.ObjectivesState[completeIDs[i]] > 0 && m_CurrentGame.ObjectiveRatings[completeIDs[i]] == 3;

							bool notMetConditionsMet = false;
							for (int i = 0; !notMetConditionsMet && i < notMetIDs.Count; i++)
								notMetConditionsMet = m_CurrentGame.DeathsMet[notMetIDs[i]];
							// A non-empty group with no met answer makes the whole puzzle invalid
							// and stops checking its rows.
							if (completeIDs.Count > 0 && !completeConditionsMet ||
							    notMetIDs.Count > 0 && !notMetConditionsMet)
							{
								valid = false;
								break;
							}
						}
					}

					//puzzle can be completed, provide song and indicate as such to vm
					if (m_CurrentGame.SongPuzzleState[songID] == 0 && valid)
					{
						// Puzzles that pass move from 0 to 1, which makes the state check above
						// skip them on later runs.
						m_CurrentGame.SongPuzzleState[songID] = 1;
						numAvailable++;
					}
				}



			}

		}

		/// <summary>
		/// Uses thresholds to determine macro-level match between reign contents and flavour
		/// </summary>
		/// <returns></returns>
		private RunRecordEntry DetermineRunTheme()
		{
			// The list order must match the themes array below, since the index of the highest
			// value picks the theme.
			var themeValues = new List<int>();
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.comedy));
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.courage));
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.dishonour));
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.romance));
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.tragedy));
			themeValues.Add(CurrentContext.GetCustomVarValue(CustomType.violence));

			int maxVal  = themeValues.Max();
			// Ties go to the earlier theme: comedy 3 and tragedy 3 give Comedy.
			int maxIdx = themeValues.IndexOf(maxVal);

			// A highest value of 2 or less gives no theme entry; otherwise the XP is the highest
			// value times ThemeCardXPPerPoint.
			if (maxVal <= 2)
				return null;

			var themes = new[] { RunRecordTheme.Comedy, RunRecordTheme.Courage, RunRecordTheme.Dishonour, RunRecordTheme.Romance, RunRecordTheme.Tragedy, RunRecordTheme.Violence };
			var theme = themes[maxIdx];
			return new RunRecordEntry(RunRecordType.Theme, "", maxVal * m_DesignerVars.Ref.NarrativeBalance.ThemeCardXPPerPoint, 0, 0, themeType: theme);
		}

		/// <summary>
		/// Asks the deed manager to remove every slot flagged active in GameState.
		/// </summary>
		public void RemoveAllActiveDeedEffects()
		{
			for(int i = 0; i < m_CurrentGame.ActiveDeedEffects.Length; i++)
			{
				if(m_CurrentGame.ActiveDeedEffects[i])
				{
					m_DeedEffectManager.Ref.Remove(i);
				}
			}
		}
	}
}
