// Stand-in for the engine's input package (UnityEngine.InputSystem: InputAction and its callback context), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Waiting,
        Started,
        Performed,
        Canceled,
    }

    /// <summary>
    /// An input action that raises started/performed/canceled with a value. Every action made is kept in a
    /// registry by name, so the host can drive it with <see cref="Trigger"/>.
    /// </summary>
    public class InputAction
    {
        private static readonly List<InputAction> s_Actions = new List<InputAction>();

        private object m_Value;
        private int m_PressedFrame = -1;
        private int m_ReleasedFrame = -1;

        public InputAction(string name = null)
        {
            this.name = name ?? "";
            s_Actions.Add(this);
        }

        public string name { get; }

        private InputActionPhase m_Phase = InputActionPhase.Waiting;

        public InputActionPhase phase => m_Phase;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        private bool IsInProgress() => m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed;

        /// <summary>True while the action is actuated (a non-zero value was given and not yet released).</summary>
        public bool IsPressed() => IsInProgress();

        public bool WasPressedThisFrame() => m_PressedFrame == InputFrame;

        public bool WasReleasedThisFrame() => m_ReleasedFrame == InputFrame;

        public T ReadValue<T>() => ConvertValue<T>(m_Value, this);

        /// <summary>
        /// Host entry: gives every action with this name (case-insensitive) the value. A non-zero value
        /// (true, a non-zero number or vector, any other object) raises started if the action was not in
        /// progress, then performed; a zero value (null, false, 0, a zero vector) raises canceled if it was in
        /// progress. Returns how many actions had that name.
        /// </summary>
        public static int Trigger(string actionName, object value)
        {
            var count = 0;
            foreach (var action in s_Actions.ToArray())
            {
                if (!string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                count++;
                if (IsActuated(value))
                {
                    action.Actuate(value);
                }
                else
                {
                    action.Release(value);
                }
            }

            return count;
        }

        private void Actuate(object value)
        {
            m_Value = value;
            if (!IsInProgress())
            {
                m_PressedFrame = InputFrame;
                m_Phase = InputActionPhase.Started;
                Raise(started, new CallbackContext(this, InputActionPhase.Started, value));
            }

            m_Phase = InputActionPhase.Performed;
            Raise(performed, new CallbackContext(this, InputActionPhase.Performed, value));
        }

        // As the engine does, a callback's exception is logged and the other callbacks still run.
        private static void Raise(Action<CallbackContext> callbacks, CallbackContext context)
        {
            foreach (var callback in callbacks?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    ((Action<CallbackContext>)callback)(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Release(object value)
        {
            m_Value = value;
            if (!IsInProgress())
            {
                return;
            }

            m_ReleasedFrame = InputFrame;
            m_Phase = InputActionPhase.Canceled;
            Raise(canceled, new CallbackContext(this, InputActionPhase.Canceled, value));
            m_Phase = InputActionPhase.Waiting;
        }

        // Input given between frames is seen by the next frame's scripts, as in the engine.
        private static int InputFrame => Engine.phase == FramePhase.Idle ? Time.frameCount + 1 : Time.frameCount;

        private static bool IsActuated(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case Vector2 v2: return v2.x != 0f || v2.y != 0f;
                case Vector3 v3: return v3.x != 0f || v3.y != 0f || v3.z != 0f;
                case IConvertible c when !(value is string): return c.ToDouble(CultureInfo.InvariantCulture) != 0.0;
                default: return true;
            }
        }

        internal static T ConvertValue<T>(object value, InputAction action)
        {
            if (value is T typed)
            {
                return typed;
            }

            // Nothing given yet, or a release, reads as the default of any type.
            if (!IsActuated(value))
            {
                return default;
            }

            if (value is IConvertible && !(value is string) && typeof(IConvertible).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(string))
            {
                if (typeof(T) == typeof(bool))
                {
                    return (T)(object)(Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0);
                }

                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }

            throw new InvalidOperationException($"Cannot read value of type '{typeof(T).Name}' from action '{action?.name}' holding a '{value.GetType().Name}'");
        }

        /// <summary>What a started/performed/canceled listener receives: the action and its value at that moment.</summary>
        public struct CallbackContext
        {
            private readonly object m_Value;
            private readonly InputActionPhase m_Phase;

            private readonly InputAction m_Action;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                m_Action = action;
                m_Phase = phase;
                m_Value = value;
            }

            /// <summary>True for the performed callback.</summary>
            public bool performed => m_Phase == InputActionPhase.Performed;

            public InputAction action => m_Action;

            public T ReadValue<T>() => ConvertValue<T>(m_Value, m_Action);
        }
    }
}
