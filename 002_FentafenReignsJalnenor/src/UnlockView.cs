/*
 * Shows a reward banner with a type label, a title and a background colour, sliding its holder up
 * into place; Hide just deactivates the holder.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class UnlockView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform holder;

        [SerializeField]
        private Image background;

        [SerializeField]
        private TextMeshProUGUI type;

        [SerializeField]
        private TextMeshProUGUI title;

        Coroutine showRoutine;

        public void Show(string rewardType, string rewardTitle, Color BGColor)
        {
            holder.gameObject.SetActive(true);

            type.text = rewardType;
            title.text = rewardTitle;
            background.color = BGColor;



            // Every Show puts the holder 600 units below its rest height and tweens it back to 0
            // over 0.4 s, so repeated calls restart the slide from the same point.
            holder.anchoredPosition = holder.anchoredPosition.SetY(-600);
            holder.DOAnchorPosY(0, 0.4f); 


            showRoutine = StartCoroutine(ShowRoutine());
        }

        public void Hide()
        {
            holder.gameObject.SetActive(false);
        }

        private IEnumerator ShowRoutine()
        {
            yield return new WaitForSeconds(0.25f);
        }
    }
}
