// The start: the game's scene built headless, played from lines typed on standard input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static void Main()
        {
            // Saves and settings go where GAME_SAVES points, by default a folder under the current directory.
            HeadlessHost.PersistentDataPath = Environment.GetEnvironmentVariable("GAME_SAVES") ?? Path.Combine(Directory.GetCurrentDirectory(), "saves");

            var terminal = new Terminal(Console.Out);
            Scene.Build();
            terminal.Settle();

            string line;
            while (!HeadlessHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                terminal.Type(line);
            }

            terminal.Quit();
        }
    }
}
