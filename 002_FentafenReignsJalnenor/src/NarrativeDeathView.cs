/*
 * Animates the narrative screen's layout between ordinary cards and death states. Awake registers
 * the view as a service, and Start listens to the narrative view model for death and non-death
 * cards. Each Update smooths two blends toward targets: the wide blend widens the portrait canvas
 * on an end card, and the header blend grows the header and footer extras and fades their
 * backgrounds during a death transition. Layout is written only on frames when a blend actually
 * changes.
 */
using Scaffold;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class NarrativeDeathView : MonoBehaviour
    {
        [SerializeField] private RectTransform m_PortraitCanvas;
        [SerializeField] private Image m_Background;
        [SerializeField] private VerticalLayoutGroup m_HeaderLG;
        [SerializeField] private LayoutElement m_HeaderExtraLG;
        [SerializeField] private Image m_HeaderExtraBG;
        [SerializeField] private LayoutElement m_HeaderNotchBuffer;
        [SerializeField] private VerticalLayoutGroup m_FooterLG;
        [SerializeField] private LayoutElement m_FooterExtraLG;
        [SerializeField] private Image m_FooterExtraBG;
        [SerializeField] private LayoutElement m_FooterNotchBuffer;

        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<BackgroundManager> m_BackgroundManager;
        
        /// <summary>
        /// Set by a death card and cleared by a non-death card; this is the only input to the wide
        /// blend.
        /// </summary>
        private bool m_IsEndCard;
        /// <summary>
        /// Each velocity belongs to SmoothDamp and must persist between frames alongside its blend.
        /// </summary>
        private float m_WideBlend;
        private float m_WideVelocity;
        private float m_HeaderBlend;
        private float m_HeaderVelocity;
        
        protected void Awake()
        {
            Services.Register(this);
        }

        protected void Start()
        {
            NarrativeVM.IsActive.Bind(NarrativeVM_IsActiveChanged);
            NarrativeVM.DeathCardShown += NarrativeVM_DeathCardShown;
            NarrativeVM.NonDeathCardShown += NarrativeVM_NonDeathCardShown;
        }

        protected void OnDestroy()
        {
            Services.Unregister(this);
            
            // Skips unsubscribing when the view model can no longer be resolved.
            if (NarrativeVM != null)
            {
                NarrativeVM.IsActive.Unbind(NarrativeVM_IsActiveChanged);
                NarrativeVM.DeathCardShown -= NarrativeVM_DeathCardShown;
                NarrativeVM.NonDeathCardShown -= NarrativeVM_NonDeathCardShown;
            }
        }

        protected void Update()
        {
            UpdateWide();
            UpdateHeader();
        }

        private void UpdateWide()
        {
            var targetWideBlend = m_IsEndCard ? 1f : 0f;
            // Widening takes 0.5 s, while narrowing back snaps in 0.1 s.
            var time = m_IsEndCard ? 0.50f : 0.10f;
            var wideBlend = Mathf.SmoothDamp(m_WideBlend, targetWideBlend, ref m_WideVelocity, time, float.MaxValue, Time.deltaTime);
            // Once the blend has settled, frames skip the layout writes.
            if (m_WideBlend != wideBlend)
            {
                m_WideBlend = wideBlend;
                var xLimit = m_PortraitCanvas.transform.parent.GetRT().sizeDelta.x;
                // Blend 0 gives a width of 1080, and blend 1 fills the parent; for example, blend
                // 0.5 with a parent width of 1440 gives 1260.
                var targetWidth = Mathf.Lerp(1080f, xLimit, m_WideBlend);
                m_PortraitCanvas.sizeDelta = m_PortraitCanvas.sizeDelta.SetX(targetWidth);
            }
        }

        private void UpdateHeader()
        {
            var isDeathTransition = IsDeathTransition;
            const float time = 0.10f;
            var contentBlend = Mathf.SmoothDamp(m_HeaderBlend, isDeathTransition ? 1f : 0f, ref m_HeaderVelocity, time, float.MaxValue, Time.deltaTime);
            if (m_HeaderBlend != contentBlend)
            {
                m_HeaderBlend = contentBlend;
                // The height is 300 plus the notch buffer, scaled by the blend; a missing buffer
                // counts as 0. Blend 0.5 with an 80 notch gives 150 + 40 = 190.
                var headerDiff = (int)(contentBlend * 300f) + (int)(contentBlend * m_HeaderNotchBuffer.Ref()?.preferredHeight ?? 0f);
                var footerDiff  = (int)(contentBlend * 300f) + (int)(contentBlend * m_FooterNotchBuffer.Ref()?.preferredHeight ?? 0f);
                if (m_HeaderLG != null)
                {
                    // The negative padding and the extra element's height use the same amount, so
                    // the content shifts by what the extra element gains.
                    m_HeaderLG.padding.top = - headerDiff;
                }

                if (m_HeaderExtraLG != null)
                {
                    m_HeaderExtraLG.preferredHeight = headerDiff;
                }

                if (m_FooterLG != null)
                {
                    m_FooterLG.padding.bottom = -footerDiff;
                }
                    
                if (m_FooterExtraLG != null)
                {
                    m_FooterExtraLG.preferredHeight = footerDiff;
                }

                // Only the alpha follows the blend; the RGB values of each background are kept.
                m_Background.Ref()?.SetColour(m_Background.color.SetA(contentBlend));
                m_HeaderExtraBG.Ref()?.SetColour(m_HeaderExtraBG.color.SetA(contentBlend));
                m_FooterExtraBG.Ref()?.SetColour(m_FooterExtraBG.color.SetA(contentBlend));
            }
        }

        private void NarrativeVM_IsActiveChanged(bool isVisible)
        {
        }
        
        private void NarrativeVM_DeathCardShown(DeathType deathType, bool isNewDeath)
        {
            m_IsEndCard = true;
            // A death card also puts the background manager into its inter-reigns state.
            BackgroundManager.EnterInterReigns();
        }
        
        private void NarrativeVM_NonDeathCardShown()
        {
            m_IsEndCard = false;
        }

        /// <summary>
        /// Reads as false while the view model is unavailable, so the header blend eases back to
        /// zero.
        /// </summary>
        private bool IsDeathTransition => m_NarrativeVM.Ref?.IsDeathTransition ?? false;

        private INarrativeViewModel NarrativeVM => m_NarrativeVM.Ref;

        private IGameModel GameModel => m_GameModel.Ref;

        private BackgroundManager BackgroundManager =>
            m_BackgroundManager.Ref;
    }
}
