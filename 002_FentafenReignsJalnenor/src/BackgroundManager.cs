/*
 * Holds the current background sprite layers and announces each change. Every public Enter/Exit
 * method, and the death-card handler, goes through SetState, which replaces the layer list and
 * raises BackgroundChanged with the same sprites. The inter-reign set is shown from Start, and the
 * death set whenever the narrative view model reports a death card.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class BackgroundManager : MonoBehaviour
    {
        private enum States
        {
            None,
            Narrative,
            InterReigns,
            Orientation,
            Death,
            Combat
        }

        /// <summary>
        /// Subscribers get the array passed to SetState, which may be null; in that case Layers is
        /// empty.
        /// </summary>
        public Action<IEnumerable<Sprite>> BackgroundChanged;

        [SerializeField] Sprite[] m_DefaultBGs;

        [SerializeField] Sprite[] m_DeathBGs;

        [SerializeField] Sprite[] m_InterReignsBGs;

        [SerializeField] Sprite[] m_OrientationBGs;

        ServiceRef<IGameModel> m_GameModel;

        ServiceRef<INarrativeViewModel> m_NarrativeViewModel;

        States m_State = States.None;


        protected void Awake()
        {
            Services.Register<BackgroundManager>(this);
        }

        protected void Start()
        {
            // The handler is attached only if the narrative view model exists at Start; it is
            // never retried later.
            if (m_NarrativeViewModel.Ref != null)
            {
                m_NarrativeViewModel.Ref.DeathCardShown += NarrativeViewModel_DeathCard;
            }

            SetState(States.InterReigns, m_InterReignsBGs);
        }

        protected void OnDestroy()
        {
            Services.Unregister<BackgroundManager>(this);

            if (m_NarrativeViewModel.HasRef)
            {
                m_NarrativeViewModel.Ref.DeathCardShown -= NarrativeViewModel_DeathCard;
            }
        }

        /// <summary>
        /// Exposes the list that SetState rewrites in place, so it always reflects the latest
        /// background.
        /// </summary>
        public IEnumerable<Sprite> Layers => m_Layers;

        public void SetNarrative(params Sprite[] sprites)
        {
            SetState(States.Narrative, sprites);
        }

        public void EnterInterReigns()
        {
            SetState(States.InterReigns, m_InterReignsBGs);
        }

        public void ExitInterReigns()
        {
            SetState(States.Narrative, m_DefaultBGs);
        }

        public void EnterOrientation()
        {
            SetState(States.Orientation, m_OrientationBGs);
        }

        public void ExitOrientation()
        {
            SetState(States.Narrative, m_DefaultBGs);
        }
        public void EnterCombat(params Sprite[] sprites)
        {
            SetState(States.Combat, sprites);
        }

        public void ExitCombat()
        {
            SetState(States.Narrative, m_DefaultBGs);
        }
        void NarrativeViewModel_DeathCard(DeathType deathType, bool isNewDeath)
        {
            SetState(States.Death, m_DeathBGs);
        }

        readonly List<Sprite> m_Layers = new List<Sprite>();

        /// <summary>
        /// A call with no arguments, such as SetNarrative(), passes an empty array: Layers is left
        /// empty and the event gets that empty array. A call like SetNarrative((Sprite[])null)
        /// passes null: Layers is empty and the event gets null.
        /// </summary>
        void SetState(States state, params Sprite[] sprites)
        {
            m_State = state;
            m_Layers.Clear();
            if(sprites != null)
            {
                m_Layers.AddRange(sprites);

            }

            BackgroundChanged?.Invoke(sprites);
        }
    }
}
