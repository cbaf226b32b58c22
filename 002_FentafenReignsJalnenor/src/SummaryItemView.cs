/*
 * Exposes the details, score and multiplier labels of one summary row as string properties, so
 * callers read and write the shown text directly.
 */
using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class SummaryItemView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI detailsTMP;

        [SerializeField]
        private TextMeshProUGUI scoreTMP;

        [SerializeField]
        private TextMeshProUGUI multTMP;

        public string DetailsText { get => detailsTMP.text; set => detailsTMP.text = value; }
        public string ScoreText { get => scoreTMP.text; set => scoreTMP.text = value; }
        public string MultText { get => multTMP.text; set => multTMP.text = value; }
    }
}
