/*
 * Drives the splash screen from its view model: the component registers itself as a service for
 * its lifetime, mirrors the view model's IsActive flag onto its own GameObject's active state, and
 * plays a "Start" animation whose completion is reported back through Complete.
 */
using Scaffold;
using Scaffold.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class SplashScreenView : MonoBehaviour
    {
        [SerializeField]
        private UIAnimations m_Animation;

        [SerializeField]
        private CanvasGroup m_Fade;

        [SerializeField]
        private GameObject m_TorvovikScreen;

        [SerializeField]
        private GameObject m_FentafenScreen;

        [SerializeField]
        private GameObject m_ReignsScreen;

        #region MonoBehaviour API

        protected void Awake()
        {
            Services.Register(this);
        }

        protected void Start()
        {
            SplashScreenViewModel viewModel = Services.Get<SplashScreenViewModel>(false);
            // Each change of IsActive shows or hides this whole GameObject through
            // ViewModel_IsActiveChanged.
            viewModel.IsActive.Bind(ViewModel_IsActiveChanged);

            // If Ref() yields null, no animation plays and this view never calls Complete.
            m_Animation.Ref()?.PlayAction("Start", false, ActionCompleteHandler);
            return;

            void ActionCompleteHandler()
            {
                viewModel.Complete();
            }
        }

        protected void OnDestroy()
        {
            // Undoes the registration made in Awake, so Services drops this instance when it is
            // destroyed.
            Services.Unregister(this);
        }

        #endregion

        private void Show()
        {
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void ViewModel_IsActiveChanged(bool isVisible)
        {
            if (isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
