/*
 * This animates a fallback position for the narrative inputs as a slow horizontal sway while this
 * object is active, and resets it to zero when it deactivates. The object registers itself as a
 * service and hides itself on awake, so it only runs once something activates it. Activation
 * restarts the sway from zero.
 */
using System.Collections;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class NarrativeInputsTutorial : LifecycleBehaviour
    {
        ServiceRef<INarrativeInputs> m_NarrativeInputs;
        float m_X;
        float m_Time;

        Coroutine m_Coroutine;

        protected override void OnAwake()
        {
            base.OnAwake();
            Services.Register(this);
            gameObject.SetActive(false);
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            Services.Unregister(this);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            m_X = 0;
            m_Time = 0;
            NarrativeInputs.FallbackPosition = Vector2.zero;
            m_Coroutine = StartCoroutine(Tutorial_Coroutine());
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_X = 0;
            m_Time = 0;
            NarrativeInputs.FallbackPosition = Vector2.zero;
        }



        IEnumerator Tutorial_Coroutine()
        {
            while (true)
            {
                m_Time += Time.deltaTime;
                // This eases toward a target of sin(time) × 0.5, so x stays between -0.5 and 0.5.
                // With a deltaTime of 0.02, x covers 2% of the remaining gap each frame, which
                // smooths the sine.
                m_X = Mathf.Lerp(m_X, Mathf.Sin(m_Time) * 0.5f, Time.deltaTime);
                Vector2 fallback = new Vector2(m_X, 0);
                if (NarrativeInputs != null)
                {
                    NarrativeInputs.FallbackPosition = fallback;
                }
                yield return null;
            }
        }


        INarrativeInputs NarrativeInputs => m_NarrativeInputs.Ref;
    }
}
