/*
 * Plays a grow, shake and shrink highlight on a footer deed, with sizes and timings from designer
 * settings. It also offsets its visual child for tilt feedback.
 */
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using UnityEngine;
using Scaffold;

public class DeedHighlight : MonoBehaviour
{
    private ServiceRef<DesignerVarsComponent> m_DesignerVars = new ServiceRef<DesignerVarsComponent>();
    private GameFeel GameFeel => m_DesignerVars.Ref.GameFeel;

    [SerializeField] private Transform m_Visual;
    
    private Sequence m_HighlightSequence;
    
    public void TriggerShake()
    {
        // Killing the previous sequence and resetting to base scale makes a repeated trigger
        // restart instead of stacking. With base 1 and amount 0.2 the deed goes from 1 to 1.2,
        // shakes, then returns to 1.
        m_HighlightSequence?.Kill();
        m_HighlightSequence = DOTween.Sequence();

        var footerHighlight = GameFeel.FooterHighlight;
        
        var smallScale = new Vector3(GameFeel.FooterDeeds.baseScale, GameFeel.FooterDeeds.baseScale, 1f);
        var biggerScale = new Vector3(GameFeel.FooterDeeds.baseScale + footerHighlight.highlightScaleAmount, GameFeel.FooterDeeds.baseScale + footerHighlight.highlightScaleAmount, 1f);
        
        transform.localScale = smallScale;
        
        m_HighlightSequence.Append(transform.DOScale(biggerScale, footerHighlight.highlightScaleTime)).SetEase(Ease.OutBack);
        m_HighlightSequence .Append(transform.DOShakePosition(footerHighlight.highlightShakeTime, strength : footerHighlight.highlightShakeAmount));
        m_HighlightSequence.Append(transform.DOScale(smallScale, footerHighlight.highlightScaleTime)).SetEase(Ease.OutBack);
    }
    
    public void ApplyTiltFeedback(Vector3 tiltFeedback)
    {
        // Tilt feedback is ignored when no visual is assigned.
        if (m_Visual == null)
            return;
        
        m_Visual.transform.localPosition = tiltFeedback;
    }
}
