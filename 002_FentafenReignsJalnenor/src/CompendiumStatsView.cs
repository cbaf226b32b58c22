/*
 * Shows the compendium's stats page: four buttons, each pairing the number unlocked in a category
 * with its total, and a list of high-score rows. Totals are set once on start from the view
 * model's full lists of combats, bearers, deaths and deeds. Unlocked counts and scores are
 * refreshed on activation, on each screen showing and on a language change. Each button opens its
 * category's compendium page. HighScoreElementView is one row: it stores a rank, label and time
 * and toggles its labels, or an empty marker when both texts are blank.
 */
using Scaffold;
using System.Linq;
using System;
using Scaffold.UI;
using UnityEngine.UI;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CompendiumStatsView : CompendiumContentBaseView
    {

        [SerializeField]
        HighScoreElementView[] m_HighScoreElements;

        [SerializeField]
        StatsButtonView m_VictoriesButton;
        [SerializeField]
        StatsButtonView m_BearersButton;
        [SerializeField]
        StatsButtonView m_DeathsButton;
        [SerializeField]
        StatsButtonView m_DeedsButton;

        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<CompendiumViewModel> m_CompendiumVM;
        ServiceRef<HighScoreManager> m_HighScoreManager;

        protected override void OnStart()
        {
            base.OnStart();

            LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;

            // Setup records each category's total and resets its count to zero; SyncItems fills in
            // the unlocked count afterwards.
            m_VictoriesButton.Ref()?.Setup(m_CompendiumVM.Ref.GetCombats().Count());
            m_BearersButton.Ref()?.Setup(m_CompendiumVM.Ref.GetBearers().Count());
            m_DeathsButton.Ref()?.Setup(m_CompendiumVM.Ref.GetDeaths().Count());
            m_DeedsButton.Ref()?.Setup(m_CompendiumVM.Ref.GetDeeds().Count());

            m_VictoriesButton.Clicked += VictoriesButton_Clicked;
            m_BearersButton.Clicked += BearersButton_Clicked;
            m_DeathsButton.Clicked += DeathsButton_Clicked;
            m_DeedsButton.Clicked += DeedsButton_Clicked;

        }
        protected override void OnActivated()
        {
            base.OnActivated();
            SyncItems();
        }
        protected override void OnDestroyed()
        {
            base.OnDestroyed();

            LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;

        }
        protected override void OnScreenShowing()
        {
            base.OnScreenShowing();

            SyncItems();

        }

        private void SyncItems()
        {
            // The false argument keeps each button's new-item star off.
            m_VictoriesButton.Ref()?.Set(m_CompendiumVM.Ref.GetCombatsWon().Count(), false);
            m_BearersButton.Ref()?.Set(m_CompendiumVM.Ref.GetBearersMet().Count(), false);
            m_DeathsButton.Ref()?.Set(m_CompendiumVM.Ref.GetDeathsMet().Count(), false);
            m_DeedsButton.Ref()?.Set(m_CompendiumVM.Ref.GetDeedsUnlocked().Count(), false);

            // Every row is first cleared to just its rank, so rows beyond the stored scores show
            // as empty.
            for(var i = 0; i < m_HighScoreElements.Length; i ++)
            {
                m_HighScoreElements[i].SetValues(i + 1, null, null);
            }

            // With no high-score manager service the rows stay cleared.
            var highScores = m_HighScoreManager.Ref?.HighScores;
            if (highScores != null)
            {
                int i = 0;
                foreach (var scoreInfo in highScores)
                {
                    var current = scoreInfo;
                    // The localised template is read for each score, and its {count} placeholder
                    // becomes the run's days; for example, a 12-day run puts 12 in place of
                    // {count}.
                    var label = LocalisationUtil.LocalisationManager.GetGeneralLoc("highscore_text").GetValue();
                    label = label.Replace("{count}", current.Days.ToString());

                    // ElementAtOrDefault yields null once i passes the last row, so surplus scores
                    // fill no row; the time column joins the timestamp's short date and short
                    // time.
                    m_HighScoreElements.ElementAtOrDefault(i).Ref()?.SetValues(i + 1, label, $"{current.TimeStamp.ToShortDateString()} {current.TimeStamp.ToShortTimeString()}");
                    i++;
                }
            }
        }
        private void LocalisationUtil_LanguageChanged(int languageID)
        {
            SyncItems();
        }

        #region Button callbacks

        /// <summary>
        /// Each callback switches the compendium to the state that matches its button.
        /// </summary>
        private void VictoriesButton_Clicked()
        {
            CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.Victories);
        }

        private void BearersButton_Clicked()
        {
            CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.Bearers);
        }

        private void DeathsButton_Clicked()
        {
            CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.Deaths);
        }

        private void DeedsButton_Clicked()
        {
            CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.Deeds);
        }

        #endregion
    }

    /// <summary>
    /// One ranked high-score row; SetValues stores the values and Sync pushes them to the labels,
    /// which also happens again on activation.
    /// </summary>
    public class HighScoreElementView : LifecycleBehaviour
    {
        [SerializeField]
        private TMPro.TMP_Text m_PositionLabel;
        [SerializeField]
        private TMPro.TMP_Text m_NameLabel;
        [SerializeField]
        private TMPro.TMP_Text m_TimeLabel;
        [SerializeField]
        private GameObject m_EmptyLabel;

        private int m_Position;
        private string m_Name;
        private string m_Time;

        /// <summary>
        /// Re-applies the stored values whenever the row becomes active again.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            Sync();
        }

        public void SetValues(int position, string label, string time)
        {
            m_Position = position;
            m_Name = label;
            m_Time = time;

            m_Name = label;

            Sync();
        }


        private void Sync()
        {
            // Blank or whitespace text counts as absent; a row with neither name nor time shows
            // only the empty marker, as after SyncItems clears it with nulls.
            var hasName = m_Name.IsNotNullOrWhiteSpace();
            var hasTime = m_Time.IsNotNullOrWhiteSpace();
            var empty = !hasName && !hasTime;

            // The rank is written even on empty rows.
            m_PositionLabel.Ref()?.SetText(m_Position.ToString());
            if (m_NameLabel != null)
            {
                m_NameLabel.SetText(m_Name);
                m_NameLabel.gameObject.SetActive(hasName);
            }
            if (m_TimeLabel != null)
            {
                m_TimeLabel.SetText(m_Time);
                m_TimeLabel.gameObject.SetActive(hasTime);
            }
            if (m_EmptyLabel != null)
            {
                m_EmptyLabel.SetActive(empty);
            }
        }
    }

}
