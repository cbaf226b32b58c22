/*
 * Wraps the save-slot service for the game. It opens, closes, creates and deletes slots, reads
 * per-slot info, and loads or saves the game state as one JSON file in the open slot. It also
 * keeps global metadata holding the high scores: loaded in Start, pushed into the high score
 * manager, and written back whenever that manager reports a change. Awake registers the component
 * as a service before Start wires the events, and OnDestroy reverses both. Slot creation and
 * deletion are re-raised as SlotsChanged.
 */
using Scaffold;
using Scaffold.SaveSlots;

using System;
using System.Linq;

using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class SavesManager : MonoBehaviour
    {
        public struct GlobalMetadata
        {
            public HighScoreManager.ScoreInfo[] HighScores;
        }

        public struct SlotInfo
        {
            public int SlotID;
            public bool IsEmpty;
            public DateTime Timestamp;
            public SlotMetadata Metadata;
        }

        public struct SlotMetadata
        {
            public int Level;
            public int Reputation;
        }

        protected void Start()
        {
            LoadGlobalMetadata();

            // High scores are handed over only after global metadata is loaded, so the manager
            // starts from the saved list.
            m_HighScoreManager.Ref?.SetHighScores(m_GlobalMetadata.HighScores);

            m_SaveSlotsManager.Ref.SlotCreated += SaveSlotsManager_SlotCreated;
            m_SaveSlotsManager.Ref.SlotDeleted += SaveSlotsManager_SlotDeleted;
            
            if(m_HighScoreManager.Ref != null)
            {
                m_HighScoreManager.Ref.Changed += HighScoreManager_Changed;
            }
        }

        protected void Awake()
        {
            Services.Register(this);
        }


        protected void OnDestroy()
        {
            Services.Unregister(this);
            m_SaveSlotsManager.Ref.SlotCreated -= SaveSlotsManager_SlotCreated;
            m_SaveSlotsManager.Ref.SlotDeleted -= SaveSlotsManager_SlotDeleted;

            if(m_HighScoreManager.HasRef)
            {
                m_HighScoreManager.Ref.Changed -= HighScoreManager_Changed;
            }
        }

        const string ms_Filename = "reign.json";



        // SAVE SLOTS ---

        public int NumSlots
        {
            // Without a save-slot service, this reports 0 slots and SlotID reports -1, so IsOpen
            // is false.
            get { return m_SaveSlotsManager.Ref?.NumSlots ?? 0; }
        }

        public int SlotID
        {
            get { return m_SaveSlotsManager.Ref?.SlotId ?? -1; }
        }

        public bool IsOpen
        {
            get { return SlotID >= 0; }
        }

        public bool HasAnySaves
        {
            get {
                for(int i = 0, count = NumSlots; i < count; ++i)
                {
                    if(!m_SaveSlotsManager.Ref.IsEmpty(i))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Picks the slot with the latest timestamp and skips slots without one. It returns -1 when
        /// none has a timestamp.
        /// </summary>
        public int MostRecentSlotID
        {
            get {
                DateTime latestTimestamp = DateTime.MinValue;
                int mostRecentSlotID = -1;

                for(int i = 0, count = NumSlots; i < count; ++i)
                {
                    var current = m_SaveSlotsManager.Ref.GetTimestamp(i);
                    if(current != null && current > latestTimestamp)
                    {
                        latestTimestamp = current.Value;
                        mostRecentSlotID = i;
                    }
                }

                return mostRecentSlotID;
            }
        }



        // GLOBAL METADATTA ---

        GlobalMetadata m_GlobalMetadata;

        public GlobalMetadata GetGlobalMetadata()
        {
            return m_GlobalMetadata;
        }

        public void SetGlobalMetadata(GlobalMetadata metadata)
        {
            m_GlobalMetadata = metadata;
            SaveGlobalMetadata();
        }

        /// <summary>
        /// Empty or whitespace-only data produces a default GlobalMetadata whose HighScores is
        /// null.
        /// </summary>
        void LoadGlobalMetadata()
        {
            string data = m_SaveSlotsManager.Ref.GetGlobalMetadata();
            if (data.IsNotNullOrWhiteSpace())
            {
                m_GlobalMetadata = Serialisation.FromJson<GlobalMetadata>(data);
            }
            else
            {
                m_GlobalMetadata = new GlobalMetadata();
            }
        }

        void SaveGlobalMetadata()
        {
            string data = Serialisation.ToJson(m_GlobalMetadata);
            m_SaveSlotsManager.Ref.SetGlobalMetadata(data);
        }



        // SLOTS ---

        public bool GetSlotInfo(int slotID, out SlotInfo info)
        {
            var slotManager = m_SaveSlotsManager.Ref;
            if (slotManager == null)
            {
                info = default;
                return false;
            }

            var metadata = Serialisation.FromJson<SlotMetadata>(m_SaveSlotsManager.Ref.GetMetadata(slotID));

            info = new SlotInfo
            {
                SlotID = slotID,
                IsEmpty = slotManager.IsEmpty(slotID),
                Timestamp = slotManager.GetTimestamp(slotID) ?? DateTime.MinValue,
                Metadata = metadata
            };
            return true;
        }

        public bool OpenSlot(int slotID)
        {
            var slotManager = m_SaveSlotsManager.Ref;
            if (slotManager == null)
            {
                return false;
            }

            return slotManager.SetSlotID(slotID);
        }

        public bool CloseSlot()
        {
            var slotManager = m_SaveSlotsManager.Ref;
            if (slotManager == null)
            {
                return false;
            }

            slotManager.ClearSlotID();
            return true;
        }

        public bool CreateSlot(int slotID)
        {
            return m_SaveSlotsManager.Ref.NewSlot(slotID);
        }

        public bool DeleteSlot(int slotID)
        {
            return m_SaveSlotsManager.Ref.DeleteSlot(slotID);
        }



        // GAME STATE ---

        public bool LoadGameState(out GameState gameState, out AppStates appState)
        {
            gameState = null;
            appState = AppStates.Narrative;

            var slotManager = m_SaveSlotsManager.Ref;
            if (slotManager == null)
            {
                return false;
            }

            if(!slotManager.FileExists(ms_Filename))
            {
                return false;
            }

            if(!slotManager.ReadTextFile(ms_Filename, out string json))
            {
                return false;
            }

            var data = Serialisation.FromJson<JsonData>(json);
            appState = data.ReadEnum("AppState", AppStates.Narrative);

            gameState = new GameState();
            return gameState.Deserialise(data);
        }

        public bool SaveGameState(GameState gameState, AppStates appState)
        {
            if(gameState == null)
            {
                return false;
            }

            var slotManager = m_SaveSlotsManager.Ref;
            if (slotManager == null)
            {
                return false;
            }
            
            // Refuses to write unless a slot is open.
            if(!IsOpen)
            {
                return false;
            }

            var data = gameState.Serialise();
            data.WriteEnum("AppState", appState);

            string json = Serialisation.ToJson(data);
            // The game file is written first. If that fails, the slot's metadata is left untouched
            // and nothing is committed.
            if(!slotManager.WriteTextFile(ms_Filename, json))
            {
                return false;
            }

            var slotID = slotManager.SlotId;
            var metadata = BuildMetadata(gameState);
            var metaJson = Serialisation.ToJson(metadata);
            // Metadata, meaning level and reputation, is stored beside the slot so slot lists can
            // show it without loading the game file.
            slotManager.SetMetadata(slotID, metaJson);
            slotManager.Commit();
            return true;
        }

        private static SlotMetadata BuildMetadata(GameState state)
        {
            // Both values come from the active reign's active context.
            var reputation = state.ActiveReign.ActiveContext.GetCustomVarValue(CustomType.reputation);
            var level = state.ActiveReign.ActiveContext.GetCustomVarValue(CustomType.level);

            return new SlotMetadata()
            {
                Level = level,
                Reputation = reputation,
            };
        }



        // SETTINGS ---

        public void Commit()
        {
            m_SaveSlotsManager.Ref?.Commit();
        }

        

        // EVENTS ---

        public event Action SlotsChanged;

        private void SaveSlotsManager_SlotCreated(int slotId)
        {
            SlotsChanged?.Invoke();
        }

        private void SaveSlotsManager_SlotDeleted(int slotId)
        {
            SlotsChanged?.Invoke();
        }

        /// <summary>
        /// Every high score change rewrites the global metadata straight away.
        /// </summary>
        private void HighScoreManager_Changed(System.Collections.Generic.IEnumerable<HighScoreManager.ScoreInfo> scores)
        {
            m_GlobalMetadata.HighScores = scores.ToArray();
            SaveGlobalMetadata();
        }



        // SERVICE REFS ---

        ServiceRef<ISaveSlotsManager> m_SaveSlotsManager;
        ServiceRef<HighScoreManager> m_HighScoreManager;
    }
}
