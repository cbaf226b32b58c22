/*
 * Shows one portrait: body and eye sprites from the game model's bearer visuals, the name or title
 * in the current language, and either a revealed or a hidden panel. Setup stores the ID and the
 * revealed flag, then runs the visual, text and revealed passes; setting IsRevealed reruns only
 * the last pass. The none and Twin_1 IDs get no sprites or name and stay on the hidden panel. The
 * compendium lists reuse this view for both bearers and combats.
 */
using Scaffold;
using Scaffold.UI;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class PortraitElementView : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_RevealedPanel;
        [SerializeField]
        private GameObject m_HiddenPanel;
        [SerializeField]
        private SVGImage m_Body;
        [SerializeField]
        private SVGImage m_Eyes;

        [SerializeField]
        private TMP_Text m_NameLabel;

        [SerializeField]
        private UIComponent m_UIComponent;

        private BearerType m_BearerID;
        private BearerData.BearerVisual m_BearerVisual;
        private bool m_IsRevealed;

        public void Setup(BearerType bearerIndex, bool isRevealed)
        {
            m_BearerID = bearerIndex;
            m_IsRevealed = isRevealed;
            Sync();
        }

        public BearerType BearerID => m_BearerID;
        public bool IsRevealed
        {
            get => m_IsRevealed;
            set
            {
                m_IsRevealed = value;
                SyncRevealed();
            }
        }

        public UIComponent UIComponent => m_UIComponent;


        private void Sync()
        {
            SyncVisual();
            SyncText();
            SyncRevealed();
        }

        private void SyncVisual()
        {
            //Nothing to display for nil
            switch (m_BearerID)
            {
                case BearerType.none:
                case BearerType.Twin_1:
                    // Sprites are cleared and the eye image disabled, so a reused element shows
                    // nothing left over from a previous bearer.
                    m_Body.sprite = null;
                    m_Eyes.sprite = null;
                    m_Eyes.enabled = false;
                    break;
                default:
                    // The ID indexes BearerVisuals directly; without a game model the data is null
                    // and the sprites are left as they were.
                    var data = ServiceLocator.GameModel?.BearerData.BearerVisuals[(int)m_BearerID];
                    if (data != null)
                    {
                        // With no default body the first variation is used; for example, a bearer
                        // with three sprite variations and no DefaultBody shows variation 0 along
                        // with eye variation 0.
                        if(data.DefaultBody == null && data.SpriteVariation.Length > 0)
                        {
                            m_Body.sprite = data.SpriteVariation[0];
                            m_Eyes.sprite = data.EyeVariation[0];
                            // The eye image is enabled only when there is an eye sprite.
                            m_Eyes.enabled = m_Eyes.sprite != null;
                        }
                        else
                        {
                            m_Body.sprite = data.DefaultBody;
                            m_Eyes.sprite = data.DefaultEye;
                            m_Eyes.enabled = m_Eyes.sprite != null;
                        }
                    }
                    break;
            }

        }

        private void SyncText()
        {
            //Nothing to display for nil
            switch (m_BearerID)
            {
                case BearerType.none:
                // Placeholder IDs leave the name label with whatever text it already held.
                case BearerType.Twin_1:
                    break;
                default:
                    var name = GetBearerName();
                    m_NameLabel.Ref()?.SetText(name);
                    break;
            }

        }

        /// <summary>
        /// Public so callers can reapply the panels; the hidden and revealed panels are kept
        /// mutually exclusive.
        /// </summary>
        public void SyncRevealed()
        {
            switch (m_BearerID)
            {
                case BearerType.none:
                case BearerType.Twin_1:
                    m_HiddenPanel.Ref()?.SetActive(true);
                    m_RevealedPanel.Ref()?.SetActive(false);
                    break;
                default:
                    m_HiddenPanel.Ref()?.SetActive(!m_IsRevealed);
                    m_RevealedPanel.Ref()?.SetActive(m_IsRevealed);

                    break;
            }
        }

        private string GetBearerName()
        {
            // The name depends on the current language index, which is why the lists resync their
            // items when the language changes.
            return ServiceLocator.GameModel?.BearerData.GetBearerNameOrTitle(m_BearerID, LocalisationUtil.CurrentLanguageIndex);
        }
    }

}
