// The start: the game's scene built headless, played from lines typed on standard input.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Saves and settings go where GAME_SAVES points, by default a folder under the current directory.
            HeadlessHost.PersistentDataPath = Environment.GetEnvironmentVariable("GAME_SAVES") ?? Path.Combine(Directory.GetCurrentDirectory(), "saves");

            var terminal = new Terminal(Console.Out);
            // The first argument picks the scene: the game's, or one that plays itself until its work is done.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "automated-test": Scene.BuildAutomatedTest(args.Skip(1)); break;
                case "screenshot-sandbox": Scene.BuildScreenshotSandbox(); break;
                case "combat-sandbox": Scene.BuildCombatSandbox(); break;
                default: Scene.Build(); break;
            }
            terminal.Settle();
            while (Scene.Busy() && !HeadlessHost.QuitRequested)
            {
                terminal.Type("wait 1");
            }

            string line;
            while (!HeadlessHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                terminal.Type(line);
            }

            terminal.Quit();
        }
    }
}
