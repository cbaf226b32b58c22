/*
 * Plays the song map screen whenever SongMapViewModel.IsActive becomes true. The background scales
 * open, each node appears in turn with a locked or progress state, and a localised header types
 * out. After that the back button appears and node click handlers are attached. Clicking a node
 * stores its puzzle type on the view model, shows the confirm button and types the node's
 * description. Confirm or back runs the closing animation, then starts the song puzzle or the
 * orientation. The view registers itself as a service for its own lifetime, and every timing comes
 * from the designer game-feel values.
 */
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Events;
using RectTransform = UnityEngine.RectTransform;

namespace Fentafen.Reigns.Jalnenor
{
    public class SongMapView : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI m_HeaderText;
        [SerializeField] List<SongMapNodeView> m_MapNodes;

        [Space, SerializeField] Transform m_Background;

        [Space, SerializeField] SoundEffect m_MapOpenSFX;
        [SerializeField] SoundEffect m_MapCloseSFX;
        [SerializeField] SoundEffect m_TextAppearingSFX;
        [SerializeField] SoundEffect m_MapNodeSelected;

        [Space, SerializeField] UIComponent m_ConfirmButton;
        [SerializeField] UIComponent m_BackButton;

        private SongMapViewModel m_SongMapViewModel;

        ServiceRef<GameModel> m_GameModel;
        ServiceRef<DesignerVarsComponent> m_DesignerVars;
        ServiceRef<ISfxManager> m_SfxManager;

        /// <summary>
        /// Read through the service on each access, so timings follow the current designer values.
        /// </summary>
        SongMapParameters m_GameFeel { get { return m_DesignerVars.Ref.GameFeel.SongMap; } }

        private Sequence m_TextSeq;
        /// <summary>
        /// Handle of the typing sound, kept so a later header or the sequence's end can stop it. It
        /// is 0 when no sfx manager exists.
        /// </summary>
        int m_TextAppearingVoice;

        protected void Awake()
        {
            Services.Register(this);
        }

        protected void Start()
        {
            m_SongMapViewModel = Services.Get<SongMapViewModel>();
            m_SongMapViewModel.IsActive.Bind(OnVisibleChanged);

            // Y scale 0 keeps the background collapsed until ShowMapCoroutine grows it to 1.
            m_Background.localScale = new Vector3(1, 0, 1);

            m_TextSeq = DOTween.Sequence();

            HookButton(m_ConfirmButton, () =>
            {
                StartCoroutine(HideMapCoroutine(true));
            });

            HookButton(m_BackButton, () =>
            {
                StartCoroutine(HideMapCoroutine(false));
            });
        }

        protected void OnDestroy()
        {
            Services.Unregister(this);
        }

        private void RevealText(TextMeshProUGUI targetString, string text, int index)
        {
            targetString.text = text;
            // The whole string is assigned each time, and maxVisibleCharacters alone controls how
            // much of it shows.
            targetString.maxVisibleCharacters = index;
        }

        void HookButton(UIComponent button, System.Action handler)
        {
            // The null-conditional chain skips wiring when the component or its clickable is
            // missing, and the click argument is discarded.
            button.Ref()?.Clickable?.OnClick.AddListener(_ => handler?.Invoke());
        }

        void OnMapNodeToggled(SongPuzzleType puzzleType, string description)
        {
            m_ConfirmButton.Ref().gameObject.SetActive(true);

            // HideMapCoroutine's callers read this choice from the view model once confirm is
            // pressed.
            m_SongMapViewModel.selectedPuzzleType = puzzleType;

            ShowHeaderText(m_HeaderText, description);
        }

