// Stand-in for the studio framework's achievements (Scaffold.Achievements: Achievement, IAchievementsManager), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Scaffold.Achievements
{
    /// <summary>An achievement asset: its id, the loc keys of its title and description, and its icon.</summary>
    public class Achievement : ScriptableObject
    {
        [SerializeField] string m_Id = "";
        [SerializeField] string m_Title = "";
        [SerializeField] string m_Description = "";
        [SerializeField] Sprite m_CompletedIcon;

        public string Id => string.IsNullOrEmpty(m_Id) ? name : m_Id;

        public string Title => m_Title;

        public string Description => m_Description;

        public Sprite CompletedIcon => m_CompletedIcon;
    }

    public interface IAchievementsManager
    {
        IEnumerable<Achievement> AllAchievements { get; }

        bool IsComplete(Achievement achievement);

        /// <summary>Marks the achievement completed or not; <paramref name="notify"/> asks the platform to show it.</summary>
        void SetCompleted(Achievement achievement, bool isCompleted, bool notify);

        event Action<Achievement, bool> AchievementChanged;
    }

    /// <summary>
    /// The achievements service with no platform behind it: it remembers which achievements (by id) are completed,
    /// in <c>persistentDataPath/achievements.json</c>, and raises <see cref="AchievementChanged"/> on each change.
    /// Registers itself as <see cref="IAchievementsManager"/> in Awake.
    /// </summary>
    public class AchievementsManager : MonoBehaviour, IAchievementsManager
    {
        const string k_FileName = "achievements.json";

        [SerializeField] List<Achievement> m_Achievements = new List<Achievement>();

        readonly HashSet<string> m_Completed = new HashSet<string>();

        public event Action<Achievement, bool> AchievementChanged;

        public IEnumerable<Achievement> AllAchievements => m_Achievements.Where(achievement => achievement != null);

        static string FilePath => Path.Combine(Application.persistentDataPath, k_FileName);

        void Awake()
        {
            Load();
            Services.Register<IAchievementsManager>(this);
        }

        void OnDestroy() => Services.Unregister<IAchievementsManager>(this);

        public bool IsComplete(Achievement achievement) => achievement != null && m_Completed.Contains(achievement.Id);

        public void SetCompleted(Achievement achievement, bool isCompleted, bool notify)
        {
            if (achievement == null || IsComplete(achievement) == isCompleted)
            {
                return;
            }

            if (!m_Achievements.Contains(achievement))
            {
                m_Achievements.Add(achievement);
            }

            if (isCompleted)
            {
                m_Completed.Add(achievement.Id);
            }
            else
            {
                m_Completed.Remove(achievement.Id);
            }

            Save();
            if (isCompleted && notify)
            {
                Log.Important($"Achievement unlocked: {achievement.Id}");
            }

            AchievementChanged?.Invoke(achievement, isCompleted);
        }

        void Load()
        {
            m_Completed.Clear();
            if (File.Exists(FilePath))
            {
                m_Completed.UnionWith(Serialisation.FromJson<string[]>(File.ReadAllText(FilePath)) ?? new string[0]);
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Serialisation.ToJson(m_Completed.OrderBy(id => id, StringComparer.Ordinal).ToArray()));
        }
    }
}
