/*
 * Holds the persistent progress of a game session: the active reign, legacies, per-node lock
 * counters and visited flags, deed states and ratings, deaths, combat results, onboarding flags,
 * effect flags, thirteen integer buckets and song puzzle state. It saves and loads this state as
 * JsonData. The constructor and both reset methods allocate each array at a size taken from
 * ReignsConstants or from the number of names in an enum. Later code indexes these arrays by node
 * id or by enum ordinal. Copy builds a reset instance and then calls Override to fill it from
 * another state, which shares the node-lock and visited arrays but copies most other containers.
 * Serialise and Deserialise use matching keys, and Deserialise ends by resizing arrays to the
 * current sizes so older saves still load.
 */
using MonsterLove.StateMachine;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Scaffold;
using Hash128 = System.Int32;

namespace Fentafen.Reigns.Jalnenor {
    /// <summary>
    /// A mutable state object whose public array and list properties return the internal containers
    /// themselves, so callers read and write progress in place rather than through copies.
    /// </summary>
    public class GameState
    {
        // serialisable data members
        private ReignState m_ActiveReign;
        /// <summary>
        /// An ordered list of legacies. CurrentLegacy treats the last element as current, and
        /// LastPopulatedLegacy searches from the end.
        /// </summary>
        private List<Legacy> m_ReignLegacies;
        /// <summary>
        /// One entry per node id. 0 means unlocked, and a positive value is a turn countdown that
        /// TickNodeLocks lowers by one. Negative values are left alone by TickNodeLocks, and the
        /// markers -10 and -2 are cleared by their own unlock methods. Any nonzero value counts as
        /// locked.
        /// </summary>
        private int[] m_NodeLocks; // both frequently accessed => arrays are faster
        private bool[] m_VisitedNodesIds; // both frequently accessed => arrays are faster
        /// <summary>
        /// Per-deed state indexed by ObjectiveType ordinal. SetObjectiveCompleted writes 2, and
        /// DebugUnlockAllDeeds writes 1.
        /// </summary>
        private int[] m_ObjectivesState; // both frequently accessed => arrays are faster
        /// <summary>
        /// Per-deed star rating indexed by ObjectiveType ordinal. DebugMaxRatingAllDeeds sets each
        /// entry to 3.
        /// </summary>
        private int[] m_ObjectiveRatings; // both frequently accessed => arrays are faster
        /// <summary>
        /// Indexed by DeathType ordinal.
        /// </summary>
        private bool[] m_DeathsMet; // both frequently accessed => arrays are faster
        /// <summary>
        /// Both combat arrays are indexed by BearerType ordinal.
        /// </summary>
        private bool[] m_CombatEncounters; //both frequently accessed => arrays are faster
        private bool[] m_CombatWins; //both frequently accessed => arrays are faster
        private bool m_CombatTutorialCompleted;
        private int m_CombatTotalWins;
        /// <summary>
        /// Starts empty, and Deserialise always resizes it back to zero length, so it holds no
        /// entries after a reset or a load.
        /// </summary>
        private bool[] m_ActiveEffects = new bool[] { }; // both frequently accessed => arrays are faster
        /// <summary>
        /// Flags indexed by ObjectiveType ordinal. ActiveDeedIDs yields the indices that are true.
        /// </summary>
        private bool[] m_ActiveDeedEffects = new bool[Enum.GetNames(typeof(ObjectiveType)).Length]; // both frequently accessed => arrays are faster

        /// <summary>
        /// Onboarding flags. Both resets clear them, and they round-trip through Serialise and
        /// Deserialise under keys of the same names.
        /// </summary>
        private bool m_Onboarding_FirstThreeStarDeed = false;
        private bool m_Onboarding_FirstActiveDeedRun = false;

        private bool m_Onboarding_SongPuzzlesAvailable = false;
        private bool m_Onboarding_FirstSongPuzzleTutorial = false;
        private bool m_Onboarding_FirstSongPuzzleCompletion = false;

        /// <summary>
        /// Both resets replace this with a fresh instance. It can become null after Deserialise,
        /// and Serialise allows for that.
        /// </summary>
        private ViewSnapshot m_Snapshot = new ViewSnapshot();

        /// <summary>
        /// Thirteen independent integer lists, saved under keys Bucket0 to Bucket12. Override
        /// copies them into new lists, so a copy never shares them with its source.
        /// </summary>
        private List<int> m_Bucket0 = new List<int>();
        private List<int> m_Bucket1 = new List<int>();
        private List<int> m_Bucket2 = new List<int>();
        private List<int> m_Bucket3 = new List<int>();
        private List<int> m_Bucket4 = new List<int>();
        private List<int> m_Bucket5 = new List<int>();
        private List<int> m_Bucket6 = new List<int>();
        private List<int> m_Bucket7 = new List<int>();
        private List<int> m_Bucket8 = new List<int>();
        private List<int> m_Bucket9 = new List<int>();
        private List<int> m_Bucket10 = new List<int>();
        private List<int> m_Bucket11 = new List<int>();
        private List<int> m_Bucket12 = new List<int>();


