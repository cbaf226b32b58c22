/*
 * Spawns rising, pulsing bubbles under this object for as long as it exists, with timing and caps
 * read from the VFX settings on DesignerVarsComponent. A coroutine started in Start loops forever:
 * it waits a random interval, then adds a bubble if the live count is under MaxBubbles. The count
 * goes down when a bubble finishes rising or is clicked, and a click pops the bubble with a sound.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using UnityEngine;

public class DeedBathedVFX : MonoBehaviour
{
    [SerializeField] private GameObject _bubble;
    [SerializeField] private SoundEffect m_BubblePopSfx;
    private ServiceRef<DesignerVarsComponent> m_DesignerVars = new ServiceRef<DesignerVarsComponent>();
    private VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;
    private int m_BubbleCount;

    private void Start()
    {
        StartCoroutine(DeedBathedVFXCoroutine());
    }

    private IEnumerator DeedBathedVFXCoroutine()
    {
        m_BubbleCount = 0;

        while (true)
        {
            var waitingTime = Random.Range(m_GameFeel.BubbleMinInterval, m_GameFeel.BubbleMaxInterval);
            
            yield return new WaitForSeconds(waitingTime);
            
            if (m_BubbleCount < m_GameFeel.MaxBubbles)
            {
                m_BubbleCount++;
                // Bubbles are children of this object, so they are destroyed along with it.
                var bubble = Instantiate(_bubble, transform);
                var button = bubble.GetComponent<UIClickable>();
                button.Ref()?.Clicked.AddListener(Bubble_Clicked);

                var bubbleScale = Random.Range(0.5f, 1.5f);
                bubble.transform.localScale = new Vector3(bubbleScale, bubbleScale, 1f);
                bubble.transform.localPosition = new Vector3(Random.Range(-1100f, 1100f), -1100f, 0f);
                
                // Each axis pulses between its base scale and 20% larger at its own random speed,
                // so a scale of 1.2 pulses to 1.44. SetLink stops these endless loops when the
                // bubble is destroyed.
                bubble.transform.DOScaleX(bubbleScale + (bubbleScale * 0.2f), Random.Range(0.5f, 2.5f)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetLink(bubble);
                bubble.transform.DOScaleY(bubbleScale + (bubbleScale * 0.2f), Random.Range(0.5f, 2.5f)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetLink(bubble);
                
                var seqTween = DOTween.Sequence().SetLink(bubble);
                // The bubble rises from y -1100 to 1500 over a random lifespan, and reaching the
                // top destroys it and frees a slot.
                seqTween.Append(bubble.transform.DOLocalMoveY(1500f, Random.Range(m_GameFeel.BubbleMinLifespan, m_GameFeel.BubbleMaxLifespan)).SetEase(Ease.InSine));
                seqTween.OnComplete(() =>
                    {
                        button.Ref()?.Clicked.RemoveListener(Bubble_Clicked);
                        if (bubble != null)
                        {
                            DOTween.Kill(bubble);
                            Destroy(bubble);
                            m_BubbleCount--;
                        }
                    });
            }
        }
    }

    private void Bubble_Clicked(UIClickable bubble)
    {
        DOTween.Kill(gameObject);
        bubble.Clicked.RemoveListener(Bubble_Clicked);
        Destroy(bubble.gameObject);
        m_BubblePopSfx.Ref()?.Play();
        m_BubbleCount--;
    }

}
