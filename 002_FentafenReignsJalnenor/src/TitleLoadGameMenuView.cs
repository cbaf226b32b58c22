/*
 * Shows the save slots on the title load-game screen: the menu fills a fixed array of SaveSlotView
 * objects from the view model's slot info, and each slot view turns clicks and a delete input
 * action into slot-ID events. The menu answers those events by asking the view model to create,
 * load or delete a game, and deletion first goes through a confirmation dialog. Slot views refresh
 * when the screen shows and whenever the bound slot info changes while the menu is active in the
 * hierarchy.
 */
using UnityEngine;
using Scaffold;
using Scaffold.Bindings;
using Scaffold.UI;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// One save slot: shows either an empty panel or level, reputation and timestamp details, and
    /// reports the chosen slot ID through its three events.
    /// </summary>
    public class SaveSlotView : MonoBehaviour
    {
        [SerializeField] private GameObject m_EmptyPanel;
        [SerializeField] private GameObject m_DetailsPanel;
        [SerializeField] private TextView m_LevelLabel;
        [SerializeField] private TextView m_HighScoreLabel;
        [SerializeField] private TextView m_TimestampLabel;
        [SerializeField] private UIComponent m_SlotButton;
        [SerializeField] private UIComponent m_DeleteButton;
        [SerializeField] private Scaffold.Input.InputActionRef m_DeleteAction;

        private ServiceRef<LocalisationManager> m_LocalisationManager;
        private ServiceRef<Scaffold.InputUI.IInputPromptManager> m_InputPromptManager;

        public delegate void NewButtonClickedDelegate(int slotID);
        public delegate void LoadButtonClickedDelegate(int slotID);
        public delegate void DeleteButtonClickedDelegate(int slotID);

        public event NewButtonClickedDelegate NewButtonClicked;
        public event LoadButtonClickedDelegate LoadButtonClicked;
        public event DeleteButtonClickedDelegate DeleteButtonClicked;

        /// <summary>
        /// Slot info from the last Setup call; SlotID and every click handler read it, so events
        /// report the slot from the latest Setup.
        /// </summary>
        private SavesManager.SlotInfo m_Info;

        public int SlotID { get { return m_Info.SlotID; } }

        public void Setup(SavesManager.SlotInfo info)
        {
            m_Info = info;

            m_EmptyPanel.Ref()?.gameObject.SetActive(info.IsEmpty);
            m_DetailsPanel.Ref()?.gameObject.SetActive(!info.IsEmpty);

            // Delete is interactable only when the slot holds a save.
            m_DeleteButton.Ref()?.Disableable?.SetInteractable(!m_Info.IsEmpty);

            var model = Scaffold.Services.Get<IGameModel>();
            // The stored level is passed plus one, so a stored level of 0 asks GetLevelName for
            // level 1.
            string levelString = model.GetLevelName(info.Metadata.Level + 1);
            m_LevelLabel.Ref()?.SetText(levelString);

            // "n0" gives digit grouping with no decimals, so 12345 shows as 12,345 under an
            // English culture.
            string scoreString = string.Format("{0:n0}", info.Metadata.Reputation);
            m_HighScoreLabel.Ref()?.SetText(scoreString);
            
            string timestampString = string.Format("{0}", info.Timestamp);
            m_TimestampLabel.Ref()?.SetText(timestampString);
        }

        /// <summary>
        /// Shows the delete prompt and listens for the delete action only while this slot is
        /// selected and holds a save. The handler is unregistered first, so repeated selection
        /// events cannot register it twice.
        /// </summary>
        private void Selectable_IsSelectedChanged(UISelectable selectable, bool isSelected, UISelectable.SelectionTypes selectionType)
        {
            if (m_DeleteAction.Action == null)
                return;

            m_DeleteAction.UnregisterPerformed(DeleteAction_Performed);

            if (isSelected && !m_Info.IsEmpty)
            {
                m_InputPromptManager.Ref.Add(m_DeleteAction, this);
                m_DeleteAction.RegisterPerformed(DeleteAction_Performed);
            }
            else
            {
                m_InputPromptManager.Ref.Remove(m_DeleteAction, this);
            }
        }

        private void SlotButton_Clicked(UIClickable clickable)
        {
            // An empty slot starts a new game there, and an occupied one loads it.
            if (m_Info.IsEmpty)
            {
                NewButtonClicked?.Invoke(m_Info.SlotID);
            }
            else
            {
                LoadButtonClicked?.Invoke(m_Info.SlotID);
            }
        }

        private void DeleteButton_Clicked(UIClickable clickable)
        {
            DeleteButtonClicked?.Invoke(m_Info.SlotID);
        }

        /// <summary>
        /// The delete input action raises the same event as the delete button, so both paths reach
        /// the menu's confirmation dialog.
        /// </summary>
        private void DeleteAction_Performed(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            DeleteButtonClicked?.Invoke(m_Info.SlotID);
        }
    } // class

    public class TitleLoadGameMenuView : TitleContentBaseView
    {
        /// <summary>
        /// Fixed pool of slot views; Sync hides any view beyond the number of slots the view model
        /// reports.
        /// </summary>
        [SerializeField] private SaveSlotView[] m_SlotButtons;

        private ServiceRef<IAppManager> m_AppManager;
        private ServiceRef<SavesManager> m_SavesManager;
        private ServiceRef<ConfirmationDialogViewModel> m_ConfirmationDialogVM;

        protected override void OnStart()
        {
	        base.OnStart();

            // Every slot view's events go to the same three handlers, which tell slots apart by
            // the slot ID argument.
            foreach (var slot in m_SlotButtons)
            {
                slot.NewButtonClicked += NewButton_Clicked;
                slot.LoadButtonClicked += LoadButton_Clicked;
                slot.DeleteButtonClicked += DeleteButton_Clicked;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The binding exists only while the menu is activated, and OnDeactivated removes it.
            TitleVM.SaveSlotInfo.Bind(SaveSlotInfo_Changed);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // The null-conditional tolerates a view model that is already gone during teardown.
            TitleVM?.SaveSlotInfo.Unbind(SaveSlotInfo_Changed);
        }

        protected override void OnScreenShowing()
        {
            base.OnScreenShowing();

            Sync();
        }

        /// <summary>
        /// Example: with 5 slot views and 3 slot infos, views 0 to 2 are renamed, set up and shown,
        /// and views 3 and 4 are hidden. A null slot array hides all five.
        /// </summary>
        private void Sync()
        {
            var saveSlots = TitleVM.Ref()?.SaveSlotInfo.Value;
            int count = saveSlots != null ? saveSlots.Length : 0;
            for (int i = 0; i < m_SlotButtons.Length; ++i)
            {
                var slotView = m_SlotButtons[i];
                if (saveSlots != null && i < count)
                {
                    // Naming the object after its slot ID makes it easy to find in the hierarchy.
                    slotView.name = $"SlotButton: {saveSlots[i].SlotID}";
                    slotView.Setup(saveSlots[i]);
                    slotView.gameObject.SetActive(true);
                }
                else
                {
                    slotView.gameObject.SetActive(false);
                }

            }
        }

        private void SaveSlotInfo_Changed(SavesManager.SlotInfo[] slotInfo)
        {
            // Skips the refresh while the menu is inactive; OnScreenShowing syncs again on the
            // next show.
            if (gameObject.activeInHierarchy)
            {
                Sync();
            }
        }

        private void NewButton_Clicked(int slotID)
        {
            TitleVM.CreateNewGame(slotID);
        }

        private void LoadButton_Clicked(int slotID)
        {
            TitleVM.LoadGame(slotID);
        }

        private void DeleteButton_Clicked(int slotID)
        {
            // The slot is deleted only if the player confirms. The lambda captures slotID, so the
            // right slot is deleted when the dialog action runs.
            m_ConfirmationDialogVM.Ref.Open("saveslots_confirm_delete", new ConfirmationDialogViewModel.Action("action_delete", () =>
            {
	            TitleVM.DeleteGame(slotID);
            }));
        }

    } // class
} // namespace