        /// <summary>
        /// Both song puzzle arrays are sized by ReignsConstants.songPuzzleCount and saved together
        /// under one SongPuzzles entry.
        /// </summary>
        private int[] m_SongPuzzleState;
        private int[] m_SongPuzzleLockState;
        private SongPuzzleType m_SongPuzzleType;
        private int m_SongPuzzleStep;
        private EndingType m_CurrentEnding;
        // serialisable data members


        public GameState()
        {
            // Allocates each container at its proper size. Copy depends on this because Override
            // copies into these arrays rather than replacing them.
            ResetProgress();
        }


        public ReignState ActiveReign
        {
            get { return m_ActiveReign; }
            set { m_ActiveReign = value; }
        }


        public List<Legacy> ReignLegacies
        {
            get { return m_ReignLegacies; }
        }


        public Legacy CurrentLegacy
        {
            get
            {
                // Lazily ensures at least one legacy exists. Reading this property can therefore
                // add an empty Legacy, and from then on HasProgress returns true.
                if ((m_ReignLegacies == null) ||
                    (m_ReignLegacies.Count == 0))
                {
                    m_ReignLegacies = new List<Legacy>(16) { new Legacy() };
                }

                // The newest legacy is the last one appended.
                return m_ReignLegacies[m_ReignLegacies.Count - 1];
            }
        }


        public Legacy LastPopulatedLegacy
        {
            get
            {
                // Searches from the end for the most recent populated legacy. When none is
                // populated, FindLast returns the default value of Legacy.
                return m_ReignLegacies.FindLast(ele => ele.IsPopulated);
            }
        }
        /// <summary>
        /// Returns true if the current ActiveReign has visited any nodes
        /// </summary>
        public bool HasProgress
        {
            get
            {
                // Any stored legacy counts as progress, whatever the state of the active reign.
                if (m_ReignLegacies.Count > 0)
                {
                    return true;
                }
                if (m_ActiveReign == null)
                {
                    return false;
                }
                // Otherwise, progress means the active reign's node path has at least one entry.
                return m_ActiveReign.NodePath.Count > 0;
            }
        }


        /// <summary>
        /// Both properties return the live arrays, which Override shares between instances, so
        /// writes through them also show up in copies.
        /// </summary>
        public int[] NodeLocks { get { return m_NodeLocks; } }
        public bool[] VisitedNodesIds { get { return m_VisitedNodesIds; } }


        /// <summary>
        /// Objective states defines whether deeds are LOCKED, UNLOCKED, COMPLETE
        /// </summary>
        public int[] ObjectivesState { get { return m_ObjectivesState; } }
        /// <summary>
        /// Gets and sets the deed ratings (ie 1, 2, 3 stars)
        /// </summary>
        public int[] ObjectiveRatings { get { return m_ObjectiveRatings; } }
        public bool[] DeathsMet { get { return m_DeathsMet; } }


        public bool[] CombatEncounters { get { return m_CombatEncounters; } }
        public bool[] CombatWins { get { return m_CombatWins; } }
        /// <summary>
        /// Unlike the combat arrays, this counter is kept by ResetProgressAfterEnding.
        /// </summary>
        public int CombatTotalWins { get { return m_CombatTotalWins; } set { m_CombatTotalWins = value; } }
        public bool CombatTutorialCompleted { get { return m_CombatTutorialCompleted; } set { m_CombatTutorialCompleted = value; } }

        public bool OnboardingFirstThreeStarDeed { get { return m_Onboarding_FirstThreeStarDeed; } set { m_Onboarding_FirstThreeStarDeed = value; } }
        public bool OnboardingFirstActiveDeedRun { get { return m_Onboarding_FirstActiveDeedRun; } set { m_Onboarding_FirstActiveDeedRun = value; } }

        public bool OnboardingSongPuzzlesAvailable { get { return m_Onboarding_SongPuzzlesAvailable; } set { m_Onboarding_SongPuzzlesAvailable = value; } }
        public bool OnboardingFirstSongPuzzleTutorial { get { return m_Onboarding_FirstSongPuzzleTutorial; } set { m_Onboarding_FirstSongPuzzleTutorial = value; } }
        public bool OnboardingFirstSongPuzzleCompletion { get { return m_Onboarding_FirstSongPuzzleCompletion; } set { m_Onboarding_FirstSongPuzzleCompletion = value; } }


