/*
 * Turns pointer presses and a horizontal axis into two per-frame flags saying whether the player
 * is pushing left or right. While the component is active, Input System callbacks only store raw
 * state: the last cursor position, centred on the screen, and the axis value. In each Update where
 * the input manager's current layer is this component's layer, both flags are cleared and then
 * OR-ed in by the cursor pass and the horizontal pass. Either source can set either flag, and both
 * flags can be true at once. Other code finds the instance through Services and reads IsLeft and
 * IsRight.
 */
using System;
using Scaffold;
using Scaffold.Input;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Centralises the cursor/swipe inputs when playing deeds
    /// </summary>
    [ScriptExecutionOrder(-100)]
    public class CombatInputs : LifecycleBehaviour
    {
        //=========================================================================
        public bool IsLeft => m_Results.m_IsLeft;
        public bool IsRight => m_Results.m_IsRight;
        
        //=========================================================================
        [SerializeField] private InputActionLayer m_Layer;
        [SerializeField] private InputActionRef m_PressedAction = default;
        [SerializeField] private InputActionRef m_PositionAction = default;
        [SerializeField] private InputActionRef m_HorizontalAction = default;
        
        //=========================================================================
        protected override void OnAwake()
        {
            base.OnAwake();
            // Registered under the concrete type so other code can fetch it through Services;
            // OnDestroyed removes the same registration.
            Services.Register<CombatInputs>(this);
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            Services.Unregister<CombatInputs>(this);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The same handler delegates are passed to UnregisterListeners in OnDeactivated so
            // they detach, and an unused slot is passed as null.
            m_PressedAction.RegisterListeners(null, Pressed_Performed, Pressed_Canceled);
            m_PositionAction.RegisterListeners(null, Position_Performed, null);
            m_HorizontalAction.RegisterListeners(null, Horizontal_Performed, Horizontal_Canceled);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            m_PressedAction.UnregisterListeners(null, Pressed_Performed, Pressed_Canceled);
            m_PositionAction.UnregisterListeners(null, Position_Performed, null);
            m_HorizontalAction.UnregisterListeners(null, Horizontal_Performed, Horizontal_Canceled);
        }

        protected void Update()
        {
            // When another layer is current, Update returns before clearing, so IsLeft and IsRight
            // keep whatever the last processed frame left in them.
            if (m_InputManager.Ref.Layer != m_Layer)
            {
                return;
            }
            
            // Calculate results

            m_Results.m_IsLeft = false;
            // Both flags are cleared first because the two passes below can only set them with |=
            // and never reset them.
            m_Results.m_IsRight = false;

            ProcessCursor();
            ProcessHorizontal();
        }
        
        //=========================================================================
        //=========================================================================
        // Cursor Inputs: Mouse press & position
        private const float m_CentreDeadZoneSize = 0.11f;
        
        private struct CursorState
        {
            public Vector2 m_NormalisedPosition;
            public bool    m_IsPressed;
        }
        
        private void ProcessCursor()
        {
            // The pressed action's current state is polled directly here, so a press counts only
            // on frames where the action reports it held.
            if (!m_PressedAction.Action.IsPressed()) return; //If mouse is not down, don't process.
            
            // Calculate result trigger
            
            m_Results.m_IsLeft |= m_Cursor.m_NormalisedPosition.x < 0;
            // No dead zone applies to the cursor: any x off the exact centre counts, so x = -0.01
            // sets left and exactly 0 sets neither.
            m_Results.m_IsRight |= m_Cursor.m_NormalisedPosition.x > 0;
        }

        private void Pressed_Performed(InputAction.CallbackContext context)
        {
            m_Cursor.m_IsPressed = true;
        }
        
        private void Pressed_Canceled(InputAction.CallbackContext context)
        {
            m_Cursor.m_IsPressed = false;
        }

        private void Position_Performed(InputAction.CallbackContext context)
        {
            var value = context.ReadValue<Vector2>();
            // The raw value is in pixels and is stored already centred, so ProcessCursor only has
            // to test its sign.
            var normalisedValue = NormalisePosition(value);
            m_Cursor.m_NormalisedPosition = normalisedValue;
        }
        
        //=========================================================================
        //=========================================================================
        // Horizontal Input: Left/Right Arrows
        
        private struct HorizontalState
        {
            public float m_Value;
        }

        private void ProcessHorizontal()
        {
            // Calculate result trigger

            m_Results.m_IsLeft |= m_Horizontal.m_Value <= -m_CentreDeadZoneSize;
            // With the 0.11 dead zone, an axis value of -0.5 sets left, 0.05 sets neither, and
            // 0.11 itself sets right because the comparisons are inclusive.
            m_Results.m_IsRight |=  m_Horizontal.m_Value >=  m_CentreDeadZoneSize;
        }

        private void Horizontal_Performed(InputAction.CallbackContext context)
        {
            var value = context.ReadValue<float>();
            m_Horizontal.m_Value = value;

        }
        
        private void Horizontal_Canceled(InputAction.CallbackContext context)
        {
            // Resetting to zero on cancel means a released key stops setting either flag from the
            // next Update.
            m_Horizontal.m_Value = 0;
        }
        
        //=========================================================================
        //=========================================================================
        // Combined outputs
        private struct ResultsState
        {
            public bool m_IsLeft;
            public bool m_IsRight;
        }

        //=========================================================================
        //=========================================================================
        private CursorState     m_Cursor;
        private HorizontalState m_Horizontal;
        private ResultsState    m_Results;

        //=========================================================================
        private ServiceRef<IInputManager> m_InputManager;

        //=========================================================================
        private Vector2 NormalisePosition(Vector2 raw)
        {
            // Maps pixels to a range of about -0.5 to 0.5 on each axis: on a 1920x1080 screen,
            // (480, 540) becomes (-0.25, 0), which ProcessCursor reads as left.
            return new Vector2(
                raw.x / Screen.width - 0.5f,
                raw.y / Screen.height - 0.5f);
        }
    }
}
