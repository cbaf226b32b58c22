#if UNITY_EDITOR || LOCALIZATION_TOOLS
namespace Fentafen.Reigns.Jalnenor.Editor
{
    using Scaffold;
    using Scaffold.Display;
    using System.Collections;
    using System.IO;
    using UnityEngine;
    using UnityEngine.InputSystem;

    public class MarketingScreenshotsManager : MonoBehaviour
    {
        private ServiceRef<IGameModel> m_GameModel = new ServiceRef<IGameModel>();
        private ServiceRef<INarrativeViewModel> m_NarrativeVM = new ServiceRef<INarrativeViewModel>();
        private ServiceRef<LocationManager> m_LocationManager = new ServiceRef<LocationManager>();
        private ServiceRef<IDisplayManager> m_DisplayManager = new ServiceRef<IDisplayManager>();

        private struct Resolution
        {
            public int Width;
            public int Height;
            public string Name;
        }

        private readonly Resolution[] m_Resolutions = new Resolution[]
        {
            new Resolution { Width = 1920, Height = 1080, Name = "Steam" },
            new Resolution { Width = 1920, Height = 1080, Name = "GooglePlayLandscape" },
            new Resolution { Width = 1080, Height = 1920, Name = "GooglePlayPortrait" },
            new Resolution { Width = 2688, Height = 1242, Name = "iPhoneLandscape" },
            new Resolution { Width = 1242, Height = 2688, Name = "iPhonePortrait" },
            new Resolution { Width = 2752, Height = 2064, Name = "iPadLandscape" },
            new Resolution { Width = 2064, Height = 2752, Name = "iPadPortrait" },
        };        

        private int m_NodeID = 0;
        private LocationType m_Background = 0;
        private string m_Description = null;

        Coroutine m_Coroutine = null;

        private void Update()
        {
            if (Keyboard.current.f11Key.wasPressedThisFrame)
            {
                Capture();
            }
        }

        private void Capture()
        {
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_Coroutine = StartCoroutine(Capture_Coroutine());
        }

        private IEnumerator Capture_Coroutine()
        {
            var oldDisplayMode = m_DisplayManager.Ref.DisplayMode;
            var oldWindowedSize = m_DisplayManager.Ref.WindowedSize;
            Time.timeScale = 0.0f;
            var baseDir = Path.Combine(Application.persistentDataPath, "Screenshots", "Marketing");
            var directory = baseDir;

            const int MAX_ATTEMPTS = int.MaxValue;
            for (int attempt = 0; attempt < MAX_ATTEMPTS; attempt++)
            {
                directory = Path.Combine(baseDir, $"{attempt}");

                if (Directory.Exists(directory) == false)
                {
                    break;
                }
            }

            Directory.CreateDirectory(directory);

            foreach (var resolution in m_Resolutions)
            {
                int scaleFactor = 1;

                int width = resolution.Width;
                int height = resolution.Height;

                var size = m_DisplayManager.Ref.FullScreenSize;

                if (resolution.Width > size.x || resolution.Height > size.y)
                {
                    scaleFactor = 2;
                    width /= scaleFactor;
                    height /= scaleFactor;
                }

                Log.Important("============================================================");
                Log.Important($"Capturing: {resolution.Name} at {resolution.Width} x {resolution.Height}");
                Log.Important($"Setting resolution to: {width} x {height} @ {scaleFactor}x");

                m_DisplayManager.Ref.WindowedSize = new Vector2Int(width, height);
                m_DisplayManager.Ref.DisplayMode = DisplayModes.Windowed;
                yield return null;
                yield return null;

                if (Screen.width != width || Screen.height != height)
                {
                    Log.Error($"Screen resolution is: {Screen.width} x {Screen.height} but should be {width} x {height}");
                }
                else
                {
                    Log.Important($"Screen resolution is now: {Screen.width} x {Screen.height}");
                }

                foreach (SupportedLanguages languageID in EnumHelper.GetValues<SupportedLanguages>())
                {
                    LocalisationUtil.SetLanguageIndex((int)languageID);
                    yield return null;
                    var path = Path.Combine(directory, $"{resolution.Name}_{resolution.Width}x{resolution.Height}_{languageID}.png");
                    ScreenCapture.CaptureScreenshot(path, scaleFactor);
                    Log.Important($"Captured screenshot: {path} ({resolution.Width} x {resolution.Height} @ {scaleFactor}x)");
                    yield return null;
                }

                Log.Important("============================================================");
            }

            LocalisationUtil.SetLanguageIndex(0);
            m_DisplayManager.Ref.WindowedSize = oldWindowedSize;
            m_DisplayManager.Ref.DisplayMode = oldDisplayMode;
            Time.timeScale = 1.0f;
        }
    }
}
#endif
