// Stand-in for the engine's UI event system (UnityEngine.EventSystems: EventSystem, event data, handler interfaces, ExecuteEvents), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; }
    }

    /// <summary>The data of a pointer event; the stand-in's only pointer event is a left click.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>
    /// The scene's event system: the current one is the last enabled. Keeps the selected GameObject and sends
    /// select/deselect to it. There is no real pointer: the pointer is over a GameObject only while a click is
    /// being delivered through <see cref="ExecuteEvents.Click"/>.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_Selecting;

        internal static GameObject pointerOver;

        public static EventSystem current => s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError($"Attempting to select {selected} while already selecting an object.");
                return;
            }

            if (selected == m_CurrentSelected)
            {
                return;
            }

            m_Selecting = true;
            try
            {
                ExecuteEvents.Execute<IDeselectHandler>(m_CurrentSelected, pointer, (h, d) => h.OnDeselect(d));
                m_CurrentSelected = selected;
                ExecuteEvents.Execute<ISelectHandler>(m_CurrentSelected, pointer, (h, d) => h.OnSelect(d));
            }
            finally
            {
                m_Selecting = false;
            }
        }

        public bool IsPointerOverGameObject() => pointerOver != null && pointerOver.activeInHierarchy;

        private void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
        }

        private void OnDisable() => s_Enabled.Remove(this);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>Calls the function on every enabled handler component of the GameObject; true if any was called.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> function) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }

            var handlers = new List<T>();
            foreach (var component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }

            foreach (var handler in handlers)
            {
                // as the engine does, a handler's exception is logged and the event goes on
                try
                {
                    function(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return handlers.Count > 0;
        }

        /// <summary>The first GameObject from the target up through its parents with an enabled T handler.</summary>
        private static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                foreach (var component in t.gameObject.GetComponents<Component>())
                {
                    if (component is T && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    {
                        return t.gameObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Host entry: a left click on the GameObject, as a pointer press and release over it would give: the
        /// nearest selectable (ISelectHandler) from the target up through its parents becomes the current
        /// EventSystem's selection (if there is an EventSystem), then the nearest click handler from the target up
        /// gets OnPointerClick. Returns false when the GameObject is missing or inactive or nothing on it or above it
        /// handles the click.
        /// </summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }

            var eventSystem = EventSystem.current;
            var data = new PointerEventData(eventSystem);
            EventSystem.pointerOver = target;
            try
            {
                if (eventSystem != null)
                {
                    eventSystem.SetSelectedGameObject(GetEventHandler<ISelectHandler>(target), data);
                }

                var press = GetEventHandler<IPointerClickHandler>(target);
                return press != null && Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            }
            finally
            {
                EventSystem.pointerOver = null;
            }
        }
    }
}