        public bool[] ActiveEffects { get { return m_ActiveEffects; } }
        public bool[] ActiveDeedEffects { get { return m_ActiveDeedEffects; } set { m_ActiveDeedEffects = value; } }
        /// <summary>
        /// A lazy iterator over the deed ids whose flag is set: for flags [false, true, false,
        /// true] it yields 1 and then 3. It reads m_ActiveDeedEffects only when enumerated, so
        /// enumerating after the setter has replaced the array yields from the new array.
        /// </summary>
        public IEnumerable<int> ActiveDeedIDs
        {
            get
            {
                for (int deedID = 0; deedID < m_ActiveDeedEffects.Length; ++deedID)
                {
                    if (m_ActiveDeedEffects[deedID])
                    {
                        yield return deedID;
                    }
                }
            }
        }


        public ViewSnapshot Snapshot
        {
            get { return m_Snapshot; }
            set { m_Snapshot = value; }
        }


        /// <summary>
        /// Each property hands out the live list. Deserialise and both resets replace these lists,
        /// so any list reference taken before those calls no longer reflects the state.
        /// </summary>
        public List<int> Bucket0 { get { return m_Bucket0; } }
        public List<int> Bucket1 { get { return m_Bucket1; } }
        public List<int> Bucket2 { get { return m_Bucket2; } }
        public List<int> Bucket3 { get { return m_Bucket3; } }
        public List<int> Bucket4 { get { return m_Bucket4; } }
        public List<int> Bucket5 { get { return m_Bucket5; } }
        public List<int> Bucket6 { get { return m_Bucket6; } }
        public List<int> Bucket7 { get { return m_Bucket7; } }
        public List<int> Bucket8 { get { return m_Bucket8; } }
        public List<int> Bucket9 { get { return m_Bucket9; } }
        public List<int> Bucket10 { get { return m_Bucket10; } }
        public List<int> Bucket11 { get { return m_Bucket11; } }
        public List<int> Bucket12 { get { return m_Bucket12; } }


        public int[] SongPuzzleState { get { return m_SongPuzzleState; } }
        public int[] SongPuzzleLockState { get { return m_SongPuzzleLockState; } }
        public SongPuzzleType CurrentSongPuzzle { get { return m_SongPuzzleType; } set { m_SongPuzzleType = value; } }
        public int SongPuzzleStep { get { return m_SongPuzzleStep; } set { m_SongPuzzleStep = value; } }
        public EndingType CurrentEnding { get { return m_CurrentEnding; } set { m_CurrentEnding = value; } }
        /// <summary>
        /// Returns the state to a first-launch baseline by allocating fresh containers at the sizes
        /// from ReignsConstants and the enum name counts. Fresh arrays start at 0 or false, which
        /// leaves every node unlocked and unvisited and every deed at state 0.
        /// </summary>
        public void ResetProgress()
        {
            m_ActiveReign = new ReignState();
            m_ReignLegacies = new List<Legacy>(16);
            m_NodeLocks = new int[ReignsConstants.nodeCount];
            m_VisitedNodesIds = new bool[ReignsConstants.nodeCount];
            m_ObjectivesState = new int[Enum.GetNames(typeof(ObjectiveType)).Length];
            m_ObjectiveRatings = new int[Enum.GetNames(typeof(ObjectiveType)).Length];

            m_DeathsMet = new bool[Enum.GetNames(typeof(DeathType)).Length];
            m_CombatEncounters = new bool[Enum.GetNames(typeof(BearerType)).Length];
            m_CombatWins = new bool[Enum.GetNames(typeof(BearerType)).Length];
            m_CombatTutorialCompleted = false;
            m_Onboarding_FirstThreeStarDeed = false;
            m_Onboarding_FirstActiveDeedRun = false;


            m_Onboarding_SongPuzzlesAvailable = false;
            m_Onboarding_FirstSongPuzzleTutorial = false;
            m_Onboarding_FirstSongPuzzleCompletion = false;

            m_ActiveEffects = new bool[] { };
            m_ActiveDeedEffects = new bool[Enum.GetNames(typeof(ObjectiveType)).Length];
            m_Snapshot = new ViewSnapshot();

            m_Bucket0 = new List<int>();
            m_Bucket1 = new List<int>();
            m_Bucket2 = new List<int>();
            m_Bucket3 = new List<int>();
            m_Bucket4 = new List<int>();
            m_Bucket5 = new List<int>();
            m_Bucket6 = new List<int>();
            m_Bucket7 = new List<int>();
            m_Bucket8 = new List<int>();
            m_Bucket9 = new List<int>();
            m_Bucket10 = new List<int>();
            m_Bucket11 = new List<int>();
            m_Bucket12 = new List<int>();

            m_SongPuzzleState = new int[ReignsConstants.songPuzzleCount];
            m_SongPuzzleLockState = new int[ReignsConstants.songPuzzleCount];
            m_SongPuzzleType = SongPuzzleType.none;
            m_SongPuzzleStep = 0;
            m_CurrentEnding = EndingType.None;
        }


