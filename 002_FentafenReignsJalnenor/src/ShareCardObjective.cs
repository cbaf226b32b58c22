/*
 * Shows one objective row on the share card. Hide blanks the title and stars, and Show sets the
 * title, fades it in and activates the first numStars stars one at a time, each with a punch.
 */
using System.Collections.Generic;
using DG.Tweening;
using Scaffold;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class ShareCardObjective : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI m_TitleText;
        [SerializeField] private List<Transform> m_Stars;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars = new ServiceRef<DesignerVarsComponent>();
        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        EndingParameters m_Feel;

        /// <summary>
        /// Show reads m_Feel, so Start must have run before it.
        /// </summary>
        public void Start() {
            m_Feel = m_GameFeel.Ending;
        }

        public void Show(string title, int numStars) {
            m_TitleText.text = title;

            StartCoroutine(ShowCoroutine(numStars));
        }

        public void Hide() {
            m_TitleText.color = new Color(1,1,1,0);
            foreach (Transform star in m_Stars) {
                star.gameObject.SetActive(false);
            }
        }

        private System.Collections.IEnumerator ShowCoroutine(int numStars) {
            m_TitleText.DOFade(1, m_Feel.TextFadeInTime);

            int count = 0;

            foreach (Transform star in m_Stars) {
                // This wait runs for every star in the list, shown or not, so the coroutine lasts
                // the list length times ObjectiveStarsInterval: three stars at 0.2 s take 0.6 s
                // even when only one is shown.
                yield return new WaitForSeconds(m_Feel.ObjectiveStarsInterval);
                if (count < numStars) {
                    star.gameObject.SetActive(true);
                    yield return null;
                    star.DOPunchScale(
                        new Vector3(1f, 1f, 0f),
                        m_Feel.SpacingPause,
                        3,
                        1
                    );
                    ++count;
                }
            }

            yield break;
        }
    }
}
