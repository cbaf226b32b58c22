/*
 * Presents one node of the song map as a selectable, toggleable UI element and relays its events
 * to callbacks. Init stores the toggle callback, and Start subscribes to the UIComponent's
 * selection and toggle events. SetNodeState shows either the completed or the not-completed visual
 * and makes the node interactable only while its puzzle is available. Show reveals the content
 * with a punch-scale whose size and duration come from the song map game-feel parameters.
 */
using Scaffold;
using Scaffold.UI;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Fentafen.Reigns.Jalnenor
{
    public class SongMapNodeView : MonoBehaviour
    {
        [SerializeField]
        private UIComponent m_UIComponent;

        [SerializeField]
        public Transform contentParent;

        [SerializeField]
        public GameObject m_NotCompleted;
        
        [SerializeField]
        public GameObject m_Completed;

        [SerializeField]
        public SongPuzzleType puzzleType;

        [SerializeField]
        public string locKey;
        
        [SerializeField]
        public Color m_SelectedColour;

        [SerializeField]
        public Color m_AvailableColour;

        [SerializeField]
        public Color m_UnavailableColour;


        [SerializeField]
        public Color m_CompletedColour;

        ServiceRef<DesignerVarsComponent> m_DesignerVars;

        Action m_OnSelected;
        Action m_OnToggled;

        private void Start()
        {
            m_UIComponent.Selectable.IsSelectedChanged += IsSelectedChanged;
            // The lambda drops the toggleable argument and forwards only the new state; only a
            // change to toggled-on invokes m_OnToggled.
            m_UIComponent.Toggleable.IsToggledChanged.AddListener((UIToggleable toggleable, bool isToggled) => IsToggledChanged(isToggled));
        }

        public void SetNodeState(SongPuzzleViewModel.SongPuzzleProgress progress)
        {
            contentParent.gameObject.SetActive(true);

            // Complete shows m_Completed and hides m_NotCompleted, and every other progress value
            // does the reverse.
            m_NotCompleted.Ref()?.SetActive(progress != SongPuzzleViewModel.SongPuzzleProgress.Complete);
            m_Completed.Ref()?.SetActive(progress == SongPuzzleViewModel.SongPuzzleProgress.Complete);

            // Only Available is interactable; Complete and every other state disable the node.
            m_UIComponent.Disableable.SetInteractable(progress == SongPuzzleViewModel.SongPuzzleProgress.Available);
        }

        public void Init(Action onToggled) 
        {
            contentParent.gameObject.SetActive(true);
            m_OnToggled = onToggled;
        }

        /// <summary>
        /// Passing false hides the content and returns without animating; passing true punches
        /// every axis by NodeSelectScaleAmount over NodeSelectScaleDuration, with 10 vibrations and
        /// elasticity 1.
        /// </summary>
        public void Show(bool show)
        {
            contentParent.gameObject.SetActive(show);
            if (!show) return;

            contentParent.DOPunchScale(new Vector3(m_GameFeel.NodeSelectScaleAmount, m_GameFeel.NodeSelectScaleAmount, m_GameFeel.NodeSelectScaleAmount), 
                                                            m_GameFeel.NodeSelectScaleDuration, 10, 1f);
        }

        public void Select()
        {
            // Selects the node without select effects, then turns its toggle on.
            m_UIComponent.Selectable.Select(playSelectEffects: false);
            m_UIComponent.Toggleable.SetIsToggled(true);
            m_OnSelected?.Invoke();
        }

        public void Deselect() 
        {
            m_UIComponent.Toggleable.SetIsToggled(false);
        }

        private void IsSelectedChanged(UISelectable selectable, bool isSelected, UISelectable.SelectionTypes selectionType)
        {
            if (isSelected)
            {
                m_OnSelected?.Invoke();
            }
        }

        private void IsToggledChanged(bool isToggled)
        {
            if (isToggled)
            {
                m_OnToggled?.Invoke();
            }
        }

        private SongMapParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.SongMap;
    }
}