        /// <summary>
        /// Clears run progress after an ending, as ResetProgress does, but leaves m_DeathsMet,
        /// m_CombatWins and m_CombatTotalWins untouched. As a result, deaths met and combat wins
        /// carry over into the next playthrough.
        /// </summary>
        public void ResetProgressAfterEnding()
        {
            m_ActiveReign = new ReignState();
            m_ReignLegacies = new List<Legacy>(16);
            m_NodeLocks = new int[ReignsConstants.nodeCount];
            m_VisitedNodesIds = new bool[ReignsConstants.nodeCount];
            m_ObjectivesState = new int[Enum.GetNames(typeof(ObjectiveType)).Length];
            m_ObjectiveRatings = new int[Enum.GetNames(typeof(ObjectiveType)).Length];
            m_CombatEncounters = new bool[Enum.GetNames(typeof(BearerType)).Length]; // must be set to zero, otherwise minigame node will lock then

            m_CombatTutorialCompleted = false;

            m_Onboarding_FirstThreeStarDeed = false;
            m_Onboarding_FirstActiveDeedRun = false;


            m_Onboarding_SongPuzzlesAvailable = false;
            m_Onboarding_FirstSongPuzzleTutorial = false;
            m_Onboarding_FirstSongPuzzleCompletion = false;

            m_ActiveEffects = new bool[] { };
            m_ActiveDeedEffects = new bool[Enum.GetNames(typeof(ObjectiveType)).Length];
            m_Snapshot = new ViewSnapshot();

            m_Bucket0 = new List<int>();
            m_Bucket1 = new List<int>();
            m_Bucket2 = new List<int>();
            m_Bucket3 = new List<int>();
            m_Bucket4 = new List<int>();
            m_Bucket5 = new List<int>();
            m_Bucket6 = new List<int>();
            m_Bucket7 = new List<int>();
            m_Bucket8 = new List<int>();
            m_Bucket9 = new List<int>();
            m_Bucket10 = new List<int>();
            m_Bucket11 = new List<int>();
            m_Bucket12 = new List<int>();

            m_SongPuzzleState = new int[ReignsConstants.songPuzzleCount];
            m_SongPuzzleLockState = new int[ReignsConstants.songPuzzleCount];
            m_SongPuzzleType = SongPuzzleType.none;
            m_SongPuzzleStep = 0;
            m_CurrentEnding = EndingType.None;
        }


        /// <summary>
        /// Builds a fully reset instance first, so every array that Override copies into already
        /// exists at the right size. withoutContextHistory is passed through to the ReignState
        /// copy.
        /// </summary>
        public GameState Copy(bool withoutContextHistory = false)
        {
            var result = new GameState();

            result.Override(this, withoutContextHistory);

            return result;
        }


