/*
 * Shows the current context's header values from human through monster. Compact mode prints bold
 * "name value" pairs separated by grey bars and wraps every m_Width entries. The other mode prints
 * one padded value per line with the name after it. Values are coloured by the bands in Colourise.
 */
using System;
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class HeadersDebugMonitor : BaseDebugMonitor
    {
        [SerializeField] private bool m_Compact = true;
        /// <summary>
        /// Number of pairs per row in compact mode; it has no effect in list mode.
        /// </summary>
        [Min(1f)] [SerializeField] private int m_Width = 4;

        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "headers";

        public override string Title => "Headers";

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();
            
            var context = Scaffold.Services.Get<IGameModel>(false)?.CurrentContext;
            if (context == null)
            {
                // no game running
                return config.Red("No Context");
            }

            if (m_Compact)
            {
                int colCount = 0;
                // The loop covers every integer from human to monster, so it depends on those
                // HeaderType values being consecutive, and any member that lies between them is
                // shown too.
                for (int i = (int)HeaderType.human; i <= (int)HeaderType.monster; i++)
                {
                    var type = (HeaderType)i;
                    string header = config.Bold(type.ToString());
                    var value = context.GetHeaderValue(type);
                    string text  = Colourise(config, value, false);

                    // colCount resets to 0 after each line break, so the grey bar only appears
                    // between entries on the same row.
                    m_Output.Append(colCount > 0 ? config.Grey(" | ") : "");
                    m_Output.Append(header + " " + text);

                    if (++colCount >= m_Width)
                    {
                        m_Output.AppendLine();
                        colCount = 0;
                    }
                }
            }
            else
            {
                for (int i = (int)HeaderType.human; i <= (int)HeaderType.monster; i++)
                {
                    var type = (HeaderType)i;
                    string header = type.ToString();
                    var value = context.GetHeaderValue(type);
                    string text  = Colourise(config, value, true);
                    m_Output.AppendLine(text + " " + header);
                }
            }

            return m_Output.TrimEnd().ToString();
        }

        /// <summary>
        /// Colour bands: above 90 red, 81–90 yellow, 20–80 green, 10–19 yellow, below 10 red.
        /// Example: 85 is yellow, 50 green, 15 yellow, 5 red. Padding to width 5 is applied only in
        /// list mode, so the values line up there.
        /// </summary>
        private string Colourise(Config config, int value, bool pad)
        {
            string text = value.ToString();
            if (pad)
                text = text.PadLeft(5);

            text = value > 90 ? config.Red(text)
                : value > 80 ? config.Yellow(text)
                : value >= 20 ? config.Green(text)
                : value >= 10 ? config.Yellow(text)
                : config.Red(text);
            return text;
        }
    }
}
