/*
 * Holds an unlocked deed card that starts hidden, with no star rating showing, and reveals it with
 * a flip. Setup stores the sprite, objective index and texts. The first Unlock call flips the card
 * and swaps in the deed's frame, star rating and image at the midpoint before calling the
 * callback. Later calls skip the animation and invoke the callback at once.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class UnlockCardView : MonoBehaviour
    {
        [SerializeField]
        private ObjectiveCardView m_ObjectiveCardView;

        [SerializeField]
        private Canvas m_CardCanvas;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        bool m_Unlocked;

        int m_ObjectiveIndex;
        string m_DeedTitle;
        string m_DeedEffect;
        string m_DeedObjective;
        Sprite m_DeedSprite;

        [SerializeField]
        private SoundEffect m_CardFlippedSFX;

        public string DeedTitle => m_DeedTitle;

        public string DeedEffect => m_DeedEffect;

        public string DeedObjective => m_DeedObjective;

        public Canvas CardCanvas => m_CardCanvas;

        public CanvasGroup CardCanvasGroup => m_CanvasGroup;

        public ObjectiveCardView ObjectiveCard => m_ObjectiveCardView;

        private void Start()
        {
            m_Unlocked = false;
            m_ObjectiveCardView.ShowStarRating(false);
            m_CanvasGroup.alpha = 0;
        }

        public void Setup(Sprite sprite, int objectiveIndex, string objectiveTitle, string objectiveEffect, string objectiveObjective)
        {
            m_DeedSprite = sprite;
            m_ObjectiveIndex = objectiveIndex;
            m_DeedTitle = objectiveTitle;
            m_DeedEffect = objectiveEffect;
            m_DeedObjective = objectiveObjective;
        }

        /// <summary>
        /// Each call invokes onFlip once: at the flip midpoint the first time, and immediately on
        /// every later call.
        /// </summary>
        public void Unlock(Action onFlip)
        {
            if (m_Unlocked)
            {
                onFlip?.Invoke();
                return;
            }

            m_Unlocked = true;
            FlipCard(onFlip);
        }

        /// <summary>
        /// The sound plays at the start. The card then squashes to zero width over 0.25 s with
        /// InCubic, its content is swapped at 0.25 s, and it widens back to full width by 0.5 s
        /// with OutCubic.
        /// </summary>
        private void FlipCard(Action onFlip)
        {
            var sequence = DOTween.Sequence();

            // First half of the flip
            float time = 0;
            Ease animEase = Ease.InCubic;
            Ease animEase2 = Ease.OutCubic;
            float timeToFlip = 0.25f;

            m_CardFlippedSFX.Play();

            sequence.Insert(time, m_ObjectiveCardView.transform
                             .DOScaleX(0, timeToFlip)
                             .SetEase(animEase));
            time += timeToFlip;

            // The swap happens while the card is edge-on at zero width, so the change in content
            // is never visible.
            sequence.InsertCallback(time, () => ShowDeedImage(m_DeedSprite, onFlip));

            // Second half of the flip
            sequence.Insert(time, m_ObjectiveCardView.transform
                             .DOScaleX(1, timeToFlip)
                             .SetEase(animEase2));
            time += timeToFlip;
        }

        private void ShowDeedImage(Sprite sprite, Action onFlip)
        {
            var deedEffectManager = Services.Get<DeedEffectManager>();
            // Requires DeedEffectManager to return a model for this index, since its Parameters
            // are read directly.
            var model = deedEffectManager.Get((ObjectiveType)m_ObjectiveIndex);
            ObjectiveFrame objectiveFrame = model.Parameters.frame;

            m_ObjectiveCardView.SetFrame(objectiveFrame);
            m_ObjectiveCardView.ShowFrame();
            m_ObjectiveCardView.ObjectiveIndex = m_ObjectiveIndex;
            m_ObjectiveCardView.RefreshStarRating();
            m_ObjectiveCardView.ShowStarRating();

            m_ObjectiveCardView.SetCardImage(sprite);
            onFlip?.Invoke();
        }
    }
}