        /// <summary>
        /// Makes this instance mirror other. Array.Copy writes into this instance's existing
        /// arrays, so each must be at least as long as the matching array in other; the sizes set
        /// by ResetProgress and by the resize step in Deserialise keep them equal. m_Snapshot is
        /// not copied, so this instance keeps its own snapshot.
        /// </summary>
        public void Override(GameState other, bool withoutContextHistory = false)
        {
            // these have to just be references for the large arrays as they are read/write all the time, so copying them in-situ like below is a crazy amount of writes
            // instead the data has just been changed to have minimal write access, so this is now safe
            m_VisitedNodesIds = other.m_VisitedNodesIds;
            // From here on, TickNodeLocks or any lock or visit change on either instance is seen
            // by both, because both hold the same two arrays.
            m_NodeLocks = other.m_NodeLocks;

            // Deed, death and combat arrays are copied by value into this instance's own arrays,
            // so later writes on either side stay separate.
            Array.Copy(other.m_ObjectivesState, m_ObjectivesState, other.m_ObjectivesState.Length);
            Array.Copy(other.m_ObjectiveRatings, m_ObjectiveRatings, other.m_ObjectiveRatings.Length);

            Array.Copy(other.m_DeathsMet, m_DeathsMet, other.m_DeathsMet.Length);
            Array.Copy(other.m_CombatEncounters, m_CombatEncounters, other.m_CombatEncounters.Length);
            Array.Copy(other.m_CombatWins, m_CombatWins, other.m_CombatWins.Length);
            m_CombatTotalWins = other.m_CombatTotalWins;

            // The active reign goes through ReignState's copy constructor, which receives the
            // withoutContextHistory flag.
            m_ActiveReign = new ReignState(other.m_ActiveReign, withoutContextHistory);
            // A new list holding the same elements, so adding or removing legacies on one instance
            // doesn't change the other's list.
            m_ReignLegacies = new List<Legacy>(other.m_ReignLegacies);

            Array.Copy(other.m_ActiveEffects, m_ActiveEffects, other.m_ActiveEffects.Length);
            Array.Copy(other.m_ActiveDeedEffects, m_ActiveDeedEffects, other.m_ActiveDeedEffects.Length);

            // Each bucket gets a new list, so later adds on either side stay separate.
            m_Bucket0 = new List<int>(other.m_Bucket0);
            m_Bucket1 = new List<int>(other.m_Bucket1);
            m_Bucket2 = new List<int>(other.m_Bucket2);
            m_Bucket3 = new List<int>(other.m_Bucket3);
            m_Bucket4 = new List<int>(other.m_Bucket4);
            m_Bucket5 = new List<int>(other.m_Bucket5);
            m_Bucket6 = new List<int>(other.m_Bucket6);
            m_Bucket7 = new List<int>(other.m_Bucket7);
            m_Bucket8 = new List<int>(other.m_Bucket8);
            m_Bucket9 = new List<int>(other.m_Bucket9);
            m_Bucket10 = new List<int>(other.m_Bucket10);
            m_Bucket11 = new List<int>(other.m_Bucket11);
            m_Bucket12 = new List<int>(other.m_Bucket12);

            Array.Copy(other.m_SongPuzzleState, m_SongPuzzleState, other.m_SongPuzzleState.Length);
            Array.Copy(other.m_SongPuzzleLockState, m_SongPuzzleLockState, other.m_SongPuzzleLockState.Length);
            m_SongPuzzleType = other.m_SongPuzzleType;
            m_SongPuzzleStep = other.m_SongPuzzleStep;

            m_CurrentEnding = other.m_CurrentEnding;
            m_CombatTutorialCompleted = other.m_CombatTutorialCompleted;

            m_Onboarding_FirstThreeStarDeed = other.m_Onboarding_FirstThreeStarDeed;
            m_Onboarding_FirstActiveDeedRun = other.m_Onboarding_FirstActiveDeedRun;


            m_Onboarding_SongPuzzlesAvailable = other.m_Onboarding_SongPuzzlesAvailable;
            m_Onboarding_FirstSongPuzzleTutorial = other.m_Onboarding_FirstSongPuzzleTutorial;
            m_Onboarding_FirstSongPuzzleCompletion = other.m_Onboarding_FirstSongPuzzleCompletion;
        }
        /// <summary>
        /// Advances each timed lock by one turn: 3 becomes 2, and 1 becomes 0, which unlocks the
        /// node. Zero and negative markers such as -1, -2 and -10 are skipped, so they stay until
        /// something clears them.
        /// </summary>
        public void TickNodeLocks()
        {
            for (int i = 0; i < m_NodeLocks.Length; ++i)
            {
                if (m_NodeLocks[i] >= 1)
                {
                    --m_NodeLocks[i];
                }
            }
        }
        /// <summary>
        /// Stores any nonzero lockTurn as given, either a positive countdown or a negative marker.
        /// A lockTurn of 0 is ignored, so this method can't unlock a node. nodeID must be an index
        /// below the array length.
        /// </summary>
        public void LockNode(Hash128 nodeID, int lockTurn)
        {
            if (lockTurn == 0)
            {
                return;
            }
            m_NodeLocks[nodeID] = lockTurn;
        }
        /// <summary>
        /// Returns the raw lock value, the same as GetLockTurn.
        /// </summary>
        public Hash128 NodeUnlockTurn(Hash128 id)
        {
            return m_NodeLocks[id];
        }
        public void UnlockNode(Hash128 id)
        {
            m_NodeLocks[id] = 0;
        }
        /// <summary>
        /// True for any nonzero value, so negative markers count as locked just like pending
        /// countdowns.
        /// </summary>
        public bool IsNodeLocked(Hash128 id)
        {
            return m_NodeLocks[id] != 0;
        }
        public int GetLockTurn(Hash128 id)
        {
            return m_NodeLocks[id];
        }
        /// <summary>
        /// Clears countdowns (values above -1, which includes zeros rewritten to zero) and the -10
        /// marker, while keeping -1, -2 and other negatives. Example: locks [3, -1, -10, -2, 0]
        /// become [0, -1, 0, -2, 0].
        /// </summary>
        public void UnlockAllNonDeletedNodes()
        {
            for (int id = 0; id < m_NodeLocks.Length; ++id)
            {
                if (m_NodeLocks[id] > -1 || m_NodeLocks[id] == -10)
                {
                    m_NodeLocks[id] = 0;
                }
            }
        }
        /// <summary>
        /// Clears only the -10 marker, with the same effect as UnlockReignBasedNodeLocks.
        /// </summary>
        public void UnlockAllReignLockedNodes()
        {
            for (int id = 0; id < m_NodeLocks.Length; ++id)
            {
                if (m_NodeLocks[id] == -10)
                    m_NodeLocks[id] = 0;
            }
        }
        /// <summary>
        /// Given the current active reign, unlocks the preset closest to trigger
        /// number > 0
        /// </summary>
        public void UnlockClosestNonDeletedNode()
        {
            // Only positive countdowns are candidates; markers and unlocked nodes are ignored.
            // With no countdowns, nothing changes.
            var timedLocks = Array.FindAll<Hash128>(m_NodeLocks, ele => ele > 0);
            if (timedLocks.Length == 0) return;
            // IndexOf finds the first node holding the smallest countdown, so on a tie only the
            // lowest id unlocks. Example: [0, 5, 2, -1, 2] gives a minimum of 2 and clears index
            // 2, leaving index 4 at 2.
            var id = Array.IndexOf(m_NodeLocks, timedLocks.Min());
            this.UnlockNode(id);
        }
        /// <summary>
        /// Unlocks all reign based node locks = -10
        /// </summary>
        public void UnlockReignBasedNodeLocks()
        {
            for (int nodeID = 0; nodeID < m_NodeLocks.Length; ++nodeID)
            {
                if (m_NodeLocks[nodeID] == -10)
                {
                    m_NodeLocks[nodeID] = 0;
                }
            }
        }
        /// <summary>
        /// Unlocks all next run node locks = -2
        /// </summary>
        public void UnlockNextRunBasedNodeLocks()
        {
            // Clears only the -2 marker. Countdowns and other negatives are untouched.
            for (int nodeID = 0; nodeID < m_NodeLocks.Length; ++nodeID)
            {
                if (m_NodeLocks[nodeID] == -2)
                {
                    m_NodeLocks[nodeID] = 0;
                }
            }
        }
        /// <summary>
        /// Records the deed both in the persistent state array (value 2) and in the active reign's
        /// ObjectivesComplete. objectiveID must be a valid ObjectiveType ordinal.
        /// </summary>
        public void SetObjectiveCompleted(int objectiveID)
        {
            m_ObjectivesState[objectiveID] = 2;
            m_ActiveReign.ObjectivesComplete[objectiveID] = true;
        }

