/*
 * Displays one deed card: its icon, its frame, its localised title, objective, lyrics and effect
 * texts, and a revealed or hidden panel. Setup stores the deed ID, the revealed flag and three
 * text-visibility flags, then runs the visual, text and revealed passes in that order. The
 * IsRevealed and Show setters each rerun only the pass they affect. The all and none IDs are
 * treated as placeholders with no image or texts, and they show the hidden panel whatever the
 * revealed flag says.
 */
using Scaffold.UI;
using Scaffold;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedElementView : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_RevealedPanel;
        [SerializeField]
        private GameObject m_HiddenPanel;
        [SerializeField]
        private ObjectiveCardView m_DeedVisual;
        [SerializeField]
        private SVGImage m_DeedImage;

        [SerializeField]
        private TMP_Text m_NameLabel;
        [SerializeField]
        private TMP_Text m_ObjectiveLabel;
        [SerializeField]
        private TMP_Text m_EffectLabel;
        [SerializeField]
        private TMP_Text m_LyricsLabel;

        [SerializeField]
        private UIComponent m_UIComponent;

        /// <summary>
        /// The three visibility flags default to true until Setup or a setter changes them.
        /// </summary>
        private bool m_ShowObjective = true;
        private bool m_ShowEffect = true;
        private bool m_ShowLyrics = true;

        private ObjectiveType m_DeedID;
        private bool m_IsRevealed;

        ServiceRef<DeedEffectManager> m_DeedEffectManager;

        public ObjectiveType DeedID => m_DeedID;
        public bool IsRevealed
        {
            get => m_IsRevealed;
            set
            {
                m_IsRevealed = value;
                SyncRevealed();
            }
        }
        public bool ShowObjective
        {
            get => m_ShowObjective;
            set
            {
                m_ShowObjective = value;
                SyncText();
            }
        }
        public bool ShowLyrics
        {
            get => m_ShowLyrics;
            set
            {
                m_ShowLyrics = value;
                SyncText();
            }
        }
        public bool ShowEffect
        {
            get => m_ShowEffect;
            set
            {
                m_ShowEffect = value;
                SyncText();
            }
        }

        public UIComponent UIComponent => m_UIComponent;


        /// <summary>
        /// Writes the fields directly instead of through the properties, so the full Sync runs once
        /// rather than once per setter; showCounter feeds ShowObjective.
        /// </summary>
        public void Setup(ObjectiveType deedID, bool isRevealed, bool showCounter, bool showLyrics, bool showEffect)
        {
            m_DeedID = deedID;
            m_IsRevealed = isRevealed;

            m_ShowObjective = showCounter;
            m_ShowLyrics = showLyrics;
            m_ShowEffect = showEffect;

            Sync();
        }

        private void Sync()
        {
            SyncVisual();
            SyncText();
            SyncRevealed();
        }

        private void SyncVisual()
        {
            // The index is set for every ID, including the placeholder ones.
            m_DeedVisual.ObjectiveIndex = (int)m_DeedID;

            //Nothing to display for nil
            switch (m_DeedID)
            {
                case ObjectiveType.all:
                case ObjectiveType.none:
                    break;
                default:
                    var gameModel = ServiceLocator.GameModel;
                    if (m_DeedImage != null)
                    {
                        // The deed ID indexes the game model's deed icon array directly, so the
                        // enum order has to line up with that array.
                        var sprite = gameModel.ObjectiveData.deedIcon[(int)m_DeedID];
                        m_DeedImage.sprite = sprite;
                    }
                    // The frame changes only when the effect manager has an entry for this deed;
                    // otherwise the previous frame stays.
                    var deedEffect = m_DeedEffectManager.Ref.Get(m_DeedID);
                    if (deedEffect != null)
                    {
                        var frame = deedEffect.Parameters.frame;
                        m_DeedVisual.SetFrame(frame);
                    }
                    break;
            }

        }

        private void SyncText()
        {

            //Nothing to display for null
            switch (m_DeedID)
            {
                // For placeholders the name label is left untouched while the other three labels
                // hide.
                case ObjectiveType.all:
                case ObjectiveType.none:
                    m_ObjectiveLabel.Ref()?.gameObject.SetActive(false);
                    m_LyricsLabel.Ref()?.gameObject.SetActive(false);
                    m_EffectLabel.Ref()?.gameObject.SetActive(false);
                    break;
                default:
                    // Each label takes its text from the current language's objective entry for
                    // this ID; visibility then follows the Show flags, and the name label is never
                    // toggled.
                    var locText = LocalisationUtil.LocalisationManager.GetObjectiveLoc((int)m_DeedID);

                    m_NameLabel.Ref()?.SetText(locText.GetTitle());
                    m_ObjectiveLabel.Ref()?.SetText(locText.GetObjective());
                    m_LyricsLabel.Ref()?.SetText(locText.GetLyrics());
                    m_EffectLabel.Ref()?.SetText(locText.GetEffect());

                    m_ObjectiveLabel.Ref()?.gameObject.SetActive(m_ShowObjective);
                    m_LyricsLabel.Ref()?.gameObject.SetActive(m_ShowLyrics);
                    m_EffectLabel.Ref()?.gameObject.SetActive(m_ShowEffect);
                    break;
            }
  
        }

        private void SyncRevealed()
        {
            switch (m_DeedID)
            {
                //Hide the stars for these
                case ObjectiveType.all:
                case ObjectiveType.none:
                    m_HiddenPanel.Ref()?.SetActive(true);
                    m_RevealedPanel.Ref()?.SetActive(false);
                    break;
                default:

                    m_DeedVisual.Ref()?.RefreshStarRating(-1);
                    // The two panels are exclusive, and the revealed flag picks which one is
                    // active.
                    m_HiddenPanel.Ref()?.SetActive(!m_IsRevealed);
                    m_RevealedPanel.Ref()?.SetActive(m_IsRevealed);

                    break;
            }
        }
    }
}
