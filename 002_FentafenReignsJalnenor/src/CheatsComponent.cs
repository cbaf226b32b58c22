/*
 * Gives scene code one place to reach the four cheat assets. References set in the Inspector are
 * exposed through read-only properties. The component registers itself with Services in Awake and
 * unregisters in OnDestroy, so its registration lasts exactly as long as this object.
 */
using Scaffold;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    public class CheatsComponent : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs lets values saved under the older names load into the renamed m_
        /// fields, so existing scenes keep their asset references.
        /// </summary>
        [FormerlySerializedAs("gameStateCheats")]
        [SerializeField]
        private GameStateCheats m_GameStateCheats;

        [FormerlySerializedAs("gameFlowCheats")]
        [SerializeField]
        private GameFlowCheats m_GameFlowCheats;

        [FormerlySerializedAs("deedsCheats")]
        [SerializeField]
        private DeedsCheats m_DeedsCheats;

        [SerializeField]
        private CombatCheats m_CombatCheats;

        protected void Awake() {
            Services.Register(this);
        }

        protected void OnDestroy()
        {
            Services.Unregister<CheatsComponent>(this);
        }

        public void ApplyNewReignCheats()
        {
        }

        public GameStateCheats GameState => m_GameStateCheats;
        public GameFlowCheats GameFlow => m_GameFlowCheats;
        public DeedsCheats Deeds => m_DeedsCheats;
        public CombatCheats Combat => m_CombatCheats;
    }
}
