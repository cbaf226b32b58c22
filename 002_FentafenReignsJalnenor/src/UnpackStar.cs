/*
 * Draws a star toward a target transform on every physics step, with its speed taken from the run
 * review game-feel parameters.
 */
using DG.Tweening;
using Scaffold;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class UnpackStar : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_StarSprite;

        private Transform m_Target;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        RunReviewParameters m_Feel;

        private void Start()
        {
            m_Feel = m_GameFeel.RunReview;
        }

        private void FixedUpdate()
        {
            // Moves 1% of the remaining offset times ScoreParticleSpeed; at speed 5 with 100 units
            // left it moves 5 units, so the star slows as it nears. SetTarget must be called
            // before the first physics step.
            Vector3 v = m_Target.position - transform.position;
            v *= 0.01f;
            transform.position += v * m_Feel.ScoreParticleSpeed;
        }

        public void SetTarget(Transform target)
        {
            m_Target = target;
        }

        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
    }
}
