/*
 * Exposes a serialized canvas group through the CandleCanvasGroup property.
 */
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class FeatherView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;

        public CanvasGroup CandleCanvasGroup => m_CanvasGroup;
    }
}
