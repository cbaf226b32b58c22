/*
 * Drives the header strip above the narrative. Its button opens the compendium, and a tooltip
 * cycles through the four header categories (human, nonhuman, sorcerer, monster) on left and right
 * navigation. DisplayTooltip restarts a coroutine that records the header, moves a bouncing
 * indicator under the matching slot, fills in the localised text, selects the tooltip and waits
 * for continue input before hiding it. m_TooltipHeaderType is the state shared between that
 * coroutine and the navigation handlers. When a narrative view model exists, the header shows on
 * narrative resume and hides on exit.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold.UI;
using UnityEngine;
using UnityEngine.Serialization;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class NarrativeHeaderView : MonoBehaviour
    {
        [SerializeField] private UIComponent m_HeaderButton;
        [FormerlySerializedAs("tooltip")]
        [SerializeField] private UIComponent m_Tooltip;
        [FormerlySerializedAs("headerIndicator")]
        [SerializeField] private Transform m_HeaderIndicator;
        [FormerlySerializedAs("headerIndicatorParents")]
        [SerializeField] private List<Transform> m_HeaderIndicatorParents;
        [FormerlySerializedAs("tooltipText")]
        [SerializeField] private TMPro.TextMeshProUGUI m_TooltipText;

        private Scaffold.ServiceRef<CompendiumViewModel> m_CompendiumVM;
        private Scaffold.ServiceRef<NarrativeViewModel> m_NarrativeVM;
        private Scaffold.ServiceRef<IContinueInputs> m_ContinueInputs;
        /// <summary>
        /// Kept so a new tooltip request can stop the previous wait loop before starting another.
        /// </summary>
        private Coroutine m_TooltipCoroutine;
        /// <summary>
        /// Last header shown; left and right navigation step from it.
        /// </summary>
        private HeaderType m_TooltipHeaderType;

        private void Awake()
        {
            // The tooltip starts hidden until DisplayTooltip opens it.
            m_Tooltip.Ref()?.gameObject.SetActive(false);
        }

        protected void Start()
        {
            m_HeaderButton.Ref()?.Clicked.AddListener(HeaderButton_Clicked);
            // The narrative view model may be absent (a sandbox runs its own stand-in for it).
            if (m_NarrativeVM.HasRef)
            {
                m_NarrativeVM.Ref.NarrativeResumed += NarrativeVM_NarrativeResumed;
                m_NarrativeVM.Ref.NarrativeExited += NarrativeVM_NarrativeExited;
            }
            // Unlike the header button, the tooltip is used without Ref(), so it must be assigned
            // in the inspector.
            m_Tooltip.Navigable.LeftNavigated += Tooltip_LeftNavigated;
            m_Tooltip.Navigable.RightNavigated += Tooltip_RightNavigated;
        }

        protected void OnDestroy()
        {
            m_HeaderButton.Ref()?.Clicked.RemoveListener(HeaderButton_Clicked);
            if (m_NarrativeVM.HasRef)
            {
                m_NarrativeVM.Ref.NarrativeResumed -= NarrativeVM_NarrativeResumed;
                m_NarrativeVM.Ref.NarrativeExited -= NarrativeVM_NarrativeExited;
            }
            m_Tooltip.Navigable.LeftNavigated -= Tooltip_LeftNavigated;
            m_Tooltip.Navigable.RightNavigated -= Tooltip_RightNavigated;
        }

        private void OnDisable()
        {
            // Unity stops this object's coroutines when it is disabled, so the coroutine's own
            // hide step would never run; the tooltip is hidden here instead.
            m_Tooltip.gameObject.SetActive(false);
        }

        public void DisplayTooltip(HeaderType headerType)
        {
            // Only one loop may wait for continue; otherwise the older loop would hide the newer
            // header when continue is pressed.
            if (m_TooltipCoroutine != null)
                StopCoroutine(m_TooltipCoroutine);

            m_TooltipCoroutine = StartCoroutine(Tooltip_Coroutine(headerType));
        }

        private void HeaderButton_Clicked(UIClickable button)
        {
            m_CompendiumVM.Ref?.Open();
        }

        private void NarrativeVM_NarrativeResumed(System.Action onComplete)
        {
            gameObject.SetActive(true);
        }

        private void NarrativeVM_NarrativeExited()
        {
            gameObject.SetActive(false);
        }

        private void Tooltip_LeftNavigated(UINavigable.NavigationResult result)
        {
            // Wraps around, relying on the enum order human to monster: stepping left from human
            // drops below human and becomes monster.
            HeaderType headerToShow = m_TooltipHeaderType - 1;
            if (headerToShow < HeaderType.human) headerToShow = HeaderType.monster;
            DisplayTooltip(headerToShow);
        }

        private void Tooltip_RightNavigated(UINavigable.NavigationResult result)
        {
            // Stepping right from monster goes past it and wraps to human.
            HeaderType headerToShow = m_TooltipHeaderType + 1;
            if (headerToShow > HeaderType.monster) headerToShow = HeaderType.human;
            DisplayTooltip(headerToShow);
        }

        private IEnumerator Tooltip_Coroutine(HeaderType headerType)
        {
            // Stored first so navigation during the wait steps from this header.
            m_TooltipHeaderType = headerType;
            int indicatorLocation = -1;
            // Stays empty for any value outside the four cases, and the tooltip is then simply
            // hidden.
            string header = "";
            switch (headerType)
            {
                case HeaderType.human:
                    indicatorLocation = 0;
                    header = LocalisationUtil.LocalisationManager.GetGeneralLoc("tooltip_header_human").GetValue();
                    break;
                case HeaderType.nonhuman:
                    indicatorLocation = 1;
                    header = LocalisationUtil.LocalisationManager.GetGeneralLoc("tooltip_header_nonhuman").GetValue();
                    break;
                case HeaderType.sorcerer:
                    indicatorLocation = 2;
                    header = LocalisationUtil.LocalisationManager.GetGeneralLoc("tooltip_header_sorcerer").GetValue();
                    break;
                case HeaderType.monster:
                    indicatorLocation = 3;
                    header = LocalisationUtil.LocalisationManager.GetGeneralLoc("tooltip_header_monster").GetValue();
                    break;
                default:
                    break;
            }

            // Shown only when localisation yields non-blank text; otherwise control falls through
            // to the hide.
            if (header.IsNotNullOrWhiteSpace())
            {
                // Move header indicator.
                m_HeaderIndicator.localPosition = new Vector3(0,-75,0);
                m_HeaderIndicator.SetParent(m_HeaderIndicatorParents[indicatorLocation], false);
                m_HeaderIndicator.transform.DOLocalMoveY(0, .5f).SetEase(Ease.OutBounce);

                // Display tooltip.
                m_Tooltip.Ref()?.gameObject.SetActive(true);
                // Selects the tooltip for navigation so that left and right input reach its
                // navigable events.
                SelectionHelper.SetSelected(m_Tooltip.gameObject, UISelectable.SelectionTypes.Navigation, true, false);

                m_TooltipText.text = header;
                // Yields once, so continue is first polled on the frame after the tooltip appears.
                yield return null;
                // Polls every frame. Without a continue-inputs service this is never true, and
                // only a new DisplayTooltip or disabling the object ends it.
                while (!IsContinuePressed)
                    yield return null;
            }

            // Reached after continue, or at once for a blank header.
            m_Tooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// A missing continue-inputs service counts as not pressed.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;
    }
}