        private void OnVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);

            this.Refresh();
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        void Refresh()
        {
            // Resets everything the previous open or close left behind before the open animation
            // starts.
            m_Background.localScale = new Vector3(1, 0, 1);

            m_HeaderText.text = "";
            m_ConfirmButton.Ref()?.gameObject.SetActive(false);

            m_BackButton.Ref()?.gameObject.SetActive(false);
            m_BackButton.Ref()?.gameObject.SetSelected(UISelectable.SelectionTypes.OVER, false, true);

            for (int i = 0; i < m_MapNodes.Count; ++i)
            {
                m_MapNodes[i].Show(false);
            }

            StartCoroutine(ShowMapCoroutine());
        }        

        private void ShowHeaderText(TextMeshProUGUI TMP, string text)
        {
            // Interrupting a header still being typed stops its sound and kills the sequence
            // without completing it. This keeps old callbacks from writing over the new text.
            if (m_TextSeq != null)
            {
                if (m_TextSeq.IsActive())
                {
                    m_SfxManager.Ref?.Stop(m_TextAppearingVoice);
                }
                m_TextSeq.Kill(false);
                TMP.text = "";
            }
            m_TextSeq = DOTween.Sequence();

            TMP.text = "";
            int length = text.Length;
            float startingTime = 0f;

            m_TextAppearingVoice = m_SfxManager.Ref?.Play(m_TextAppearingSFX) ?? 0;

            // Uses length + 1 callbacks, so 0 through length characters are revealed. For "Hi"
            // with speed s, callbacks at 0, s and 2s show 0, 1 and 2 characters, and the sound
            // stops at 3s.
            for (int i = 0; i <= length; ++i)
            {
                var index = i;
                m_TextSeq.InsertCallback(startingTime, () => RevealText(TMP, text, index));

                startingTime += m_GameFeel.TextRevealSpeed;
            }

            m_TextSeq.InsertCallback(startingTime, () => m_SfxManager.Ref?.Stop(m_TextAppearingVoice));
        }

        private IEnumerator ShowMapCoroutine()
        {
            m_MapOpenSFX.Play();

            m_Background.DOScaleY(1, m_GameFeel.MapOpenDuration).SetEase(m_GameFeel.MapOpenEase);
            yield return new WaitForSeconds(m_GameFeel.MapOpenDuration);

            for (int i = 0; i < m_MapNodes.Count; ++i)
            {
                m_MapNodes[i].Show(true);

                SongPuzzleViewModel.SongPuzzleProgress targetState;

                // A lock value above 0 forces Hidden. Otherwise the node takes the view model's
                // stored progress for its puzzle type.
                if (m_GameModel.Ref.CurrentGame.SongPuzzleLockState[(int)m_MapNodes[i].puzzleType] > 0)
                {
                    targetState = SongPuzzleViewModel.SongPuzzleProgress.Hidden;
                }
                else
                {
                    targetState = (SongPuzzleViewModel.SongPuzzleProgress)m_SongMapViewModel.SongPuzzleState[(int)m_MapNodes[i].puzzleType];
                }

                m_MapNodes[i].SetNodeState(targetState);

                yield return new WaitForSeconds(m_GameFeel.MapNodeSpacingPause);
            }


            yield return new WaitForSeconds(m_GameFeel.SpacingPause);


            var handText = NameUtil.NameFromKeyword("map_screen_text");
            ShowHeaderText(m_HeaderText, handText[LocalisationUtil.CurrentLanguageIndex]);

            yield return new WaitForSeconds(m_GameFeel.ButtonShowPause);

            m_BackButton.Ref()?.gameObject.SetActive(true);
            // The back button is selected one frame after it is activated.
            yield return null;

            m_BackButton.Ref()?.gameObject.SetSelected(UISelectable.SelectionTypes.OVER);

            for (int i = 0; i < m_MapNodes.Count; ++i)
            {
                // Each lambda gets its own copy of the index, so every node reports its own puzzle
                // type.
                int nodeIndex = i;
                
                var localisationManager = Services.Get<LocalisationManager>();
                
                GeneralLoc nodeLoc = localisationManager.GetGeneralLoc(m_MapNodes[i].locKey);
                        
                // Click handlers are attached only after the full reveal, each with the
                // description fetched at this point.
                m_MapNodes[i].Init(() => OnMapNodeToggled(m_MapNodes[nodeIndex].puzzleType, nodeLoc.GetValue()));

                m_MapNodes[i].name = $"MapNode #{i}: {m_MapNodes[i].puzzleType}";
            }

            yield return null;
        }

        private IEnumerator HideMapCoroutine(bool showSongPuzzle)
        {
            m_MapCloseSFX.Play();
            m_HeaderText.text = "";
            m_ConfirmButton.Ref()?.gameObject.SetActive(false);
            
            m_BackButton.Ref()?.gameObject.SetActive(false);

            for (int i = 0; i < m_MapNodes.Count; ++i)
            {
                m_MapNodes[i].Deselect();
                m_MapNodes[i].Show(false);
            }

            m_Background.DOScaleY(0, m_GameFeel.MapCloseDuration).SetEase(m_GameFeel.MapCloseEase);
            // Waits for the close plus the spacing pause before handing off. true comes from
            // confirm and false from back.
            yield return new WaitForSeconds(m_GameFeel.MapCloseDuration + m_GameFeel.SpacingPause);

            if (showSongPuzzle)
            {
                m_SongMapViewModel.StartSongPuzzle();
            }
            else
            {
                m_SongMapViewModel.StartOrientation();
            }
        }
    }
}
