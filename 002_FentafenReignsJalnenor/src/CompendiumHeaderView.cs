/*
 * Builds a three-tab header for the compendium screen and keeps its tab selection in step with a
 * compendium view model reached through a service reference. At start it clones a hidden tab
 * template once per state, gives each clone an icon, registers it with the tab panel along with
 * its content panel, and selects the tab for the model's current state. Toggling a tab on asks the
 * model to move to that state and plays a switch sound. A state change reported by the model
 * toggles the matching tab, and the model's active flag shows or hides the whole header.
 */
using Scaffold;
using Scaffold.Audio;
using Scaffold.Bindings;
using Scaffold.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    public class CompendiumHeaderView : MonoBehaviour
    {
        [SerializeField]
        private GameObject              m_ButtonsPanel = null;
        [SerializeField]
        private UITabPanel              m_TabPanel = null;
        [SerializeField]
        private UIComponent             m_TabTemplate = null;
        [SerializeField]
        private UIComponent             m_CloseButton = null;
        [SerializeField, FormerlySerializedAs("tab_switch")]
        private SoundEffect             m_TabSwitchSfx = null;
        [SerializeField] 
        private Sprite[]                m_Icons = new Sprite[3];
        [SerializeField]
        private GameObject[]            m_Panels = null;

        private ServiceRef<CompendiumViewModel> m_CompendiumVM = default;
        private readonly List<UIComponent>      m_Tabs = new List<UIComponent>();

        protected void Awake()
        {
            // The template is only a source for clones, so it stays hidden; each clone is
            // activated on its own in CreateTabs.
            m_TabTemplate.Ref()?.gameObject.SetActive(false);
        }

        protected void Start()
        {
            CreateTabs();
            
            // Subscriptions happen only when the service resolves, and OnDestroy checks HasRef
            // before removing them.
            if (CompendiumVM != null)
            {
                CompendiumVM.IsActive.Bind(CompendiumVM_IsActiveChanged);
                CompendiumVM.StateChanged += CompendiumVM_StateChanged;
            }

            m_CloseButton?.Clicked.AddListener(CloseButton_Clicked);
        }

        protected void OnDestroy()
        {
            if (m_CompendiumVM.HasRef)
            {
                CompendiumVM.IsActive.Unbind(CompendiumVM_IsActiveChanged);
                CompendiumVM.StateChanged -= CompendiumVM_StateChanged;
            }
            
            m_CloseButton?.Clicked.RemoveListener(CloseButton_Clicked);
        }

        private CompendiumViewModel CompendiumVM => m_CompendiumVM.Ref;

        private void Show()
        {
            gameObject.SetActive(true);
            Sync();
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void CreateTabs()
        {
            if (m_TabTemplate == null)
                return;

            // There is one tab per state that IndexToState knows, and m_Icons and m_Panels are
            // read with the same index, so both need at least three entries.
            int length = 3;
            for (int i = 0; i < length; ++i)
            {
                var clone = GameObject.Instantiate(m_TabTemplate, m_TabTemplate.transform.parent, false);
                clone.name = $"Tab #{i}: {IndexToState(i)}";

                clone.GetComponent<SVGImageView>().Ref()?.SetSprite(m_Icons[i]);
                clone.gameObject.SetActive(true);

                // The state is copied into a local so each listener captures its own value rather
                // than the shared loop variable, which would read 3 by the time any tab fires.
                CompendiumViewModel.CompendiumState stateID = IndexToState(i);
                clone.Toggleable.IsToggledChanged.AddListener((_, isToggled) => Tab_IsToggledChanged(stateID, isToggled));
                m_Tabs.Add(clone);

                m_TabPanel.Ref()?.RegisterTab(clone.Toggleable, null, new GameObject[] { m_Panels[i] });
            }

            if (m_TabPanel != null)
            {
                // With no view model the header starts on Stats, which is index 0.
                m_TabPanel.SelectedID = StateToIndex(m_CompendiumVM.Ref?.CurrentState ?? CompendiumViewModel.CompendiumState.Stats);
            }
        }

        private void ChangeState(CompendiumViewModel.CompendiumState state)
        {
            // A tab turned on for the state the model already holds does nothing, so GoTo and the
            // sound are not repeated.
            if (m_CompendiumVM.Ref.CurrentState != state)
            {
                m_CompendiumVM.Ref?.GoTo(state);
                m_TabSwitchSfx.Play(null);
            }
        }

        /// <summary>
        /// This is the inverse of IndexToState, and any other state gives -1.
        /// </summary>
        private int StateToIndex(CompendiumViewModel.CompendiumState state)
        {
            switch (state)
            {
                case CompendiumViewModel.CompendiumState.Stats:         return 0;
                case CompendiumViewModel.CompendiumState.ActiveDeeds:   return 1;
                case CompendiumViewModel.CompendiumState.Settings:      return 2;
                default:                                                return -1;
            }
        }

        private CompendiumViewModel.CompendiumState IndexToState(int index)
        {
            switch (index)
            {
                case 0: return CompendiumViewModel.CompendiumState.Stats;
                case 1: return CompendiumViewModel.CompendiumState.ActiveDeeds;
                case 2: return CompendiumViewModel.CompendiumState.Settings;
                // Indices outside 0 to 2 give an enum value outside the three named states, which
                // StateToIndex maps back to -1.
                default: return (CompendiumViewModel.CompendiumState)(-1);
            }
        }

        private void Sync()
        {
        }

        private void CompendiumVM_IsActiveChanged(bool value)
        {
            if (value) Show();
            else Hide();
        }

        private void CompendiumVM_StateChanged(CompendiumViewModel.CompendiumState state, bool isForwards)
        {
            int stateIndex = StateToIndex(state);
            // ElementAtOrDefault gives null for -1 or any index past the list, so an unmapped
            // state toggles no tab.
            m_Tabs.ElementAtOrDefault(stateIndex).Ref()?.Toggleable.SetIsToggled(true, true, false);
            Sync();
        }

        private void Tab_IsToggledChanged(CompendiumViewModel.CompendiumState state, bool isToggled)
        {
            // Untoggle events are ignored, and only a tab turning on requests a state change.
            if (!isToggled)
                return;

            ChangeState(state);
        }

        private void CloseButton_Clicked(UIClickable button)
        {
            CompendiumVM?.Close();
        }
    }
}
