using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Shortcuts to registered services for views that only need them now and then. Each gives
    /// null while its service is not registered.
    /// </summary>
    public static class ServiceLocator
    {
        public static IGameModel GameModel => Services.Get<IGameModel>(false);

        public static CheatsComponent Cheats => Services.Get<CheatsComponent>(false);

        public static SpeechManager SpeechManager => Services.Get<SpeechManager>(false);
    }
}
