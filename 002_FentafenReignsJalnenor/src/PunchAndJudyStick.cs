/*
 * Activates the stick end whose list index equals the given type's value and hides the others
 * among the first three entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class PunchAndJudyStick : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> m_StickEnds;

        public void SetStickType(PunchAndJudyType punchAndJudyType)
        {
            for (int i = 0; i < 3; ++i)
            {
                m_StickEnds[i].gameObject.SetActive(i == (int)punchAndJudyType);
            }
            
        }
    }
}
