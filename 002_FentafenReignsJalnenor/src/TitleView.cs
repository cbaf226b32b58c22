/*
 * Shows or hides the whole title UI as the title view model's IsActive value changes, and opens or
 * closes sub-screens as its state changes. It registers itself as a service for its lifetime,
 * binds to the view model in OnStart and unbinds in OnDestroyed. A forward state change opens that
 * state's screen, with an open sound for sub-screens. A backward change calls Close on the screen
 * manager and plays the close sound.
 */
using UnityEngine;
using Scaffold;
using Scaffold.UI;
using Scaffold.UIScreens;
using Scaffold.Audio;

namespace Fentafen.Reigns.Jalnenor
{
    public class TitleView : LifecycleBehaviour
    {
	    [SerializeField] private UIAnimations m_ShowAnimation;
	    [SerializeField] private GameObject m_Root;
        [SerializeField] private SoundEffect m_OpenSfx;
        [SerializeField] private SoundEffect m_CloseSfx;

        private ServiceRef<TitleViewModel> m_TitleViewModel;
        private ServiceRef<IScreenManager> m_ScreenManager;

        protected override void OnAwake()
        {
            base.OnAwake();

            Services.Register<TitleView>(this);
        }

        protected override void OnStart()
        {
	        base.OnStart();

	        if (m_TitleViewModel.Ref != null)
	        {
		        m_TitleViewModel.Ref.IsActive.Bind(TitleViewModel_ActiveChanged);
		        m_TitleViewModel.Ref.StateChanged += TitleViewModel_StateChanged;
	        }
        }

        protected override void OnDestroyed()
        {
	        base.OnDestroyed();

	        Services.Unregister<TitleView>(this);

	        // Unbinds only if the view model was obtained, matching the null check in OnStart.
	        if (m_TitleViewModel.HasRef)
	        {
		        m_TitleViewModel.Ref.IsActive.Unbind(TitleViewModel_ActiveChanged);
		        m_TitleViewModel.Ref.StateChanged -= TitleViewModel_StateChanged;
	        }
        }

	    private void Show()
	    {
            // The curtain raise is scheduled before the root is activated and the Show animation
            // plays.
            RaiseCurtain();

            m_Root.SetActive(true);

		    m_ShowAnimation.Ref()?.PlayAction("Show", false, null);
	    }

	    private void Hide()
	    {
		    // Hiding also closes every open screen through the screen manager.
		    m_Root.SetActive(false);

		    m_ScreenManager.Ref?.CloseAll();
	    }

        /// <summary>
        /// Uses an otherwise empty DOTween sequence as a timer to raise the curtain after the
        /// designer-set MainMenuDelay. For example, a delay of 0.5 raises it half a second after
        /// Show.
        /// </summary>
        private void RaiseCurtain()
        {
            var curtainManager = Services.Get<CurtainManager>();
	        var seq = DG.Tweening.DOTween.Sequence();
	        var curtainParams = Services.Get<DesignerVarsComponent>().GameFeel.Curtain;
	        seq.InsertCallback(curtainParams.MainMenuDelay, () =>
	        {
				curtainManager.Raise(false);
	        });
        }

        private void TitleViewModel_ActiveChanged(bool isVisible)
	    {
		    if (isVisible)
			    Show();
		    else
			    Hide();
	    }

        private void TitleViewModel_StateChanged(TitleViewModel.TitleState state, bool isForwards)
        {
	        if (isForwards)
	        {
		        switch (state)
		        {
                    case TitleViewModel.TitleState.MainMenu:
                        // The root title screen opens with false and plays no sound, while each
                        // sub-screen passes true and plays the open sound.
                        m_ScreenManager.Ref?.OpenScreen("title", false);
                        break;
                    case TitleViewModel.TitleState.LoadGame:
				        m_ScreenManager.Ref?.OpenScreen("title.loadgame", true);
                        m_OpenSfx.Ref()?.Play();
				        break;
                    case TitleViewModel.TitleState.Settings:
				        m_ScreenManager.Ref?.OpenScreen("title.settings", true);
                        m_OpenSfx.Ref()?.Play();
                        break;
			        case TitleViewModel.TitleState.Credits:
				        m_ScreenManager.Ref?.OpenScreen("title.credits", true);
				        m_OpenSfx.Ref()?.Play();
				        break;
		        }
	        }
	        else
	        {
		        // A backward change closes one screen whatever the target state is.
		        m_ScreenManager.Ref?.Close();
                m_CloseSfx.Ref()?.Play();
            }
        }
    } // class
} // namespace
