/*
 * Animates blinking on an eyes image. Restart stops any running loop, shows the open-eyes sprite
 * and starts a coroutine. That coroutine repeats forever: it waits 2 to 6 seconds, shows the blink
 * sprite for 0.05 to 0.1 seconds, then restores the eyes. Stop ends the loop, so each instance
 * runs at most one loop.
 */
using System;
using System.Collections;
using UnityEngine;
using Unity.VectorGraphics;
using Framework;

namespace Fentafen.Reigns.Jalnenor
{
    public class CardBlinks
    {
        private Sprite m_Eyes;
        private Sprite m_Blink;
        
        private readonly SVGImage m_EyesImage;
        private Coroutine m_BlinkCoroutine;
        private Vector2 m_Position;

        public CardBlinks(SVGImage eyesImage)
        {
            m_EyesImage = eyesImage;
        }

        public void Restart(Sprite eyes, Sprite blink)
        {
            Stop();
            m_EyesImage.sprite = eyes;
            m_BlinkCoroutine = CoroutineUtils.StartCoroutine(Blink_Coroutine(eyes, blink));
        }

        public void Stop()
        {
            if (m_BlinkCoroutine != null) CoroutineUtils.StopCoroutine(m_BlinkCoroutine);
            // Clearing the handle makes a second Stop call do nothing.
            m_BlinkCoroutine = null;
        }

        private IEnumerator Blink_Coroutine(Sprite eyes, Sprite blink)
        {
            while (true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 6f));

                // With no blink sprite the open eyes stay shown, and the loop only waits.
                if (blink != null) m_EyesImage.sprite = blink;

                yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.1f));

                m_EyesImage.sprite = eyes;
            }
            // ReSharper disable once IteratorNeverReturns
        }
    }
}
