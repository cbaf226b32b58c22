/*
 * Exposes a continue button to other code as three per-frame queries, registered with Services
 * under IContinueInputs. Release, press and hold are read from the action's own state each time a
 * property is read, so the listeners attached on activation take no action. Every query reports
 * false while the application is unfocused.
 */
using Scaffold;
using Scaffold.Input;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Fentafen.Reigns.Jalnenor
{
    [ScriptExecutionOrder(-100)]
    public class ContinueInputs : LifecycleBehaviour, IContinueInputs
    {
        //=========================================================================
        protected override void OnAwake()
        {
            base.OnAwake();
            Services.Register<IContinueInputs>(this);
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            Services.Unregister<IContinueInputs>(this);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Listeners are attached on activation and detached with the same delegates on
            // deactivation.
            m_ContinueAction.RegisterListeners(null, Continue_Performed, Continue_Canceled);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            m_ContinueAction.UnregisterListeners(null, Continue_Performed, Continue_Canceled);
        }

        //=========================================================================
        // Results
        public bool IsContinue => m_ContinueAction.WasReleasedThisFrame() && Application.isFocused;
        /// <summary>
        /// IsContinue fires on the frame of release, so a tap counts once the button comes back up;
        /// this one fires on the frame of the press instead.
        /// </summary>
        public bool IsContinueJustPressed => m_ContinueAction.WasPressedThisFrame() && Application.isFocused;
        public bool IsContinueHeld => m_ContinueAction.IsPressed() && Application.isFocused;

        //=========================================================================
        [SerializeField] private InputActionRef m_ContinueAction;

        //=========================================================================
        private ServiceRef<IInputManager> m_InputManager;

        //=========================================================================
        private void Continue_Performed(InputAction.CallbackContext context)
        {
            // NB: no immediate reaction wanted for continue...
        }

        private void Continue_Canceled(InputAction.CallbackContext context)
        {
            // NB: no immediate reaction wanted for continue...
        }
    }
}
