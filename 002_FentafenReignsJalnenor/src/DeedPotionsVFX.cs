/*
 * Keeps releasing clickable bubbles that rise from below the view while the count of live bubbles
 * stays under MaxBubbles. The spawn loop, each bubble's completion callback and Bubble_Clicked all
 * share m_BubbleCount. Spawning raises it, and a bubble lowers it once, either when it reaches the
 * top and is destroyed or when it is clicked and destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using UnityEngine;
using UnityEngine.UI;

public class DeedPotionsVFX : MonoBehaviour
{
    [SerializeField]
    private GameObject _bubble;

    private ServiceRef<DesignerVarsComponent> m_DesignerVars;
    VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;

    int m_BubbleCount;

    private void Start()
    {
        StartCoroutine(DeedPotionsVFXCoroutine());
    }

    private IEnumerator DeedPotionsVFXCoroutine()
    {
        m_BubbleCount = 0;

        // The condition is checked once per spawn, and once it is false the loop ends for good,
        // even if bubbles pop later.
        while (m_BubbleCount < m_GameFeel.MaxBubbles)
        {
            m_BubbleCount++;

            //spawn a bubble!
            GameObject bubble = Instantiate(_bubble, transform);
            UIClickable button = bubble.GetComponent<UIClickable>();
            button?.Clicked.AddListener(Bubble_Clicked);

            float bubbleScale = Random.Range(0.5f, 1.5f);
            bubble.transform.localScale = new Vector3(bubbleScale, bubbleScale, 1.0f);

            bubble.transform.localPosition = new Vector3(Random.Range(-1100.0f, 1100.0f), -1100.0f, 0.0f);

            //squash and stretch animation
            bubble.transform.DOScaleX(bubbleScale + (bubbleScale * 0.2f), Random.Range(0.5f, 2.5f)).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            // The X and Y loops use separate random durations, so the two axes drift out of phase.
            bubble.transform.DOScaleY(bubbleScale + (bubbleScale * 0.2f), Random.Range(0.5f, 2.5f)).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);

            //float up to the surface
            Sequence bubbleSequence = DOTween.Sequence();
            bubbleSequence.Append(bubble.transform.DOLocalMoveY(1500.0f, Random.Range(m_GameFeel.BubbleMinLifespan, m_GameFeel.BubbleMaxLifespan)).SetEase(Ease.OutCubic));
            bubbleSequence.SetTarget(bubble);
            bubbleSequence.OnComplete(() =>
            {
                button?.Clicked.RemoveListener(Bubble_Clicked);
                // A clicked bubble is already destroyed and compares equal to null, so the counter
                // is not lowered a second time.
                if (bubble != null)
                {
                    Destroy(bubble);
                    m_BubbleCount--; //not clicked
                }
            });

            yield return new WaitForSeconds(Random.Range(m_GameFeel.BubbleMinInterval, m_GameFeel.BubbleMaxInterval));
        }
    }

    private void Bubble_Clicked(UIClickable bubble)
    {
        DOTween.Kill(gameObject);

        bubble.Clicked.RemoveListener(Bubble_Clicked);
        Destroy(bubble.gameObject);

        m_BubbleCount--;
    }
}
