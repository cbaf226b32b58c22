/*
 * Animates a curtain transform's Y scale to lower or raise it when the curtain manager service
 * asks, and reports each finished motion through the CurtainLowered and CurtainRaised events.
 * Timings, eases and the dropped scale are read from the designer game-feel values each time they
 * are used. Start subscribes to the manager and snaps the curtain to raised, which fires
 * CurtainRaised once and deactivates the object.
 */
using DG.Tweening;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CurtainView : MonoBehaviour
    {
        public delegate void CurtainRaisedDelegate();
        public event CurtainRaisedDelegate CurtainRaised;

        public delegate void CurtainLoweredDelegate();
        public event CurtainLoweredDelegate CurtainLowered;

        [SerializeField] private Transform m_Curtain;

        private ServiceRef<CurtainManager> m_CurtainManager;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private CurtainParameters m_Feel => m_DesignerVars.Ref.GameFeel.Curtain;

        protected void Start()
        {
            m_CurtainManager.Ref.RaiseCurtain += Hide;
            m_CurtainManager.Ref.LowerCurtain += Show;

            Hide(true);
        }

        private void OnCurtainRaised()
        {
            CurtainRaised?.Invoke();
            // Because the object is deactivated after raising, Show must reactivate it before
            // animating.
            gameObject.SetActive(false);
        }

        private void OnCurtainLowered()
        {
            CurtainLowered?.Invoke();
        }

        private void Show(bool instant = false)
        {
            gameObject.SetActive(true);

            if (instant)
            {
                m_Curtain.localScale = new Vector3(1f, m_Feel.DroppedScale, 1f);
                CurtainLowered?.Invoke();
                return;
            }

            Sequence sequence = DOTween.Sequence();

            sequence.Insert(0f, m_Curtain.DOScaleY(m_Feel.DroppedScale, m_Feel.DropTime)
                .SetEase(m_Feel.DropEase));

            // The callback is placed at DropTime, so listeners receive CurtainLowered only once
            // the scale tween has finished.
            sequence.InsertCallback(m_Feel.DropTime, OnCurtainLowered);
        }

        private void Hide(bool instant = false)
        {
            if (instant)
            {
                m_Curtain.localScale = new Vector3(1f, 0f, 1f);
                OnCurtainRaised();
                return;
            }

            Sequence sequence = DOTween.Sequence();

            sequence.Insert(0f, m_Curtain.DOScaleY(0f, m_Feel.RaiseTime)
                .SetEase(m_Feel.RaiseEase));

            // In the same way, CurtainRaised fires and the object deactivates only after the
            // RaiseTime scale tween ends.
            sequence.InsertCallback(m_Feel.RaiseTime, OnCurtainRaised);
        }
    }
}
