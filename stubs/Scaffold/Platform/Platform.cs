// Stand-in for the studio framework's platform service (Scaffold.Platform.IPlatformManager), written from this project's callers.
using UnityEngine;

namespace Scaffold.Platform
{
    public interface IPlatformManager
    {
        bool CanLogIn { get; }

        bool IsLoggedIn { get; }

        /// <summary>Signs in to the platform; <paramref name="interactive"/> lets the platform show its sign-in UI.</summary>
        void LogIn(bool interactive);

        bool CanShowAchievementsUI { get; }

        void ShowAchievementsUI();

        bool CanShowInAppReviewUI { get; }

        void ShowInAppReviewUI();
    }

    /// <summary>
    /// The platform service of a desktop build with no platform account: it cannot log in and has no achievements
    /// or review UI; requests for them are refused and logged. Registers itself as <see cref="IPlatformManager"/> in Awake.
    /// </summary>
    public class PlatformManager : MonoBehaviour, IPlatformManager
    {
        public bool CanLogIn => false;

        public bool IsLoggedIn => false;

        public bool CanShowAchievementsUI => false;

        public bool CanShowInAppReviewUI => false;

        void Awake() => Services.Register<IPlatformManager>(this);

        void OnDestroy() => Services.Unregister<IPlatformManager>(this);

        public void LogIn(bool interactive) => Log.Warning("Platform: this platform has no account to log in to.");

        public void ShowAchievementsUI() => Log.Warning("Platform: this platform has no achievements UI.");

        public void ShowInAppReviewUI() => Log.Warning("Platform: this platform has no review UI.");
    }
}
