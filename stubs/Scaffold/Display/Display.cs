// Stand-in for the studio framework's display service (Scaffold.Display: DisplayModes, IDisplayManager), written from this project's callers.
using UnityEngine;

namespace Scaffold.Display
{
    public enum DisplayModes
    {
        Windowed,
    }

    public interface IDisplayManager
    {
        DisplayModes DisplayMode { get; set; }

        Vector2Int WindowedSize { get; set; }

        Vector2Int FullScreenSize { get; }
    }

    /// <summary>
    /// The display service with no window: it keeps the display mode and window size it is given; the full-screen
    /// size is the screen's. Registers itself as <see cref="IDisplayManager"/> in Awake.
    /// </summary>
    public class DisplayManager : MonoBehaviour, IDisplayManager
    {
        public DisplayModes DisplayMode { get; set; } = DisplayModes.Windowed;

        public Vector2Int WindowedSize { get; set; }

        public Vector2Int FullScreenSize => new Vector2Int(Screen.width, Screen.height);

        void Awake()
        {
            WindowedSize = FullScreenSize;
            Services.Register<IDisplayManager>(this);
        }

        void OnDestroy() => Services.Unregister<IDisplayManager>(this);
    }
}
