/*
 * Drives the title screen's main menu. Each button is wired in OnStart to a handler that acts on
 * the title view model, the saves manager, the platform manager or the application. Each time the
 * screen shows, button visibility is recomputed from whether any save exists and from the
 * platform. On focus, selection lands on Continue when a save exists and on New Game otherwise.
 * Quitting goes through a confirmation dialog.
 */
using UnityEngine;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using Scaffold.UIScreens;
using Scaffold.Platform;

namespace Fentafen.Reigns.Jalnenor
{
    public class TitleMainMenuView : TitleContentBaseView
    {
	    [SerializeField] private UIComponent m_NewGameButton;
	    [SerializeField] private UIComponent m_ContinueButton;
	    [SerializeField] private UIComponent m_LoadGameButton;
	    [SerializeField] private UIComponent m_SettingsButton;
        [SerializeField] private UIComponent m_AchievementsButton;
        [SerializeField] private UIComponent m_QuitButton;

        private ServiceRef<SavesManager> m_SavesManager;
        private ServiceRef<IPlatformManager> m_PlatformManager;
        private ServiceRef<ConfirmationDialogViewModel> m_ConfirmationDialogVM;

        private SavesManager SavesManager => m_SavesManager.Ref;

        protected override void OnStart()
        {
	        base.OnStart();

	        HookButton(m_NewGameButton, NewGameButton_Clicked);
	        HookButton(m_ContinueButton, ContinueButton_Clicked);
	        HookButton(m_LoadGameButton, LoadGameButton_Clicked);
	        HookButton(m_SettingsButton, SettingsButton_Clicked);
            HookButton(m_AchievementsButton, AchievementsButton_Clicked);
	        HookButton(m_QuitButton, QuitButton_Clicked);
        }

        /// <summary>
        /// Wraps a parameterless handler to fit the clickable's listener and discards the clicked
        /// argument. A missing button or clickable skips the hookup.
        /// </summary>
        private void HookButton(UIComponent button, System.Action handler)
        {
	        button?.Clickable?.Clicked.AddListener(_ => handler?.Invoke());
        }

        private void SetState(TitleViewModel.TitleState state)
        {
	        // Does nothing if the view model is not available.
	        TitleVM.Ref()?.GoTo(state);
        }

        protected override void OnScreenShowing()
        {
	        base.OnScreenShowing();
            
            // Quit is hidden on mobile. Nothing here activates it, so on other platforms it keeps
            // its scene state.
            if (Application.isMobilePlatform)
            {
                m_QuitButton.Ref()?.gameObject.SetActive(false);
            }

            bool hasAnySlots = CanLoadAnySlots();

            // With no saves only New Game shows; with any save only Continue and Load Game show.
            m_NewGameButton.Ref()?.gameObject.SetActive(!hasAnySlots);
            m_ContinueButton.Ref()?.gameObject.SetActive(hasAnySlots);
            m_LoadGameButton.Ref()?.gameObject.SetActive(hasAnySlots);

            if (Application.isMobilePlatform)
            {
                var platformManager = m_PlatformManager.Ref;
                // Either flag is enough to show the button, and a missing platform manager counts
                // as false for both, which hides it.
                bool showPlatformButton = (platformManager?.CanLogIn ?? false) | (platformManager?.CanShowAchievementsUI ?? false);
                m_AchievementsButton.Ref()?.gameObject.SetActive(showPlatformButton);
            }
            else
            {
                m_AchievementsButton.Ref()?.gameObject.SetActive(false);
            }
        }

	    protected override void OnScreenFocused()
	    {
		    base.OnScreenFocused();

		    // Uses the same test as OnScreenShowing, so the selected button is one that is
		    // visible.
		    SelectionHelper.SetSelected(CanLoadAnySlots()
			    ? m_ContinueButton.Ref()?.gameObject
			    : m_NewGameButton.Ref()?.gameObject);
	    }

	    protected override void OnScreenUnfocused()
	    {
		    base.OnScreenUnfocused();
	    }

	    protected override void OnScreenHidden()
	    {
		    base.OnScreenHidden();
	    }

        private void NewGameButton_Clicked()
	    {
		    // New Game is offered only when no save exists, and it always starts in slot 0.
		    TitleVM.CreateNewGame(0);
	    }

	    private void ContinueButton_Clicked()
	    {
		    if (SavesManager == null)
			    return;

		    int mostRecentSlotID = SavesManager.MostRecentSlotID;
		    // A negative MostRecentSlotID means there is nothing to continue, so the click does
		    // nothing.
		    if (mostRecentSlotID >= 0)
		    {
			    TitleVM.LoadGame(mostRecentSlotID);
		    }
	    }

        private void LoadGameButton_Clicked()
	    {
		    SetState(TitleViewModel.TitleState.LoadGame);
	    }

        private void SettingsButton_Clicked()
	    {
		    SetState(TitleViewModel.TitleState.Settings);
	    }

        private void AchievementsButton_Clicked()
        {
            var platformManager = Services.Get<IPlatformManager>();
            if (platformManager == null)
                return;

            // One button serves both purposes: it logs in when needed and shows achievements once
            // logged in.
            if (platformManager.IsLoggedIn)
            {
                platformManager.ShowAchievementsUI();
            }
            else
            {
                platformManager.LogIn(true);
            }
        }

        private void QuitButton_Clicked()
        {
            // The application quits only if the player confirms in the dialog.
            m_ConfirmationDialogVM.Ref.Open("mainmenu_confirm_quit", new ConfirmationDialogViewModel.Action("mainmenu_quit", () =>
            {
	            Application.Quit();
            }));
        }

	    private bool CanLoadAnySlots()
	    {
		    // A missing saves manager counts as having no saves, which leaves New Game shown and
		    // selected.
		    if (SavesManager == null)
			    return false;

		    return SavesManager.HasAnySaves;
	    }

    } // class
} // namespace
