// Stand-in for the studio framework's navigable UI part (Scaffold.UI.UINavigable), written from this project's callers.
using System;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// Receives left/right navigation while its element is the selected one (the UI event manager routes it
    /// here) and reports it through <see cref="LeftNavigated"/> and <see cref="RightNavigated"/>.
    /// </summary>
    public class UINavigable : MonoBehaviour
    {
        /// <summary>A navigation step as its handlers get it: the navigable that received it.</summary>
        public readonly struct NavigationResult
        {
            public readonly UINavigable Navigable;

            public NavigationResult(UINavigable navigable)
            {
                Navigable = navigable;
            }
        }

        public event Action<NavigationResult> LeftNavigated;
        public event Action<NavigationResult> RightNavigated;

        /// <summary>Delivers one navigation step; ignored while the element is inactive or not interactable.</summary>
        internal bool Navigate(bool isRight)
        {
            if (!UIDisableable.CanInteract(this)) return false;

            var result = new NavigationResult(this);
            if (isRight) RightNavigated?.Invoke(result);
            else LeftNavigated?.Invoke(result);
            return true;
        }
    }
}
