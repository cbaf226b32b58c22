/*
 * Keeps a short table of the best scores, ordered by days survived, and announces every change to
 * it. When the game model raises ReignEnded, the current counters are captured in a ScoreInfo and
 * recorded. A caller can also replace the whole table through SetHighScores. Both paths sort and
 * trim through TidyScores and then raise Changed with the list itself. The instance registers with
 * Services in Awake, while the ReignEnded subscription is made in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using Scaffold;
using Scaffold.SaveSlots;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class HighScoreManager : MonoBehaviour
    {
        //=========================================================================
        public delegate void ChangedDelegate(IEnumerable<ScoreInfo> scores);
        /// <summary>
        /// Handlers receive the internal list itself, not a copy, so later changes show through it.
        /// </summary>
        public event ChangedDelegate Changed;

        //=========================================================================
        [System.Serializable]
        public struct ScoreInfo
        {
	        public int Days;
	        public int TotalDays;
	        public int Runs;
	        public int Level;
	        public int Reputation;
	        public System.DateTime TimeStamp;
        }

        //=========================================================================
        public int NumHighScores => m_HighScores.Count;
        public int MaxNumHighScores => m_NumHighScores;
        public IEnumerable<ScoreInfo> HighScores => m_HighScores;

        //=========================================================================
        public ScoreInfo GetCurrentScore()
        {
            // Every value is read from the game model's current context at the time of the call;
            // TimeStamp is local time.
            return new ScoreInfo
            {
                Days = m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.days),
                TotalDays = m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.totaldays),
                Runs = m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.runs),
                Level = m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.level),
                Reputation = m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.reputation),
                TimeStamp = System.DateTime.Now,
            };
        }

        public void RecordScore(ScoreInfo score)
        {
            m_HighScores.Add(score);

            TidyScores();

            // The event fires even when the new score was trimmed straight back out of the table.
            Changed?.Invoke(m_HighScores);
        }

        public void SetHighScores(IEnumerable<ScoreInfo> scores)
        {
            m_HighScores.Clear();
            // Null leaves the table empty, and Changed still fires so listeners see that.
            if (scores != null)
            {
                m_HighScores.AddRange(scores);
                TidyScores();
            }

            Changed?.Invoke(m_HighScores);
        }

        // Internal
        //=========================================================================
        [SerializeField] int m_NumHighScores = 5;

        private readonly List<ScoreInfo> m_HighScores = new();
    

        // Lifecycle - Awake, Start, OnDestroy
        //=========================================================================
        protected void Awake()
        {
            Services.Register<HighScoreManager>(this);
        }

        protected void Start()
        {
            m_GameModel.Ref.ReignEnded += GameModel_ReignEnded;
        }

        protected void OnDestroy()
        {
            Services.Unregister<HighScoreManager>(this);
            m_GameModel.Ref.ReignEnded -= GameModel_ReignEnded;
        }

        //=========================================================================
        private void TidyScores()
        {
            //tidy up
            m_HighScores.Sort(
                delegate (ScoreInfo score1, ScoreInfo score2)
                {
                    // The arguments are swapped so the list sorts by Days in descending order. No
                    // other field plays a part, and List.Sort is not stable, so scores with equal
                    // days may change order.
                    return score2.Days.CompareTo(score1.Days);
                });

            // Removes from the end, where the fewest days sit: with a limit of 5 and days 10, 8,
            // 7, 5, 3, recording 6 sorts to 10, 8, 7, 6, 5, 3 and removes the 3.
            while (m_HighScores.Count > m_NumHighScores)
                m_HighScores.RemoveAt(m_HighScores.Count - 1);
        }

        //=========================================================================
        private ServiceRef<ISaveSlotsManager> m_SaveSlotsManager;
        private ServiceRef<IGameModel> m_GameModel;

        //=========================================================================
        private void GameModel_ReignEnded(DeathType deathID, int endAge, int numReigns)
        {
            // The death type, age and reign count go unused; the score comes entirely from the
            // current context.
            var score = GetCurrentScore();
            RecordScore(score);
        }
    }
}
