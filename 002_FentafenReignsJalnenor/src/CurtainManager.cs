/*
 * Tracks whether the curtain is lowered and raises the matching event only on a real change,
 * passing the instant flag on to handlers. The component registers itself as a service in Awake
 * and unregisters in OnDestroy.
 */
using Scaffold;
using Scaffold.Audio;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CurtainManager : MonoBehaviour
    {
        /// <summary>
        /// Starts false, so Raise does nothing until Lower has run.
        /// </summary>
        bool m_Lowered;

        //--------------------------------------------------------------------------
        public delegate void RaiseCurtainDelegate(bool instant);
        public event RaiseCurtainDelegate RaiseCurtain;

        public delegate void LowerCurtainDelegate(bool instant);
		public event LowerCurtainDelegate LowerCurtain;

        //------------------------------------------------------------------------
        void Awake()
        {
            Services.Register<CurtainManager>(this);
        }

        //------------------------------------------------------------------------
        void OnDestroy()
        {
            Services.Unregister<CurtainManager>(this);
        }

        //-------------------------------------------------------------------------
        public void Lower(bool instant = false)
        {
            if (m_Lowered == true)
            {
                return;
            }

			// The flag changes only after the handlers run, so if a handler throws, the curtain
			// stays recorded as raised.
			LowerCurtain?.Invoke(instant);

			m_Lowered = true;
        }

		//-------------------------------------------------------------------------
		public void Raise(bool instant = false)
        {
            if (m_Lowered == false)
            {
                return;
            }

			RaiseCurtain?.Invoke(instant);

			m_Lowered = false;
        }
    }
}
