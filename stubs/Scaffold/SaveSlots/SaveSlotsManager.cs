// Stand-in for the studio framework's save slots (Scaffold.SaveSlots.ISaveSlotsManager and its service), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Scaffold.SaveSlots
{
    public interface ISaveSlotsManager
    {
        int NumSlots { get; }

        /// <summary>The open slot, or -1 when none is open.</summary>
        int SlotId { get; }

        bool SetSlotID(int slotId);

        void ClearSlotID();

        bool NewSlot(int slotId);

        bool DeleteSlot(int slotId);

        bool IsEmpty(int slotId);

        DateTime? GetTimestamp(int slotId);

        string GetMetadata(int slotId);

        void SetMetadata(int slotId, string metadata);

        string GetGlobalMetadata();

        void SetGlobalMetadata(string metadata);

        bool FileExists(string fileName);

        bool ReadTextFile(string fileName, out string text);

        bool WriteTextFile(string fileName, string text);

        void Commit();

        event Action<int> SlotCreated;

        event Action<int> SlotDeleted;
    }

    /// <summary>
    /// Save slots kept as folders under <c>persistentDataPath/slots</c>: <c>slots/&lt;id&gt;/</c> holds the slot's text
    /// files and <c>slot.json</c> (its metadata and the time of its last commit); <c>slots/global.json</c> holds the
    /// global metadata. Creating and deleting a slot act at once; file, metadata and global metadata writes wait
    /// (readable already) until <see cref="Commit"/>, which also happens when the application quits.
    /// Registers itself as <see cref="ISaveSlotsManager"/> in Awake.
    /// </summary>
    public class SaveSlotsManager : MonoBehaviour, ISaveSlotsManager
    {
        const string k_SlotsFolder = "slots";
        const string k_SlotFile = "slot.json";
        const string k_GlobalFile = "global.json";

        [SerializeField] int m_NumSlots = 3;

        // Pending writes by full path, waiting for Commit.
        readonly Dictionary<string, string> m_Pending = new Dictionary<string, string>();

        int m_SlotId = -1;

        public event Action<int> SlotCreated;
        public event Action<int> SlotDeleted;

        public int NumSlots => m_NumSlots;

        public int SlotId => m_SlotId;

        void Awake() => Services.Register<ISaveSlotsManager>(this);

        void OnDestroy() => Services.Unregister<ISaveSlotsManager>(this);

        void OnApplicationQuit() => Commit();

        // SLOTS ---

        /// <summary>Opens an existing slot; false for an invalid or empty slot.</summary>
        public bool SetSlotID(int slotId)
        {
            if (!IsValid(slotId) || IsEmpty(slotId))
            {
                return false;
            }

            m_SlotId = slotId;
            return true;
        }

        public void ClearSlotID() => m_SlotId = -1;

        /// <summary>Creates the slot (empty files, no metadata); false when it is invalid or exists already.</summary>
        public bool NewSlot(int slotId)
        {
            if (!IsValid(slotId) || !IsEmpty(slotId))
            {
                return false;
            }

            Directory.CreateDirectory(SlotFolder(slotId));
            WriteSlotRecord(slotId, new SlotRecord { Timestamp = DateTime.Now.ToString("o", CultureInfo.InvariantCulture), Metadata = "" });
            SlotCreated?.Invoke(slotId);
            return true;
        }

        /// <summary>Deletes the slot and its files (closing it if open); false when it is invalid or empty.</summary>
        public bool DeleteSlot(int slotId)
        {
            if (!IsValid(slotId) || IsEmpty(slotId))
            {
                return false;
            }

            var folder = SlotFolder(slotId);
            foreach (var path in new List<string>(m_Pending.Keys))
            {
                if (path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    m_Pending.Remove(path);
                }
            }

            Directory.Delete(folder, true);
            if (m_SlotId == slotId)
            {
                m_SlotId = -1;
            }

            SlotDeleted?.Invoke(slotId);
            return true;
        }

        public bool IsEmpty(int slotId) => !IsValid(slotId) || !File.Exists(SlotRecordPath(slotId));

        /// <summary>When the slot was created or last committed; null for an empty slot.</summary>
        public DateTime? GetTimestamp(int slotId)
        {
            var record = ReadSlotRecord(slotId);
            if (record == null || !DateTime.TryParse(record.Timestamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var timestamp))
            {
                return null;
            }

            return timestamp;
        }

        /// <summary>The slot's metadata text ("" when none was set), or null for an empty slot.</summary>
        public string GetMetadata(int slotId) => ReadSlotRecord(slotId)?.Metadata;

        public void SetMetadata(int slotId, string metadata)
        {
            var record = ReadSlotRecord(slotId);
            if (record == null)
            {
                Log.Warning($"SaveSlots: no slot {slotId} to set metadata on");
                return;
            }

            record.Metadata = metadata ?? "";
            WriteSlotRecord(slotId, record, pending: true);
        }

        public string GetGlobalMetadata() => Read(GlobalPath) ?? "";

        public void SetGlobalMetadata(string metadata) => m_Pending[GlobalPath] = metadata ?? "";

        // FILES OF THE OPEN SLOT ---

        public bool FileExists(string fileName) => m_SlotId >= 0 && Read(SlotFilePath(fileName)) != null;

        public bool ReadTextFile(string fileName, out string text)
        {
            text = m_SlotId >= 0 ? Read(SlotFilePath(fileName)) : null;
            return text != null;
        }

        public bool WriteTextFile(string fileName, string text)
        {
            if (m_SlotId < 0 || string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            m_Pending[SlotFilePath(fileName)] = text ?? "";
            return true;
        }

        /// <summary>Writes every pending change to disk; a slot whose files changed gets a new timestamp.</summary>
        public void Commit()
        {
            if (m_Pending.Count == 0)
            {
                return;
            }

            var touched = new HashSet<int>();
            for (var slotId = 0; slotId < m_NumSlots; slotId++)
            {
                var folder = SlotFolder(slotId) + Path.DirectorySeparatorChar;
                foreach (var path in m_Pending.Keys)
                {
                    if (path.StartsWith(folder, StringComparison.Ordinal) && Directory.Exists(SlotFolder(slotId)))
                    {
                        touched.Add(slotId);
                    }
                }
            }

            foreach (var slotId in touched)
            {
                var record = ReadSlotRecord(slotId);
                record.Timestamp = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                WriteSlotRecord(slotId, record, pending: true);
            }

            foreach (var pair in m_Pending)
            {
                var folder = Path.GetDirectoryName(pair.Key);
                // A pending write into a slot deleted meanwhile is dropped.
                if (folder != RootFolder && !Directory.Exists(folder))
                {
                    continue;
                }

                Directory.CreateDirectory(folder);
                var temp = pair.Key + ".tmp";
                File.WriteAllText(temp, pair.Value);
                File.Move(temp, pair.Key, true);
            }

            m_Pending.Clear();
        }

        // STORAGE ---

        [Serializable]
        sealed class SlotRecord
        {
            public string Timestamp;
            public string Metadata;
        }

        static string RootFolder => Path.Combine(Application.persistentDataPath, k_SlotsFolder);

        static string GlobalPath => Path.Combine(RootFolder, k_GlobalFile);

        static string SlotFolder(int slotId) => Path.Combine(RootFolder, slotId.ToString(CultureInfo.InvariantCulture));

        static string SlotRecordPath(int slotId) => Path.Combine(SlotFolder(slotId), k_SlotFile);

        string SlotFilePath(string fileName) => Path.Combine(SlotFolder(m_SlotId), Path.GetFileName(fileName));

        bool IsValid(int slotId) => slotId >= 0 && slotId < m_NumSlots;

        /// <summary>The text at the path, the pending one first; null when there is none.</summary>
        string Read(string path)
        {
            if (m_Pending.TryGetValue(path, out var pending))
            {
                return pending;
            }

            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        SlotRecord ReadSlotRecord(int slotId)
        {
            if (IsEmpty(slotId))
            {
                return null;
            }

            return Serialisation.FromJson<SlotRecord>(Read(SlotRecordPath(slotId))) ?? new SlotRecord { Metadata = "" };
        }

        void WriteSlotRecord(int slotId, SlotRecord record, bool pending = false)
        {
            var json = Serialisation.ToJson(record);
            if (pending)
            {
                m_Pending[SlotRecordPath(slotId)] = json;
            }
            else
            {
                File.WriteAllText(SlotRecordPath(slotId), json);
            }
        }
    }
}
