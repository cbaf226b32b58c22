/*
 * Launches an external executable through System.Diagnostics.Process in a normal window, passing
 * arguments only when a non-empty string is given.
 */
using UnityEngine;
using Unity.Mathematics;
using System.Diagnostics;

public static class EditorTools
{

    /// <summary>
    /// Starts cmd process with optional arguments
    /// </summary>
    public static void StartCmd(string fullPath, string args = "")
    {
        ProcessStartInfo startInfo = new ProcessStartInfo(fullPath);
        startInfo.WindowStyle = ProcessWindowStyle.Normal;
        if (args.Length > 0) { startInfo.Arguments = args; }
        Process.Start(startInfo);
    }
}
