/*
 * Animates a crowd of images whose sprites and shake strength follow a four-level state. Scores
 * raise the state one level per call against thresholds from designer vars. Start sets Neutral and
 * begins a self-restarting shake for each member. Each shake reads the state when it begins, so a
 * state change alters intensity only from that member's next cycle.
 */
using System;
using UnityEngine;
using Unity.VectorGraphics;
using DG.Tweening;
using System.Collections.Generic;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class ReviewCrowd : MonoBehaviour
    {
        /// <summary>
        /// The values start at 1 because SetShake multiplies by them: Neutral gives the base
        /// strength and High four times it.
        /// </summary>
        public enum CrowdState
        {
            Neutral = 1,
            Low = 2,
            Medium = 3,
            High = 4
        }

        [SerializeField] private Transform m_CrowdParent;
        [SerializeField] private List<SVGImage> m_CrowdMembers;
        [SerializeField] private List<Sprite> m_NeutralSprites;
        [SerializeField] private List<Sprite> m_LowSprites;
        [SerializeField] private List<Sprite> m_MediumSprites;
        [SerializeField] private List<Sprite> m_HighSprites;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        private CrowdState m_CrowdState;

        private void Start()
        {
            m_CrowdState = CrowdState.Neutral;

            for (int i = 0; i < m_CrowdMembers.Count; i++)
            {
                SetShake(i);
            }
        }

        public void SetCrowdState(CrowdState crowdState)
        {
            // Setting the current state again returns early and leaves the sprites untouched.
            if (m_CrowdState == crowdState)
            {
                return;
            }

            m_CrowdState = crowdState;

            List<Sprite> _NewSprites;
            switch (crowdState)
            {
                default:
                    return;
                case CrowdState.Neutral:
                    _NewSprites = m_NeutralSprites;
                    break;
                case CrowdState.Low:
                    _NewSprites = m_LowSprites;
                    break;
                case CrowdState.Medium:
                    _NewSprites = m_MediumSprites;
                    break;
                case CrowdState.High:
                    _NewSprites = m_HighSprites;
                    break;
            }

            // Member i takes sprite i, so the chosen list must hold at least as many sprites as
            // there are members.
            for (int i = 0, _Count = m_CrowdMembers.Count; i < _Count; ++i)
            {
                m_CrowdMembers[i].sprite = _NewSprites[i];
            }
        }

        public void RegisterScore(int score)
        {
            var _NarrativeBalance = m_DesignerVars.Ref.NarrativeBalance;

            // Moves at most one level per call: Neutral to Low at RunReviewAudienceLow, Low to
            // Medium at RunReviewAudienceMedium, Medium to High at RunReviewAudienceHigh. High has
            // no case, so it stays. A Neutral crowd given a score above the High threshold only
            // reaches Low; two more qualifying calls are needed.
            switch (m_CrowdState)
            {
                default:
                    return;
                case CrowdState.Neutral:
                    if (score >= _NarrativeBalance.RunReviewAudienceLow)
                    {
                        SetCrowdState(CrowdState.Low);
                    }
                    break;
                case CrowdState.Low:
                    if (score >= _NarrativeBalance.RunReviewAudienceMedium)
                    {
                        SetCrowdState(CrowdState.Medium);
                    }
                    break;
                case CrowdState.Medium:
                    if (score >= _NarrativeBalance.RunReviewAudienceHigh)
                    {
                        SetCrowdState(CrowdState.High);
                    }
                    break;
            }
        }

        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        private void SetShake(int index)
        {
            RunReviewParameters _Feel = m_GameFeel.RunReview;

            // Strength, vibrato and randomness are all scaled by the state value. With
            // CrowdStrength 3 in Medium (value 3), the shake reaches 9 units on x and y. Each
            // cycle lasts a random 2 to 4 seconds.
            _ = m_CrowdMembers[index].transform.DOShakePosition(
                UnityEngine.Random.Range(2f, 4f),
                new Vector3((int)m_CrowdState * _Feel.CrowdStrength, (int)m_CrowdState * _Feel.CrowdStrength, 0),
                (int)m_CrowdState * _Feel.CrowdVibrato,
                (int)m_CrowdState * _Feel.CrowdRandomness,
                true, false)
            .SetLoops(1).SetEase(Ease.OutBack)
            .OnComplete(delegate
            {
                // Restarts the shake for the same member when it ends, so the chain never stops
                // and picks up any state change.
                SetShake(index);
            });
        }
    }
}
