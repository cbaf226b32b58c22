// Stand-in for the studio framework's input layer (Scaffold.Input: IInputManager, InputActionLayer, InputActionRef, Schemes), written from this project's callers.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Scaffold.Input
{
    public enum Schemes
    {
        MouseKeyboard,
    }

    /// <summary>A named input layer (the set of actions meant to be live); layers with the same name are the same layer.</summary>
    [Serializable]
    public class InputActionLayer : IEquatable<InputActionLayer>
    {
        [SerializeField] string m_Name = "";

        public InputActionLayer()
        {
        }

        public InputActionLayer(string name)
        {
            m_Name = name ?? "";
        }

        public string Name => m_Name ?? "";

        public bool Equals(InputActionLayer other) => !ReferenceEquals(other, null) && Name == other.Name;

        public override bool Equals(object obj) => Equals(obj as InputActionLayer);

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => Name;

        public static bool operator ==(InputActionLayer a, InputActionLayer b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(InputActionLayer a, InputActionLayer b) => !(a == b);
    }

    /// <summary>
    /// A reference to an input action by name: the engine's input action of that name (the host triggers it by
    /// name), made on first use. A reference left blank gets an unnamed action, which nothing triggers.
    /// </summary>
    [Serializable]
    public class InputActionRef
    {
        [SerializeField] string m_ActionName = "";

        [NonSerialized] InputAction m_Action;

        public InputActionRef()
        {
        }

        public InputActionRef(string actionName)
        {
            m_ActionName = actionName ?? "";
        }

        public InputAction Action
        {
            get
            {
                var name = m_ActionName ?? "";
                if (m_Action == null || m_Action.name != name)
                {
                    m_Action = new InputAction(name);
                }

                return m_Action;
            }
        }

        public void RegisterListeners(Action<InputAction.CallbackContext> started, Action<InputAction.CallbackContext> performed, Action<InputAction.CallbackContext> canceled)
        {
            var action = Action;
            if (started != null) action.started += started;
            if (performed != null) action.performed += performed;
            if (canceled != null) action.canceled += canceled;
        }

        public void UnregisterListeners(Action<InputAction.CallbackContext> started, Action<InputAction.CallbackContext> performed, Action<InputAction.CallbackContext> canceled)
        {
            var action = Action;
            if (started != null) action.started -= started;
            if (performed != null) action.performed -= performed;
            if (canceled != null) action.canceled -= canceled;
        }

        public void RegisterPerformed(Action<InputAction.CallbackContext> performed) => RegisterListeners(null, performed, null);

        public void UnregisterPerformed(Action<InputAction.CallbackContext> performed) => UnregisterListeners(null, performed, null);

        public T ReadValue<T>() => Action.ReadValue<T>();

        public bool IsPressed() => Action.IsPressed();

        public bool WasPressedThisFrame() => Action.WasPressedThisFrame();

        public bool WasReleasedThisFrame() => Action.WasReleasedThisFrame();
    }

    public interface IInputManager
    {
        InputActionLayer Layer { get; }

        Schemes Scheme { get; }

        event Action<InputActionLayer> LayerChanged;
    }

    /// <summary>
    /// The input service: keeps the current input layer (raising <see cref="LayerChanged"/> when it changes) and the
    /// control scheme (mouse and keyboard). Registers itself as <see cref="IInputManager"/> in Awake.
    /// </summary>
    public class InputManager : MonoBehaviour, IInputManager
    {
        [SerializeField] InputActionLayer m_Layer = new InputActionLayer();

        public InputActionLayer Layer => m_Layer;

        public Schemes Scheme => Schemes.MouseKeyboard;

        public event Action<InputActionLayer> LayerChanged;

        void Awake() => Services.Register<IInputManager>(this);

        void OnDestroy() => Services.Unregister<IInputManager>(this);

        /// <summary>Makes the layer current; raises <see cref="LayerChanged"/> when it differs from the current one.</summary>
        public void SetLayer(InputActionLayer layer)
        {
            layer = layer ?? new InputActionLayer();
            if (layer == m_Layer)
            {
                return;
            }

            m_Layer = layer;
            LayerChanged?.Invoke(layer);
        }
    }
}
