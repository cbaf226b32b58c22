/*
 * Lists each combat as a portrait, revealed once the combat is won or when the show-all cheat is
 * on, and opens the details page when a revealed one is clicked. Items are cloned from a hidden
 * template on the first showing and only resynced later, including when the language changes. The
 * portrait view's BearerID holds the combat's ID here.
 */
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CompendiumVictoriesView : CompendiumContentBaseView
    {
        [SerializeField]
        private PortraitElementView m_ItemTemplate;

        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<CompendiumViewModel> m_CompendiumVM;

        private readonly List<PortraitElementView> m_Items = new List<PortraitElementView>();

        protected override void OnAwake()
        {
            base.OnAwake();
            // Subscribed in OnAwake and removed in OnDestroyed, so language changes reach the view
            // even before its first showing.
            LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;
            m_ItemTemplate.Ref()?.gameObject.SetActive(false);
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;
        }

        protected override void OnScreenShowing()
        {
            base.OnScreenShowing();

            // Builds once; later showings reuse the clones.
            if (m_Items.Count == 0)
            {
                CreateItems();
            }

            SyncItems();

        }

        private void CreateItems()
        {
            if (m_ItemTemplate == null)
            {
                return;
            }

            var combats = m_CompendiumVM.Ref.GetCombats();
            foreach (var monsterID in combats)
            {
                var item = Instantiate(m_ItemTemplate, m_ItemTemplate.transform.parent, false);
                // Starts hidden; SyncItems right after decides the revealed state.
                item.Setup(monsterID, false);
                item.name = $"Victory #{(int)monsterID}: {monsterID}";
                item.gameObject.SetActive(true);
                // Captures this iteration's clone so the handler knows which item was clicked.
                item.UIComponent.Ref()?.Clicked.AddListener(_ =>
                {
                    Item_Clicked(item);
                });
                m_Items.Add(item);
            }
        }

        private void SyncItems()
        {
            var allShowing = ServiceLocator.Cheats?.GameState.ShowAllCompendiumItems ?? false;
            foreach (var item in m_Items)
            {
                var isRevealed = m_CompendiumVM.Ref.IsCombatWon(item.BearerID);
                item.Setup(item.BearerID, isRevealed || allShowing);
            }
        }


        private void LocalisationUtil_LanguageChanged(int languageID)
        {
            SyncItems();

        }

        private void Item_Clicked(PortraitElementView item)
        {
            if (item == null)
            {
                return;
            }
            // Hidden entries ignore clicks, so combats not yet won cannot be opened.
            if (!item.IsRevealed)
            {
                return;
            }
            ServiceLocator.SpeechManager?.Speak("Speaking Gibberish", item.BearerID);

            // The ID is set before the state switch, so the details view, which is bound to this
            // value, has already synced to the chosen combat when its page opens.
            CompendiumVM.SelectedVictoryID.Value = item.BearerID;
            CompendiumVM.GoTo(CompendiumViewModel.CompendiumState.VictoryDetails);
        }

    }

}
