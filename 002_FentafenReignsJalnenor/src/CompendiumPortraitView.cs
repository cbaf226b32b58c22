/*
 * Fills a grid of bearer portraits for the compendium by cloning a hidden template once for each
 * bearer the compendium view model lists. It then refreshes each clone's revealed state whenever
 * the screen shows or the language changes. Items are built only on the first showing, while the
 * list is empty, and are reused afterwards. SyncItems reveals a portrait when the bearer has been
 * met or when the cheat flag to show all compendium items is set. Clicking a portrait plays speech
 * for that bearer and a short wobble.
 */
using DG.Tweening;
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CompendiumPortraitView : CompendiumContentBaseView
    {
        [SerializeField]
        private PortraitElementView m_ItemTemplate;

        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<CompendiumViewModel> m_CompendiumVM;

        /// <summary>
        /// Clones made by CreateItems, kept for the view's lifetime so that later showings only
        /// resync them.
        /// </summary>
        private readonly List<PortraitElementView> m_Items = new List<PortraitElementView>();

        protected override void OnAwake()
        {
            base.OnAwake();
            // The template stays inactive so it never shows as an entry itself; each clone is
            // activated on its own.
            m_ItemTemplate.Ref()?.gameObject.SetActive(false);
        }

        protected override void OnStart()
        {
            base.OnStart();

            LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;

        }
        protected override void OnDestroyed()
        {
            base.OnDestroyed();

            // Unsubscribes from the static event so a destroyed view is not called back.
            LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;

        }

        protected override void OnScreenShowing()
        {
            base.OnScreenShowing();

            // Only the first showing builds items; after that the list holds them and only
            // SyncItems runs.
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

            var bearers = m_CompendiumVM.Ref.GetBearers();
            foreach (var bearerID in bearers)
            {
                // Clones go under the template's own parent, so they sit beside it in the same
                // layout.
                var item = Instantiate(m_ItemTemplate, m_ItemTemplate.transform.parent, false);
                item.name = $"Bearer #{(int)bearerID}: {bearerID}";
                // Starts hidden; SyncItems sets the real state straight after.
                item.Setup(bearerID, false);
                item.gameObject.SetActive(true);
                // The lambda captures this iteration's item, so each click reports its own
                // portrait.
                item.UIComponent.Ref()?.Clicked.AddListener(_ =>
                {
                    Item_Clicked(item);
                });
                m_Items.Add(item);
            }
        }

        private void SyncItems()
        {
            // Without a cheats service the flag counts as false.
            var allShowing = ServiceLocator.Cheats?.GameState.ShowAllCompendiumItems ?? false;
            foreach (var item in m_Items)
            {
                var isRevealed = m_CompendiumVM.Ref.HasMetBearer(item.BearerID);
                item.Setup(item.BearerID, isRevealed || allShowing);
                // Resets any rotation left over from the punch tween in Item_Clicked.
                item.transform.localRotation = Quaternion.identity;
            }
        }

        private void LocalisationUtil_LanguageChanged(int languageID)
        {
            SyncItems();

        }

        private void Item_Clicked(PortraitElementView item)
        {
            ServiceLocator.SpeechManager?.Speak("Speaking Gibberish", item.BearerID);

            // Killing the running tween and zeroing the rotation first keeps repeated clicks from
            // stacking punches; the punch swings about Z by up to 10 degrees over 0.3 seconds with
            // 10 vibrations.
            item.transform.DOKill();
            item.transform.localRotation = Quaternion.identity;
            item.transform.DOPunchRotation(new Vector3(0f, 0f, 10f), 0.3f, 10, 1f);
        }

    }
}