        /// <summary>
        /// Writes each field under a fixed key. These keys form the save format, and Deserialise
        /// reads the same names, so renaming one on either side stops saved data from loading that
        /// value. Flag arrays for deaths, bearers, effects and deeds go through SerialisationUtil
        /// and are written with WriteEnumArray rather than as raw bools.
        /// </summary>
        public JsonData Serialise()
        {
            var data = new JsonData();

            // persist the current reign state
            data.WriteData("Reign", m_ActiveReign.Serialise());
            //save legacies
            data.WriteDataArray("Legacies", m_ReignLegacies.Select(l => l.Serialise()));

            // persist data containers
            data.WriteIntArray("NodeLocks", m_NodeLocks);
            data.WriteBoolArray("VisitedNodeIDs", m_VisitedNodesIds);
            // can just store enumerated data now, no more serialisation messiness
            data.WriteData("Objectives", SerialisationUtil.Objectives_IntArrayToData(m_ObjectivesState));
            data.WriteData("ObjectiveRatings", SerialisationUtil.Objectives_IntArrayToData(m_ObjectiveRatings));
            data.WriteEnumArray("DeathsMet", SerialisationUtil.Deaths_BoolArrayToEnumArray(m_DeathsMet));
            data.WriteEnumArray("CombatEncounters", SerialisationUtil.Bearers_BoolArrayToEnumArray(m_CombatEncounters));
            data.WriteEnumArray("CombatWins", SerialisationUtil.Bearers_BoolArrayToEnumArray(m_CombatWins));
            data.WriteInt("CombatTotalWins", m_CombatTotalWins);
            // The combat tutorial flag is stored under the key MinigameTutorialCompleted, which
            // Deserialise also uses.
            data.WriteBool("MinigameTutorialCompleted", m_CombatTutorialCompleted);
            data.WriteBool("OnboardingFirstThreeStarDeed", m_Onboarding_FirstThreeStarDeed);
            data.WriteBool("OnboardingFirstActiveDeedRun", m_Onboarding_FirstActiveDeedRun);
            data.WriteBool("OnboardingSongPuzzlesAvailable", m_Onboarding_SongPuzzlesAvailable);
            data.WriteBool("OnboardingFirstSongPuzzleTutorial", m_Onboarding_FirstSongPuzzleTutorial);
            data.WriteBool("OnboardingFirstSongPuzzleCompletion", m_Onboarding_FirstSongPuzzleCompletion);
            data.WriteEnumArray("ActiveEffects", SerialisationUtil.Effects_BoolArrayToEnumArray(m_ActiveEffects));
            data.WriteEnumArray("ActiveDeedEffects", SerialisationUtil.Objectives_BoolArrayToEnumArray(m_ActiveDeedEffects));
            
            // The snapshot is optional in the save, matching Deserialise, which can leave it null.
            if (m_Snapshot != null)
            {
                data.WriteData("ViewSnapshot", m_Snapshot.Serialise());
            }

            data.WriteIntArray("Bucket0", m_Bucket0);
            data.WriteIntArray("Bucket1", m_Bucket1);
            data.WriteIntArray("Bucket2", m_Bucket2);
            data.WriteIntArray("Bucket3", m_Bucket3);
            data.WriteIntArray("Bucket4", m_Bucket4);
            data.WriteIntArray("Bucket5", m_Bucket5);
            data.WriteIntArray("Bucket6", m_Bucket6);
            data.WriteIntArray("Bucket7", m_Bucket7);
            data.WriteIntArray("Bucket8", m_Bucket8);
            data.WriteIntArray("Bucket9", m_Bucket9);
            data.WriteIntArray("Bucket10", m_Bucket10);
            data.WriteIntArray("Bucket11", m_Bucket11);
            data.WriteIntArray("Bucket12", m_Bucket12);

            // Both song puzzle arrays go into a single entry, which SongPuzzles_DataToIntArrays
            // splits again on load.
            data.WriteData("SongPuzzles", SerialisationUtil.SongPuzzles_IntArraysToData(m_SongPuzzleState, m_SongPuzzleLockState));
            data.WriteEnum("SongPuzzleType", m_SongPuzzleType);
            data.WriteInt("SongPuzzleStep", m_SongPuzzleStep);
            data.WriteEnum("CurrentEnding", m_CurrentEnding);

            return data;
        }


