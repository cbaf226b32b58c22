// Host-facing entry of the headless engine stand-in (UnityEngine): runs frames and sends application events, the only API outside the engine's own.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class HeadlessHost
    {
        // Runs one frame: Start for new behaviours, coroutines waiting for FixedUpdate, Update, coroutines,
        // LateUpdate, end-of-frame coroutines, then the pending Destroy calls. deltaTime is unscaled seconds.
        public static void RunFrame(float deltaTime) => Engine.RunFrame(deltaTime);

        // Sets Application.isFocused and calls OnApplicationFocus(bool) on the active behaviours.
        public static void SendApplicationFocus(bool focus)
        {
            Application.focused = focus;
            Engine.Broadcast("OnApplicationFocus", new object[] { focus }, true);
        }

        // Calls OnApplicationQuit() on every behaviour that has been awoken.
        public static void SendApplicationQuit() => Engine.Broadcast("OnApplicationQuit", Array.Empty<object>(), false);

        // Set by Application.Quit().
        public static bool QuitRequested { get; set; }

        // Every GameObject of the scene that is alive (not destroyed; not a prefab-like placeholder), in creation order.
        public static IReadOnlyList<GameObject> AllGameObjects => Engine.gameObjects.FindAll(g => !Engine.IsInAsset(g)).ToArray();

        // Folder behind Application.persistentDataPath. Default: ./saves under the current directory.
        public static string PersistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "saves");

        // Folder that Resources.Load reads from. Default: Resources beside the running program.
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
    }
}
