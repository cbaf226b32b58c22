/*
 * Shows one won combat: its portrait, one heart per point of the monster's maximum health and its
 * localised description, plus a button that starts that combat and closes the compendium. The
 * shown ID follows the view model's SelectedVictoryID through a binding made on start. Sync also
 * runs again on each screen showing. Heart objects are cloned from a hidden template as needed and
 * reused.
 */
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using Scaffold.UI;

namespace Fentafen.Reigns.Jalnenor
{

    public class CompendiumVictoryDetailsView : CompendiumContentBaseView
    {
        [SerializeField]
        private PortraitElementView m_Item;

        [SerializeField]
        private GameObject m_HeartTemplate;

        [SerializeField]
        private TMP_Text m_Description;

        [SerializeField]
        private UIComponent m_FightButton;

        readonly List<GameObject> m_HeartItems = new List<GameObject>();

        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<CompendiumViewModel> m_CompendiumVM;
        ServiceRef<MinigameManager> m_MinigameManager;

        /// <summary>
        /// Last selected combat ID, set by the binding and used by Sync and the fight button.
        /// </summary>
        private BearerType m_BearerID;

        protected override void OnAwake()
        {
            base.OnAwake();
            m_HeartTemplate.SetActive(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            CompendiumVM.SelectedVictoryID.Bind(CompendiumVM_SelectedVictoryIDChanged);

            m_FightButton.Ref()?.Clicked?.AddListener(FightButton_Clicked);
        }
        protected override void OnScreenShowing()
        {
            base.OnScreenShowing();

            Sync();
        }

        private void CompendiumVM_SelectedVictoryIDChanged(BearerType bearerID)
        {
            m_BearerID = bearerID;
            Sync();
        }

        private void FightButton_Clicked(UIClickable button)
        {
            m_GameModel.Ref.TriggerCombat(m_BearerID);
            CompendiumVM.Close();
        }

        private void Sync()
        {
            // The portrait is always shown revealed, since only won combats can be picked from the
            // victories list.
            m_Item.Setup(m_BearerID, true);

            var setting = m_MinigameManager.Ref?.AllCombats.FirstOrDefault(c => c.Id == m_BearerID);
            // Without combat settings for this ID, the hearts and description keep their previous
            // state.
            if (setting == null)
            {
                return;
            }

            var count = setting.MaxMonsterHealth;
            // The pool only grows; for example, after a 5-heart monster, a 3-heart one reuses the
            // existing five objects.
            while(m_HeartItems.Count < count)
            {
                var heart = Instantiate(m_HeartTemplate, m_HeartTemplate.transform.parent, false);
                heart.name = $"Heart #{m_HeartItems.Count + 1}";
                m_HeartItems.Add(heart);
            }

            for(int i = 0; i < m_HeartItems.Count; i ++)
            {
                // i <= count - 1 is the same as i < count: with a count of 3 and 5 pooled hearts,
                // hearts 0 to 2 show and hearts 3 and 4 hide.
                m_HeartItems[i].Ref()?.SetActive(i <= count - 1);
            }

            var description = setting.Description;
            // The description field serves as the key for the general localisation lookup.
            var locText = LocalisationUtil.LocalisationManager.GetGeneralLoc(description).GetValue();

            m_Description.Ref()?.SetText(locText);
        }

    }

}
