/*
 * Declares the game model contract along with its supporting enums and delegate types. IGameModel
 * exposes the static data tables, the live game, reign and context state, and the active path of
 * nodes with the choices made on it. Its methods cover node selection, folding outcome elements
 * into a context, reign completion and setup, unlock draws, combat start and finish, and change
 * notifications. Listeners learn of these through the events declared last. IContinueInputs
 * separately reports three readings of a continue control.
 */
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using MonsterLove.StateMachine;
using Scaffold;
using ReignsCore.DoD;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// None is declared last, so its value is 6 and default(RunRecordTheme) is Comedy, not None.
    /// </summary>
    public enum RunRecordTheme
    {
        Comedy,
        Courage,
        Dishonour,
        Romance,
        Tragedy,
        Violence,
        None
    }

    public enum PunchAndJudyType
    {
        Comedy,
        Tragedy,
        Dishonour
    }

    public enum MultiplierDelta
    {
        Positive,
        Negative,
        Both
    }

    /// <summary>
    /// Exposes three boolean readings of a single continue control: its state, a fresh press and a
    /// hold.
    /// </summary>
    public interface IContinueInputs
    {
        bool IsContinue { get; }
        bool IsContinueJustPressed { get; }
        bool IsContinueHeld { get; }
    }

    public interface IGameModel
    {
        public delegate void CombatCompletedDelegate();

        /// <summary>
        /// Handlers receive the combat bearer, the win and loss IDs, and flags for narrative combat
        /// and auto-win.
        /// </summary>
        public delegate void CombatTriggeredDelegate(BearerType combatID, string winID, string lossID, bool isNarrative, bool autoWin);

        /// <summary>
        /// Carries the header uid and its values before and after the change, plus a flag for a
        /// silent update.
        /// </summary>
        public delegate void HeaderChangedDelegate(int uid, int before, int after, bool silentUpdate);

        public delegate void OnCombatWinDelegate(BearerType bearerID, bool isNewVictory, bool isNarrative, bool wasAutoWon);

        public delegate void OnCustomValueSetDelegate(CustomType customID, int valueBefore, int value);

        public delegate void OnNodeIndexChangedDelegate(int nodeID);

        public delegate void PostHeaderUpdateDelegate(bool isLeft);

        /// <summary>
        /// Reports the death, the age at which the reign ended and the number of reigns.
        /// </summary>
        public delegate void ReignEndedDelegate(DeathType deathID, int endAge, int numReigns);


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
        /// The only settable property, so callers can replace the whole game state object.
        /// </summary>
        GameState CurrentGame { get; set; }
        RunRecord CurrentRunRecord { get; }
        int CurrentNodeIndex { get; }
        ChoiceType CurrentNodeChoice { get; }
        ReignState CurrentReign { get; }
        Context CurrentContext { get; }
        Context PreviousContext { get; }
        /// <summary>
        /// The path itself is read-only, but ActivePathChoices is a List that callers can modify
        /// directly.
        /// </summary>
        IReadOnlyCollection<int> ActivePath { get; }
        List<ChoiceType> ActivePathChoices { get; }
        bool RequiresTutorial { get; }
        string[] CurrentNarration { get; }
        bool ProcessingNarration { get; }
        bool ChoiceBeforeNarration { get; }
        bool RefreshFromLoad { get; }

        void AddHeaderOutcomeProcessor(Func<DataElement, DataElement> processor);
        void RemoveHeaderOutcomeProcessor(Func<DataElement, DataElement> processor);
        Sprite GetDeathSprite(int deathID);
        string GetLevelName(int level);
        void CheckNewGame();
        int Init();
        (Context newContext, bool hasTrigger) IntegrateOutcomes(params DataElement[] outcomes);
        (Context newContext, bool hasTrigger) IntegrateOutcomes(List<DataElement> outcomes);
        (Context newContext, bool hasTrigger) IntegrateOutcomes(Context context, DataElement[] outcomes);
        (Context newContext, bool hasTrigger) IntegrateOutcome(DataElement outcome);
        (Context newContext, bool hasTrigger) IntegrateOutcome(Context context, DataElement outcome);
        /// <summary>
        /// isLeft defaults to false, so a call with no arguments asks for the non-left branch.
        /// </summary>
        int GetNextNode(bool isLeft = false);
        DataElement[] GetOutcomeValues(bool left);
        /// <summary>
        /// A call with no argument passes -1 as overrideNodeIndex.
        /// </summary>
        int SelectNode(int overrideNodeIndex = -1);
        void RecordChoice(CardSelectionZones input);
        void CompleteReign();
        void PrepareNewReign();
        void ProgressionUnlockTrigger();
        int ChooseRandomUpgradeIndex(List<int> bucket, int bucketLength);
        /// <summary>
        /// Takes an index bucket and grouped data elements and returns an array of data elements.
        /// </summary>
        DataElement[] GetNextBucketUnlock(List<int> bucket, DataGroup<DataElement>[] dataBucket);
        DataElement[] GetNextUnlock();
        void ApplyContextDefaults();
        void RequireRefreshFromLoad();
        void ClearRefreshFromLoad();
        void AddSelectionOutcomes(int index);
        void ApplySelectionOutcomes();
        void DetermineAvailableSongPuzzles();
        void RemoveAllActiveDeedEffects();
        /// <summary>
        /// The win and loss IDs default to empty strings and isNarrative to false. CombatTriggered
        /// delivers these same values plus an autoWin flag.
        /// </summary>
        void TriggerCombat(BearerType combatID, string winID = "", string lossID = "", bool isNarrative = false);
        void CombatComplete(BearerType combatID, bool isWin, bool isNarrative, bool wasAutoWon, string nodeAlias);
        void NotifyHeaderRefreshed();
        /// <summary>
        /// Its parameter shape matches HeaderChangedDelegate: an ID, two values and a flag.
        /// </summary>
        void NotifyHeaderChanged(int i, int v1, int v2, bool something);
        void NotifyBearerChanged(int nodeID, ViewSnapshot snapshot);

        event IGameModel.OnNodeIndexChangedDelegate OnNodeIndexChanged;
        event Action OnSuspend;
        event Action<string, string> OnProgressionUnlock;
        event Action OnTimeIncremented;
        event IGameModel.HeaderChangedDelegate OnHeaderChanged;
        event Action OnHeaderRefresh;
        event Action OnPreHeaderUpdates;
        event IGameModel.PostHeaderUpdateDelegate OnPostHeaderUpdates;
        event Action<int> OnNewBearerMet;
        event Action OnShuffleRequest;
        event Action<int> OnHeaderIntroTrigger;
        event Action OnHeaderValuePopupTrigger;
        event Action OnEndRequest;
        event Action OnRateGame;
        event Action OnDeath;
        event IGameModel.CombatTriggeredDelegate CombatTriggered;
        event IGameModel.CombatCompletedDelegate OnCombatCompleted;
        event IGameModel.OnCombatWinDelegate OnCombatWin;
        event IGameModel.OnCustomValueSetDelegate OnCustomValueSet;
        event IGameModel.ReignEndedDelegate ReignEnded;
    }
}
