/*
 * Gives each crowd image an endless yoyo shake of position and rotation, with random duration and
 * vibrato, and starts it fully transparent. Fade then tweens every image's alpha to a target over
 * a duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.VectorGraphics;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor
{
    public class OnboardingCrowd : MonoBehaviour
    {
        [SerializeField] private List<SVGImage> m_CrowdImages;

        public void InitCrowd()
        {
            foreach (SVGImage _CrowdImage in m_CrowdImages)
            {
                // The int Random.Range excludes its maximum, so vibrato here is 3 to 5 and
                // rotation vibrato 1 to 3. Each duration is a float from 5 to 15 seconds.
                _CrowdImage.transform.DOShakePosition(UnityEngine.Random.Range(5f, 15f), new Vector3(10, 10, 0), UnityEngine.Random.Range(3, 6), 50, true, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutBack);
                _CrowdImage.transform.DOShakeRotation(UnityEngine.Random.Range(5f, 15f), new Vector3(0, 0, 5), UnityEngine.Random.Range(1, 4), 15, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutBack);
                _CrowdImage.color = new Color(1, 1, 1, 0);
            }
        }

        public void Fade(float alpha, float duration)
        {
            foreach (SVGImage _CrowdImage in m_CrowdImages)
            {
                _CrowdImage.DOFade(alpha, duration);
            }
        }
    }
}
