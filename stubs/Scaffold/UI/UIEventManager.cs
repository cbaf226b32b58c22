// Stand-in for the studio framework's UI event service (Scaffold.UI.IUIEventManager and its implementation), written from this project's callers.
using System;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>Page-level UI input: previous/next (shoulder buttons, tab keys).</summary>
    public interface IUIEventManager
    {
        event Action Previous;
        event Action Next;
    }

    /// <summary>
    /// The UI event service: registers itself as <see cref="IUIEventManager"/> while it lives. Input reaches it
    /// through <see cref="RaisePrevious"/>, <see cref="RaiseNext"/> and the left/right navigation calls, which
    /// go to the <see cref="UINavigable"/> of the selected element.
    /// </summary>
    public class UIEventManager : MonoBehaviour, IUIEventManager
    {
        public event Action Previous;
        public event Action Next;

        public void RaisePrevious() => Previous?.Invoke();

        public void RaiseNext() => Next?.Invoke();

        /// <summary>Navigates left on the selected element; false when nothing selected takes navigation.</summary>
        public bool NavigateLeft() => Navigate(false);

        /// <summary>Navigates right on the selected element; false when nothing selected takes navigation.</summary>
        public bool NavigateRight() => Navigate(true);

        private static bool Navigate(bool isRight)
        {
            var selected = SelectionHelper.GetSelected();
            var navigable = selected != null ? selected.GetComponent<UINavigable>() : null;
            return navigable != null && navigable.Navigate(isRight);
        }

        private void Awake()
        {
            Services.Register<IUIEventManager>(this);
        }

        private void OnDestroy()
        {
            Services.Unregister<IUIEventManager>(this);
        }
    }
}
