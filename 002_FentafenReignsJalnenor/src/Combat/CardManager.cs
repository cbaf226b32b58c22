/*
 * Runs the combat card board one tick at a time. Each running Tick first moves every card under
 * the container, heaviest first. It then either counts down a pause, holding a spawn block on the
 * sign spawner, or spawns the next row of a randomly picked monster attack pattern. A pattern is
 * walked from its last row up to row 0, one row per spawning tick, across five columns. When a
 * pattern ends, the countdown is raised to the designer post-attack pause. Minigame start resets
 * the opening pause, minigame end clears cards, blocks and the attack, and an Aard event forces at
 * least one pause tick.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Scaffold;
using Scaffold.UI;
using Scaffold.Debug;
using Scaffold.Audio;
using System;

namespace Fentafen.Reigns.Jalnenor.Combat {

    public class CardManager : MonoBehaviour
    {
        /// <summary>
        /// Cards are not kept in a list: spawned cards are instantiated under this transform, and
        /// GetSpawnedCards reads them back from its children on every call.
        /// </summary>
        [SerializeField] private Transform m_CardsContainer;

        private ServiceRef<MinigameManager> m_MinigameManager;
        private ServiceRef<MinigameCardsEventManager> m_CardEventsManager;
        private ServiceRef<MinigameUpgradeManager> m_UpgradeManager;
        private ServiceRef<SignSpawner> m_SignSpawner;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        #region INTERNAL STATE
        /// <summary>
        /// Counts running ticks since the last minigame start.
        /// </summary>
        private int m_TickID;
        private int m_TicksSinceCard;
        private int m_TicksSinceJalnenorCard;

        /// <summary>
        /// Ticks left before spawning resumes. Starting at 4, running ticks 1 to 4 only block and
        /// decrement, and tick 5 is the first that spawns.
        /// </summary>
        private int m_Countdown = 4;
        /// <summary>
        /// A set of blocking owners per card kind. The same owner added twice needs only one
        /// unregister, and a kind may spawn only while its set is empty.
        /// </summary>
        private readonly HashSet<object> m_JalnenorCardSpawnBlocks = new HashSet<object>();
        private readonly HashSet<object> m_MonsterCardSpawnBlocks = new HashSet<object>();

        private CombatAttackSettings m_CurrentAttack;
        /// <summary>
        /// -1 means no attack is in progress. m_PatternRow is the row to spawn next and counts down
        /// to 0.
        /// </summary>
        private int m_AttackPatternID = -1;
        private int m_PatternRow = -1;
        #endregion

        #region PROPERTIES
        public int Countdown { get { return m_Countdown; } }
        public bool AllowMonsterCard { get { return !m_MonsterCardSpawnBlocks.Any(); } }
        public bool AllowJalnenorCard { get { return !m_JalnenorCardSpawnBlocks.Any(); } }
        public IEnumerable<MinigameCard> SpawnedCards { get { return GetSpawnedCards(); } }

        public CombatAttackSettings CurrentAttack { get { return m_CurrentAttack; } }
        public int AttackPatternID { get { return m_AttackPatternID; } }
        public int PatternRow { get { return m_PatternRow; } }
        /// <summary>
        /// Zero when no attack is active or the pattern lookup yields null.
        /// </summary>
        public int NumPatternRows { get { return m_CurrentAttack?.GetAttackPattern(m_AttackPatternID)?.NumRows ?? 0; } }
        #endregion
        #region PUBLIC DELEGATE METHODS
        public delegate void CardSpawnedDelegate(MinigameCard card);
        public event CardSpawnedDelegate CardSpawnedEvent;
        #endregion

        #region LIFECYCLE
        

        
        private void Awake() {
            Services.Register(this);
        }
        private void Start()
        {
            if(m_MinigameManager.Ref != null) {
                m_MinigameManager.Ref.Started += MinigameManager_MinigameStarted;
                m_MinigameManager.Ref.Ending += MinigameManager_MinigameEnding;
            }

            if(m_CardEventsManager.Ref != null) {

                m_CardEventsManager.Ref.AardEvent += CardsEventsManager_Aard;
            }


        }

        private void OnDestroy() {
            if(m_MinigameManager.HasRef) {
                m_MinigameManager.Ref.Started -= MinigameManager_MinigameStarted;
                m_MinigameManager.Ref.Ending -= MinigameManager_MinigameEnding;
            }

            if(m_CardEventsManager.Ref != null) {

                m_CardEventsManager.Ref.AardEvent -= CardsEventsManager_Aard;
            }
        }
        #endregion

        #region PUBLIC API
        public void HalfTick() {
            // Cards with null Settings count as not reacting. The query is lazy, so each loop
            // below re-reads the container's children.
            IEnumerable<MinigameCard> halfTickHandlers = GetSpawnedCards().Where(c => c.Settings?.ReactToHalfTick ?? false);
            foreach(MinigameCard card in halfTickHandlers) {
                // Every state is cleared in a first pass, and only then do cards move, heaviest
                // first. The true argument marks these as half-tick moves.
                card.ClearMovementState();
            }
            foreach(MinigameCard card in halfTickHandlers.OrderByDescending(s => s.Weight)) {
                card.Move(true);
            }
        }

        public void Tick()
        {
            // Outside the Running state nothing advances: the countdown, the pattern row and card
            // movement all freeze.
            if(m_MinigameManager.Ref.State != MinigameManager.CombatStates.Running) return;

            m_TickID++;

            MoveCards();

            // While counting down, the sign spawner stays blocked. The block is released on the
            // first tick that spawns cards.
            if(m_Countdown > 0) {
                m_SignSpawner.Ref.RegisterSpawnBlock(this);
                m_Countdown--;
            }
            else {
                m_SignSpawner.Ref.UnregisterSpawnBlock(this);
                TrySpawnCards();
            }
        }

        public void RegisterMonsterCardSpawnBlock(object owner) {
            if(owner == null) return;
            m_MonsterCardSpawnBlocks.Add(owner);
        }

        public void UnregisterMonsterCardSpawnBlock(object owner) {
            if (owner == null) return;
            m_MonsterCardSpawnBlocks.Remove(owner);
        }

        public void RegisterJalnenorCardSpawnBlock(object owner) {
            if (owner == null) return;
            m_JalnenorCardSpawnBlocks.Add(owner);
        }

        public void UnregisterJalnenorCardSpawnBlock(object owner) {
            if (owner == null) return;
            m_JalnenorCardSpawnBlocks.Remove(owner);
        }

        #endregion
        #region INTERNAL METHODS

        private void MoveCards() {
            foreach(MinigameCard card in GetSpawnedCards()) { 
                card.ClearMovementState();
            }
            // ToList sorts and fixes the order before the first Move call, so later moves cannot
            // change it.
            foreach(MinigameCard card in GetSpawnedCards().OrderByDescending(s => s.Weight).ToList()) {
                card.Move(false);
            }
        }

        private void TrySpawnCards()
        {
            SpawnCard();
        }

        private void SpawnCard() {
            // A new attack is drawn only when none is active. The pattern index comes from the
            // integer Random.Range, so it lies in [0, NumAttackPatterns).
            if(m_CurrentAttack == null) {
                List<CombatAttackSettings> attacks = m_MinigameManager.Ref.Settings.MonsterAttacks;
                m_CurrentAttack = (attacks.RandomElement());
                m_AttackPatternID = UnityEngine.Random.Range(0, m_CurrentAttack.NumAttackPatterns);

                CombatAttackPattern pattern = m_CurrentAttack.GetAttackPattern(m_AttackPatternID);
                // Rows are consumed bottom-up. A 3-row pattern spawns row 2, then 1, then 0 on
                // three spawning ticks.
                m_PatternRow = pattern.NumRows - 1;
            }

            if(m_CurrentAttack != null) {
                // Exactly five columns are read per row. Cells that are neither Monster nor
                // Jalnenor spawn nothing.
                for (int i = 0; i < 5; i++) {
                    var cell = m_CurrentAttack.GetAttackPattern(m_AttackPatternID).GetCell(i, m_PatternRow);
                    switch(cell) {
                        case CombatAttackPattern.PatternCells.Monster:
                            SpawnMonsterCard(i);
                            break;
                        case CombatAttackPattern.PatternCells.Jalnenor:
                            SpawnJalnenorCard(i);
                            break;
                    }
                }
            
                // After row 0 spawns, the row becomes -1, which clears the attack so the next
                // spawning tick draws a new one.
                m_PatternRow--;
                if(m_PatternRow < 0) {
                    m_CurrentAttack = null;
                    m_AttackPatternID = -1;

                    // Max keeps any longer pause already pending, such as one set by Aard, instead
                    // of shortening it.
                    m_Countdown = Mathf.Max(m_Countdown, m_DesignerVars.Ref.GameFeel.Combat.PostAttackPause);
                }
            }
        }

        private IEnumerable<MinigameCard> GetSpawnedCards() {
            return m_CardsContainer.GetComponentsInChildren<MinigameCard>();
            
        }

        private void SpawnJalnenorCard(int columnID) {
            if (!AllowJalnenorCard) return;

            // Picks the first non-null, spawnable entry in the settings list. If none exists, the
            // column gets nothing.
            JalnenorCard jalnenorCard = m_MinigameManager.Ref.Settings.JalnenorCards
                .Where(card => card != null)
                .Where(card => card.CanBeSpawned)
                .FirstOrDefault();

            if (jalnenorCard == null) return;

            JalnenorCard localCard = Instantiate<JalnenorCard>(jalnenorCard, m_CardsContainer);

            Column column = m_MinigameManager.Ref.View.GetColumn(columnID);

            // Jalnenor cards are initialised without attack settings, while monster cards receive
            // the current attack.
            localCard.Init(null, column);

            CardSpawnedEvent?.Invoke(localCard);
        }

        private void SpawnMonsterCard(int columnID) {
            if (!AllowMonsterCard) return;

            MinigameCard monsterCard = m_MinigameManager.Ref.Settings.MonsterSpecialCards
                .Where(card => card != null)
                .Where(card => card.CanBeSpawned)
                .FirstOrDefault();

            // A spawnable special card takes precedence. Otherwise the current attack's own card
            // is used.
            monsterCard = monsterCard.Ref() ?? m_CurrentAttack.Card;

            if (monsterCard == null) return;

            MinigameCard localCard = Instantiate<MinigameCard>(monsterCard, m_CardsContainer);

            Column column = m_MinigameManager.Ref.View.GetColumn(columnID);

            localCard.Init(m_CurrentAttack, column);

            // Listeners are notified only after Init has placed the card in its column.
            CardSpawnedEvent?.Invoke(localCard);
        }
        #endregion
        #region EVENTS
        /// <summary>
        /// Restores the four-tick opening pause for the new minigame.
        /// </summary>
        private void MinigameManager_MinigameStarted() {
            m_TickID = 0;
            m_Countdown = 4;
        }

        /// <summary>
        /// Blocks are cleared so owners left over from the ended minigame cannot suppress spawns in
        /// the next one.
        /// </summary>
        private void MinigameManager_MinigameEnding() {
            foreach(MinigameCard card in GetSpawnedCards()) {
                card.Ref()?.Disappear(true);
            }
            m_JalnenorCardSpawnBlocks.Clear();
            m_MonsterCardSpawnBlocks.Clear();

            m_CurrentAttack = null;
            m_AttackPatternID = -1;
            m_PatternRow = -1;
        }

        private void CardsEventsManager_Aard(int columnID, int level) {
            // Guarantees at least one more tick without spawning, and leaves a longer pending
            // pause untouched.
            m_Countdown = Mathf.Max(m_Countdown, 1);
        }
        #endregion
    }
}