        /// <summary>
        /// Loads fields from data into this instance and returns true only when every counted read
        /// succeeded. Each result is combined with &amp;=, so a failed read doesn't stop later
        /// reads; the load carries on, and the caller sees false. Arrays read by ref or through
        /// SerialisationUtil are filled in place, so this method expects arrays already allocated
        /// by the constructor or a reset.
        /// </summary>
        public bool Deserialise(JsonData data)
        {
            bool result = true;
            JsonData readContainer;

            result &= data.TryReadData("Reign", out readContainer);
            // A fresh ReignState is built even when the Reign entry is missing, and readContainer
            // is handed to it either way.
            m_ActiveReign = new ReignState();
            m_ActiveReign.Deserialise(readContainer);
            JsonData[] readLegacies;
            result &= data.TryReadDataArray("Legacies", out readLegacies);
            // Legacies are read only if every earlier read succeeded. They are appended to the
            // existing list, so loading into a state that already has legacies adds to them.
            if (result && readLegacies != null)
            {
                foreach (var legacyData in readLegacies)
                {
                    var legacy = new Legacy();
                    result &= legacy.Deserialise(legacyData);
                    m_ReignLegacies.Add(legacy);
                }
            }
            int[] readKeys;
            string[] readValues;

            // Only the success of these two reads is used, feeding result, so a save without these
            // entries makes the method return false.
            result &= data.TryReadIntArray("GeneratedNamesKeys", out readKeys);
            result &= data.TryReadStringArray("GeneratedNamesValues", out readValues);

            // load the actual data containers
            result &= data.TryReadIntArray("NodeLocks", out m_NodeLocks); //this is allocated
            result &= data.TryReadBoolArray("VisitedNodeIDs", ref m_VisitedNodesIds); //this is already allocated
            result &= SerialisationUtil.Objectives_DataToIntArray(data.ReadData("Objectives"), m_ObjectivesState);
            result &= SerialisationUtil.Objectives_DataToIntArray(data.ReadData("ObjectiveRatings"), m_ObjectiveRatings);
            result &= SerialisationUtil.Deaths_EnumArrayToBoolArray(data.ReadEnumArray<DeathType>("DeathsMet"), m_DeathsMet);
            result &= SerialisationUtil.Bearers_EnumArrayToToBoolArray(data.ReadEnumArray<BearerType>("CombatEncounters"), m_CombatEncounters);
            result &= SerialisationUtil.Bearers_EnumArrayToToBoolArray(data.ReadEnumArray<BearerType>("CombatWins"), m_CombatWins);
            result &= data.TryReadInt("CombatTotalWins", ref m_CombatTotalWins);
            result &= data.TryReadBool("MinigameTutorialCompleted", ref m_CombatTutorialCompleted);
            result &= data.TryReadBool("OnboardingFirstThreeStarDeed", ref m_Onboarding_FirstThreeStarDeed);
            result &= data.TryReadBool("OnboardingFirstActiveDeedRun", ref m_Onboarding_FirstActiveDeedRun);
            result &= data.TryReadBool("OnboardingSongPuzzlesAvailable", ref m_Onboarding_SongPuzzlesAvailable);
            result &= data.TryReadBool("OnboardingFirstSongPuzzleTutorial", ref m_Onboarding_FirstSongPuzzleTutorial);
            result &= data.TryReadBool("OnboardingFirstSongPuzzleCompletion", ref m_Onboarding_FirstSongPuzzleCompletion);
            result &= SerialisationUtil.Effects_EnumArrayToBoolArray(data.ReadEnumArray<EffectType>("ActiveEffects"), m_ActiveEffects);
            result &= SerialisationUtil.Objectives_EnumArrayToBoolArray(data.ReadEnumArray<ObjectiveType>("ActiveDeedEffects"), m_ActiveDeedEffects);

            // The snapshot is optional: when its entry is missing, the snapshot stays null, and
            // its absence doesn't change result.
            m_Snapshot = null;
            if (data.TryReadData("ViewSnapshot", out readContainer))
            {
                m_Snapshot = new ViewSnapshot();
                m_Snapshot.Deserialise(readContainer);
            }

            int[] loadedBucket;
            // Each bucket list is rebuilt from the loaded array and replaces the previous list.
            result &= data.TryReadIntArray("Bucket0", out loadedBucket);
            m_Bucket0 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket1", out loadedBucket);
            m_Bucket1 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket2", out loadedBucket);
            m_Bucket2 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket3", out loadedBucket);
            m_Bucket3 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket4", out loadedBucket);
            m_Bucket4 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket5", out loadedBucket);
            m_Bucket5 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket6", out loadedBucket);
            m_Bucket6 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket7", out loadedBucket);
            m_Bucket7 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket8", out loadedBucket);
            m_Bucket8 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket9", out loadedBucket);
            m_Bucket9 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket10", out loadedBucket);
            m_Bucket10 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket11", out loadedBucket);
            m_Bucket11 = loadedBucket.ToList();
            result &= data.TryReadIntArray("Bucket12", out loadedBucket);
            m_Bucket12 = loadedBucket.ToList();

            result &= SerialisationUtil.SongPuzzles_DataToIntArrays(data.ReadData("SongPuzzles"), m_SongPuzzleState, m_SongPuzzleLockState);
            result &= data.TryReadEnum("SongPuzzleType", ref m_SongPuzzleType);
            result &= data.TryReadInt("SongPuzzleStep", ref m_SongPuzzleStep);
            result &= data.TryReadEnum("CurrentEnding", ref m_CurrentEnding);

            //backwards compatibility
            //if any of the containers are wrong size, resize and allow the load to carry on...
            Array.Resize(ref m_NodeLocks, ReignsConstants.nodeCount);
            Array.Resize(ref m_VisitedNodesIds, ReignsConstants.nodeCount);
            Array.Resize(ref m_ObjectivesState, Enum.GetNames(typeof(ObjectiveType)).Length);
            Array.Resize(ref m_ObjectiveRatings, Enum.GetNames(typeof(ObjectiveType)).Length);
            Array.Resize(ref m_DeathsMet, Enum.GetNames(typeof(DeathType)).Length);
            Array.Resize(ref m_CombatEncounters, Enum.GetNames(typeof(BearerType)).Length);
            Array.Resize(ref m_CombatWins, Enum.GetNames(typeof(BearerType)).Length);
            // m_ActiveEffects is always set to zero length, dropping anything read above. This
            // keeps its length equal to a fresh instance's, which Override's Array.Copy needs.
            Array.Resize(ref m_ActiveEffects, 0);
            Array.Resize(ref m_ActiveDeedEffects, Enum.GetNames(typeof(ObjectiveType)).Length);
            Array.Resize(ref m_SongPuzzleState, ReignsConstants.songPuzzleCount);
            Array.Resize(ref m_SongPuzzleLockState, ReignsConstants.songPuzzleCount);

            return result;
        }


        /// <summary>
        /// Sets each deed state to 1, overwriting completed deeds (state 2) as well.
        /// </summary>
        public void DebugUnlockAllDeeds()
        {
            for (int i = 0; i < m_ObjectivesState.Length; ++i)
            {
                m_ObjectivesState[i] = 1;
            }
        }


        /// <summary>
        /// Gives each deed a rating of 3, the top value named in the ObjectiveRatings summary.
        /// </summary>
        public void DebugMaxRatingAllDeeds()
        {
            for (int i = 0; i < m_ObjectiveRatings.Length; ++i)
            {
                m_ObjectiveRatings[i] = 3;
            }
        }


        /// <summary>
        /// Marks each DeathType as met.
        /// </summary>
        public void DebugUnlockAllDeaths()
        {
            for (int i = 0; i < m_DeathsMet.Length; ++i)
            {
                m_DeathsMet[i] = true;
            }
        }

    }
}
