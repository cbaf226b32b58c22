/*
 * Switches the scene into and out of combat visuals as a minigame starts and ends. When the
 * minigame starts, the sprites whose types match the current settings' background and board
 * background are looked up in the serialized tables. The background is handed to the background
 * manager's combat entry, and the board sprite goes to the board image. When the minigame ends,
 * combat is exited. Handlers are attached in Start only if the minigame manager resolves, and
 * removed on destroy.
 */
namespace Fentafen.Reigns.Jalnenor.Combat
{
    using Scaffold;
    using System.Linq;
    using UnityEngine;
    using Unity.VectorGraphics;

    public class MinigameBackgroundView : MonoBehaviour
    {
        [SerializeField] private Background[] m_Backgrounds = null;
        [SerializeField] private BoardBackground[] m_BoardBackgrounds = null;
        [SerializeField] private SVGImage m_BoardImage = null;

        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();
        private ServiceRef<BackgroundManager> m_BackgroundManager = new ServiceRef<BackgroundManager>();

        [System.Serializable]
        public struct Background
        {
            public MinigameBackground Type;
            public Sprite Sprite;
        }

        [System.Serializable]
        public struct BoardBackground
        {
            public MinigameBoardBackground Type;
            public Sprite Sprite;
        }

        protected void Start()
        {
            if (m_MinigameManager.Ref != null)
            {
                m_MinigameManager.Ref.Started += MinigameManager_Started;
                m_MinigameManager.Ref.Ending += MinigameManager_Ending;
            }
        }

        protected void OnDestroy()
        {
            if (m_MinigameManager.HasRef)
            {
                m_MinigameManager.Ref.Started -= MinigameManager_Started;
                m_MinigameManager.Ref.Ending -= MinigameManager_Ending;
            }
        }

        private void MinigameManager_Started()
        {
            // FirstOrDefault on a struct array returns a default entry when no type matches, so
            // the sprite is then null. With duplicate types the first entry wins.
            var background = m_Backgrounds.FirstOrDefault(b => b.Type == m_MinigameManager.Ref.Settings.Background).Sprite;
            var boardBackgroundSprite = m_BoardBackgrounds.FirstOrDefault(b => b.Type == m_MinigameManager.Ref.Settings.BoardBackground).Sprite;

            // If no background manager resolves, this call is skipped, but the board sprite below
            // is still assigned.
            m_BackgroundManager.Ref?.EnterCombat(background);

            m_BoardImage.sprite = boardBackgroundSprite;
        }

        private void MinigameManager_Ending()
        {
            m_BackgroundManager.Ref?.ExitCombat();
        }
    }
}
