/*
 * Shows the end-of-combat result. Show picks the victory or defeat label, shows the upgrade icon
 * and description only when an upgrade is passed, and plays the matching sound. Start registers
 * the view as a service and then deactivates its object, so it stays hidden until used. While the
 * object is active, a continue input or a direct Continue call leaves the minigame with the stored
 * result, but only once the showable has fully appeared.
 */
#nullable enable
using Scaffold;
using Scaffold.UI;
using Scaffold.Audio;
using UnityEngine;
using Unity.VectorGraphics;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class CombatEndView : MonoBehaviour
    {
        [SerializeField] private GameObject m_VictoryLabel = null!;
        [SerializeField] private GameObject m_DefeatLabel = null!;
        [SerializeField] private SVGImage m_UpgradeIcon = null!;
        [SerializeField] private RosettaPebbleComponent m_Description = null!;
        [SerializeField] private UIShowable m_Showable = null!;
        [SerializeField] private SoundEffect m_VictorySfx = null!;
        [SerializeField] private SoundEffect m_DefeatSfx = null!;

        private ServiceRef<IContinueInputs> m_ContinueInputs = default;

        /// <summary>
        /// Stored by Show so that Continue can pass the result to MinigameManager.ExitMinigame.
        /// </summary>
        private bool m_IsVictory = false;

        /// <summary>
        /// Reads false when no continue-input service is available, so Update then does nothing.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;

        protected void Start()
        {
            Services.Register(this);
            gameObject.SetActive(false);
        }

        protected void OnDestroy()
        {
            Services.Unregister(this);
        }

        protected void Update()
        {
            if (IsContinuePressed)
                Continue();
        }

        public void Show(bool isVictory, CombatUpgrade? upgrade = null)
        {
            m_IsVictory = isVictory;
            
            m_Showable.Ref()?.Show();

            m_VictoryLabel.Ref()?.SetActive(isVictory);
            m_DefeatLabel.Ref()?.SetActive(!isVictory);
            if (m_UpgradeIcon != null)
            {
                m_UpgradeIcon.gameObject.SetActive(upgrade != null);
                m_UpgradeIcon.sprite = upgrade?.Icon;
            }
            m_Description.gameObject.SetActive(upgrade != null);
            m_Description.Ref()?.SetKey(upgrade?.DescriptionID);

            if (isVictory)
            {
                m_VictorySfx.Ref()?.Play(null);
            }
            else
            {
                m_DefeatSfx.Ref()?.Play(null);
            }
        }

        public void Hide(bool instant)
        {
            m_Showable.Ref()?.Hide(instant);
        }

        public void Continue()
        {
            // A missing m_Showable counts as fully shown. Otherwise a continue press is ignored
            // until the show transition finishes, so it cannot cut the result screen short.
            if (m_Showable?.IsFullyShown ?? true)
            {
                Services.Get<MinigameManager>().ExitMinigame(m_IsVictory);
            }
        }
    }
}
