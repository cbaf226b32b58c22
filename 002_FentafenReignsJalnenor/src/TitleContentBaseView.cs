/*
 * Base for title-menu panels: it relays a UIScreenView's showing, focused, unfocused and hidden
 * events to virtual hooks that subclasses override. It also routes the back button to the shared
 * title view model's GoBack. Screen events are subscribed in OnAwake and removed in OnDestroyed,
 * while the back button listener is added in OnStart.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using Scaffold.UIScreens;

namespace Fentafen.Reigns.Jalnenor
{
    public class TitleContentBaseView : LifecycleBehaviour
    {
	    [SerializeField] private UIScreenView m_Screen;
	    [SerializeField] private UIComponent m_BackButton;

	    private ServiceRef<TitleViewModel> m_TitleVM;

	    protected TitleViewModel TitleVM => m_TitleVM.Ref;

	    protected override void OnAwake()
	    {
		    base.OnAwake();

		    if (m_Screen != null)
		    {
			    m_Screen.Showing += Screen_Showing;
			    m_Screen.Focused += Screen_Focused;
			    m_Screen.Unfocused += Screen_Unfocused;
			    m_Screen.Hidden += Screen_Hidden;
		    }
	    }

	    protected override void OnStart()
        {
	        base.OnStart();

	        // A missing back button is allowed; the null-conditional skips the hookup.
	        m_BackButton?.Clicked.AddListener(BackButton_Clicked);
        }

        protected override void OnDestroyed()
        {
	        base.OnDestroyed();

	        if (m_Screen != null)
	        {
		        m_Screen.Showing -= Screen_Showing;
		        m_Screen.Focused -= Screen_Focused;
		        m_Screen.Unfocused -= Screen_Unfocused;
		        m_Screen.Hidden -= Screen_Hidden;
	        }
        }

	    /// <summary>
	    /// Empty by default, so subclasses override only the hooks they need.
	    /// </summary>
	    protected virtual void OnScreenShowing() { }
	    protected virtual void OnScreenFocused() { }
	    protected virtual void OnScreenUnfocused() { }
	    protected virtual void OnScreenHidden() { }

        private void Screen_Showing(IUIScreenView screen)
	    {
		    OnScreenShowing();
	    }

	    private void Screen_Focused(IUIScreenView screen)
	    {
		    OnScreenFocused();
	    }

	    private void Screen_Unfocused(IUIScreenView screen)
	    {
		    OnScreenUnfocused();
	    }

	    private void Screen_Hidden(IUIScreenView screen)
	    {
		    OnScreenHidden();
	    }

        private void BackButton_Clicked(UIClickable button)
	    {
		    // Navigation state lives in the view model; this panel only asks it to step back.
		    TitleVM.GoBack();
	    }
    } // class
} // namespace
