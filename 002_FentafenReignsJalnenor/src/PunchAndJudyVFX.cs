/*
 * Spawns a stick for its configured type, raises it from YStart to YEnd, rocks it JiggleCount
 * times, lowers it and then destroys itself, with each phase length randomised. The sequence
 * pauses while the compendium is active and resumes when it closes. A narrative exit ends the
 * effect early through the same teardown.
 */
using DG.Tweening;
using UnityEngine;
using Scaffold;
using Unity.VectorGraphics;

namespace Fentafen.Reigns.Jalnenor
{
    public class PunchAndJudyVFX : MonoBehaviour
    {
        [SerializeField]
        private PunchAndJudyType m_PunchAndJudyType;
        [SerializeField]
        private PunchAndJudyStick m_StickPrefab;

        private ServiceRef<CompendiumViewModel> m_CompendiumVM;
        private ServiceRef<INarrativeViewModel> m_NarrativeVM;

        private Sequence m_Sequence;
        private PunchAndJudyStick m_Stick;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private PunchAndJudyParameters m_Feel => m_DesignerVars.Ref.GameFeel.PunchAndJudy;

        private void Start()
        {
            m_CompendiumVM.Ref.IsActive.Bind(CompendiumVM_IsActiveChanged);
            m_NarrativeVM.Ref.NarrativeExited += DestroyVFX;
            CreateStick();
            TriggerSequence();
        }

        /// <summary>
        /// XPositions is indexed by the type value, so it needs an entry per type; the stick starts
        /// tilted by JiggleAngle.
        /// </summary>
        private void CreateStick()
        {
            m_Stick = GameObject.Instantiate(m_StickPrefab, transform);
            m_Stick.SetStickType(m_PunchAndJudyType);
            Vector3 pos = m_Stick.transform.localPosition.SetY(m_Feel.YStart);
            pos.x = m_Feel.XPositions[(int)m_PunchAndJudyType];
            m_Stick.transform.localPosition = pos;
            m_Stick.transform.rotation = Quaternion.Euler(0, 0, m_Feel.JiggleAngle);
            m_Stick.GetComponentInChildren<SVGImage>();
        }

        private void TriggerSequence()
        {
            m_Sequence = DOTween.Sequence();
            float start = 0.0f;
            float duration = RandomiseTime(m_Feel.IntroDuration);
            m_Sequence.Insert(start, m_Stick.transform.DOLocalMoveY(m_Feel.YEnd, duration).SetEase(m_Feel.IntroEase));
            start += duration;
            float totalSpan = m_Feel.ActiveTime;
            // With ActiveTime 2 and JiggleCount 4, each jiggle tween lasts 0.5 seconds.
            float jiggleDuration = totalSpan / m_Feel.JiggleCount;
            // The first jiggle goes to minus JiggleAngle and each later one flips sign.
            float jiggleDirection = -1;
            for (int i = 0; i < m_Feel.JiggleCount; ++i)
            {
                m_Sequence.Insert(start, m_Stick.transform.DOLocalRotate(new Vector3(0, 0, m_Feel.JiggleAngle*jiggleDirection), jiggleDuration).SetEase(m_Feel.JiggleEase));
                jiggleDirection *= -1;
                // Only the start offset is randomised, so neighbouring jiggles may overlap or
                // leave a gap.
                start += RandomiseTime(jiggleDuration);
            }
            duration = RandomiseTime(m_Feel.ExitDuration);
            m_Sequence.Insert(start, m_Stick.transform.DOLocalMoveY(m_Feel.YStart, duration).SetEase(m_Feel.ExitEase));
            start += duration;
            m_Sequence.InsertCallback(start, DestroyVFX);
        }

        /// <summary>
        /// With RandomTimeScale 0.2, a time of 1 becomes a value between 0.8 and 1.2.
        /// </summary>
        private float RandomiseTime(float time)
        {
            return time * Random.Range(1.0f - m_Feel.RandomTimeScale, 1.0f + m_Feel.RandomTimeScale);
        }

        /// <summary>
        /// Reached from the final callback or NarrativeExited; both handlers are removed before the
        /// objects are destroyed.
        /// </summary>
        private void DestroyVFX()
        {
            m_Sequence?.Kill();
            m_Sequence = null;
            m_CompendiumVM.Ref.IsActive.Unbind(CompendiumVM_IsActiveChanged);
            m_NarrativeVM.Ref.NarrativeExited -= DestroyVFX;
            Destroy(m_Stick);
            Destroy(gameObject);
        }

        /// <summary>
        /// A visible compendium pauses a playing sequence and a hidden one resumes it; after
        /// teardown the null sequence makes this return at once.
        /// </summary>
        private void CompendiumVM_IsActiveChanged(bool isVisible)
        {
            if (m_Sequence == null)
            {
                return;
            }
            if (isVisible)
            {
                if (m_Sequence.IsPlaying())
                {
                    m_Sequence.Pause();
                }
            }
            else
            {
                if (!m_Sequence.IsPlaying())
                {
                    m_Sequence.Play();
                }
            }
        }
    }
}
