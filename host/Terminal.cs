// The player's side of the start: typed lines become console commands and input, frames run, and the screen's texts are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Scaffold;
using Scaffold.Console;
using Scaffold.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Host
{
    public class Terminal
    {
        const float FrameTime = 1f / 30f;
        const float QuietTime = 1f;
        const float MaxSettleTime = 5f;

        readonly TextWriter m_Out;
        readonly Dictionary<TMP_Text, string> m_Shown = new Dictionary<TMP_Text, string>();
        string m_Clickables = "";

        public Terminal(TextWriter output)
        {
            m_Out = output;
        }

        /// <summary>One typed line: an input word, a wait, a click, or a line for the game's console.</summary>
        public void Type(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                Settle();
                return;
            }

            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                // A side also moves the selected element, as the UI's navigation does.
                case "left":
                    Press("DigitalPosition", -1f, "Horizontal");
                    (Services.Get<IUIEventManager>(false) as UIEventManager)?.NavigateLeft();
                    break;
                case "right":
                    Press("DigitalPosition", 1f, "Horizontal");
                    (Services.Get<IUIEventManager>(false) as UIEventManager)?.NavigateRight();
                    break;
                case "confirm":
                    Press("Confirm", 1f);
                    break;
                case "continue":
                    Press("Continue", 1f);
                    break;
                case "wait":
                    Run(float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? seconds : 1f);
                    break;
                case "click":
                    Click(rest);
                    break;
                default:
                    var console = Services.Get<IConsoleManager>(false) as ConsoleManager;
                    if (console != null && console.IsCommand(line))
                    {
                        console.Execute(line);
                    }
                    else
                    {
                        m_Out.WriteLine($"? unknown line: {line}");
                    }
                    break;
            }

            Settle();
        }

        /// <summary>Runs frames until the screen has been quiet for a second of game time, or a few seconds have passed.</summary>
        public void Settle()
        {
            float quiet = 0f;
            for (float time = 0f; time < MaxSettleTime && quiet < QuietTime && !HeadlessHost.QuitRequested; time += FrameTime)
            {
                HeadlessHost.RunFrame(FrameTime);
                quiet = PrintScreen() ? 0f : quiet + FrameTime;
            }
        }

        /// <summary>End of input: the application quits, and the game's quit handling runs.</summary>
        public void Quit()
        {
            HeadlessHost.SendApplicationFocus(false);
            HeadlessHost.SendApplicationQuit();
            HeadlessHost.RunFrame(FrameTime);
        }

        void Run(float seconds)
        {
            for (float time = 0f; time < seconds; time += FrameTime)
            {
                HeadlessHost.RunFrame(FrameTime);
                PrintScreen();
            }
        }

        // A press and its release, a frame apart, as a key or button gives them.
        // A side also turns the combat hero, which reads its own action.
        void Press(string action, float value, string also = null)
        {
            if (InputAction.Trigger(action, value) + (also == null ? 0 : InputAction.Trigger(also, value)) == 0)
            {
                m_Out.WriteLine($"? no input action {action} in the scene");
            }
            HeadlessHost.RunFrame(FrameTime);
            InputAction.Trigger(action, 0f);
            if (also != null) InputAction.Trigger(also, 0f);
        }

        void Click(string name)
        {
            var target = HeadlessHost.AllGameObjects.FirstOrDefault(go => go != null && go.activeInHierarchy && go.name == name && go.GetComponent<UIClickable>() != null)
                ?? HeadlessHost.AllGameObjects.FirstOrDefault(go => go != null && go.activeInHierarchy && go.name == name);
            if (target == null || !ExecuteEvents.Click(target))
            {
                m_Out.WriteLine($"? nothing to click named {name}");
            }
        }

        // Prints the texts that changed on screen, and the clickable elements when they change; true when anything did.
        bool PrintScreen()
        {
            bool changed = false;
            var shown = HeadlessHost.AllGameObjects.Where(go => go != null && go.activeInHierarchy).ToList();
            foreach (var text in shown.SelectMany(go => go.GetComponents<TMP_Text>()))
            {
                var value = text.text ?? "";
                if (value.Length > 0 && (!m_Shown.TryGetValue(text, out var before) || before != value))
                {
                    m_Out.WriteLine($"  [{PathOf(text.transform)}] {value}");
                    changed = true;
                }
                m_Shown[text] = value;
            }

            var clickables = string.Join(", ", shown.Where(go => go.GetComponent<UIClickable>() != null).Select(go => go.name).Distinct());
            if (clickables != m_Clickables)
            {
                m_Clickables = clickables;
                m_Out.WriteLine($"  clickable: {clickables}");
                changed = true;
            }

            return changed;
        }

        static string PathOf(Transform transform) =>
            transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
