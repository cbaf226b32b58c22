/*
 * Shows a modal confirmation dialog whose content and visibility come from a view model. On awake
 * it registers itself as a service. On start it binds to the view model's IsActive value, so true
 * shows the modal and false hides it. Showing copies the title, clones one clickable item per
 * label from a hidden template, asks the screen manager to open the modal and plays a sound.
 * Clicking an item passes its list position to the view model's PerformAction, and the cancel
 * button calls Cancel. The event subscriptions made in OnStart are removed again in OnDestroyed.
 */
using System.Collections.Generic;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using Scaffold.UIScreens;
using UnityEngine;
using UnityEngine.Events;


namespace Fentafen.Reigns.Jalnenor
{
    public class ConfirmationDialogView : LifecycleBehaviour
    {
        [SerializeField] private UIScreenView m_Modal;
        [SerializeField] private RosettaPebbleTextView m_Title;
        [SerializeField] private UIComponent m_ItemTemplate;
        [SerializeField] private UIComponent m_CancelButton;
        [SerializeField] private SoundEffect m_OpenSfx;
        [SerializeField] private SoundEffect m_CloseSfx;

        private ServiceRef<ConfirmationDialogViewModel> m_ConfirmationDialogVM;
        private ServiceRef<IScreenManager> m_ScreenManager;
        private readonly List<UIComponent> m_Items = new();


        protected override void OnAwake()
        {
            base.OnAwake();

            Services.Register(this);

            // The template is hidden so that only its clones appear, and CreateItem activates each
            // clone explicitly.
            m_ItemTemplate.Ref()?.gameObject.SetActive(false);
        }


        protected override void OnStart()
        {
            base.OnStart();

            if (m_Modal != null)
            {
                m_Modal.Showing += Modal_Showing;
                m_Modal.Focused += Modal_Focused;
                m_Modal.Unfocused += Modal_Unfocused;
                m_Modal.Hidden += Modal_Hidden;
            }

            if (m_ConfirmationDialogVM.Ref != null)
            {
                m_ConfirmationDialogVM.Ref.IsActive.Bind(ConfirmationDialogVM_IsActiveChanged);
            }

            // Bind events.
            m_CancelButton.Ref()?.Clicked.AddListener(CancelButton_Clicked);
        }


        protected override void OnDestroyed()
        {
            base.OnDestroyed();

            Services.Unregister(this);

            if (m_Modal != null)
            {
                m_Modal.Showing -= Modal_Showing;
                m_Modal.Focused -= Modal_Focused;
                m_Modal.Unfocused -= Modal_Unfocused;
                m_Modal.Hidden -= Modal_Hidden;
            }

            if (m_ConfirmationDialogVM.HasRef)
            {
                m_ConfirmationDialogVM.Ref.IsActive.Unbind(ConfirmationDialogVM_IsActiveChanged);
            }

            // Unbind events.
            m_CancelButton.Ref()?.Clicked.RemoveListener(CancelButton_Clicked);
        }


        private void Show()
        {
            // The IsShown guard makes a repeated true from the view model do nothing, so the items
            // are not rebuilt while the modal is already open.
            if (!m_Modal.IsShown)
            {
                // Set texts.
                m_Title.Ref()?.SetText(m_ConfirmationDialogVM.Ref.Title.Value);

                // Create items.
                CreateItems(m_ConfirmationDialogVM.Ref.Items.Value);

                // Show modal.
                m_ScreenManager.Ref?.OpenModal(m_Modal);

                // Play audio cue.
                m_OpenSfx.Ref()?.Play();
            }
        }


        private void Hide()
        {
            // Hide does nothing when the modal is already closed, so the close sound plays only on
            // an actual close.
            if (m_Modal.IsShown)
            {
                m_ScreenManager.Ref?.Close(m_Modal);

                // Play audio cue.
                m_CloseSfx.Ref()?.Play();
            }
        }


        private void Modal_Showing(IUIScreenView modal)
        { }


        private void Modal_Focused(IUIScreenView modal)
        { }


        private void Modal_Unfocused(IUIScreenView modal)
        { }


        private void Modal_Hidden(IUIScreenView modal)
        { }


        private void ConfirmationDialogVM_IsActiveChanged(bool isVisible)
        {
            if (isVisible) Show();
            else Hide();
        }


        private void Item_Clicked(UIClickable clickable)
        {
            // The index matches the label's position in the Items array because clones are added
            // in label order after the list is cleared. For example, with labels ["Yes", "No"],
            // clicking the second clone sends 1. A clickable not found gives -1 and is ignored.
            var index = m_Items.FindIndex(item => item.Clickable == clickable);
            if (index >= 0)
            {
                m_ConfirmationDialogVM.Ref?.PerformAction(index);
            }
        }


        private void CancelButton_Clicked(UIClickable clickable)
        {
            m_ConfirmationDialogVM.Ref?.Cancel();
        }


        private void CreateItems(string[] labels)
        {
            // Earlier clones are destroyed first so repeated shows don't pile up items, and a null
            // labels array leaves the dialog with no items.
            DestroyItems();

            if (labels != null)
            {
                foreach (string label in labels)
                {
                    CreateItem(label);
                }
            }
        }


        private void CreateItem(string label)
        {
            if (m_ItemTemplate == null) return;

            // Passing the template's parent with worldPositionStays false puts the clone in the
            // same container as the template, keeping its local layout values.
            var newItem = Instantiate(m_ItemTemplate, m_ItemTemplate.transform.parent, false);
            newItem.name = $"ConfirmationItem: {label}";

            newItem.Text.Ref()?.SetText(label);
            newItem.Clicked?.AddListener(Item_Clicked);
            newItem.gameObject.SetActive(true);

            m_Items.Add(newItem);
        }


        private void DestroyItems()
        {
            foreach (var item in m_Items)
            {
                // Entries already destroyed by Unity compare equal to null and are skipped.
                // Clearing afterwards restarts indices at zero for the next build.
                if (item == null) continue;

                Destroy(item.gameObject);
            }
            m_Items.Clear();
        }
    }
}
