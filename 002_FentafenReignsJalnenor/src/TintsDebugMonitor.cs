/*
 * Shows which entries of the current context's tints array are above zero. The title reports that
 * count over the array length, for example Tints [3/40]. GetLabel can draw a grid with one block
 * per entry, green when above zero and grey otherwise. It can also list each positive tint with
 * its value and TintType name, and each part is switched by an inspector flag.
 */
using System.Text;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class TintsDebugMonitor : Scaffold.DebugMonitors.BaseDebugMonitor
    {
        public override string Id => "tints";
        public override string Title {
            get {
                var context = Services.Get<IGameModel>(false)?.CurrentContext;
                if (context == null) {
                    return "Tints";
                }
                var totalCount = context.tints.Length;
                var count = 0;
                foreach (var tint in context.tints) {
                    if (tint > 0) {
                        ++count;
                    }
                }
                return $"Tints [{count}/{totalCount}]";
            }
        }

        [SerializeField] private bool m_ShowMap = true;
        [Min(5)]
        [SerializeField] private int m_MapWidth = 25;
        [SerializeField] private bool m_ShowList = true;

        protected override string GetLabel(Scaffold.DebugMonitors.Config config)
        {
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            if (context == null) {
                return config.Red("No Context");
            }

            m_Output.Clear();

            if (m_ShowMap) {
                m_Output.Append(config.BeginSize(Scaffold.DebugMonitors.Config.Sizes.Tiny));
                const string blackBlock = "■";
                var greyBlock = config.Grey(blackBlock);
                var greenBlock = config.Green(blackBlock);
                var index = 0;
                for (var i = 0 ; i < context.tints.Length; i++) {
                    var tint = context.tints[i];
                    m_Output.Append(tint > 0 ? greenBlock : greyBlock);
                    // A row ends after m_MapWidth blocks, which Min keeps at 5 or more in the
                    // inspector.
                    if (++index >= m_MapWidth) {
                        m_Output.AppendLine();
                        index = 0;
                    }
                }

                m_Output.AppendLine();
                m_Output.Append(config.EndSize);
            }

            if (m_ShowList) {
                for (var i = 0 ; i < context.tints.Length; i++) {
                    // The array index is cast to TintType, so entry i is named after the enum
                    // member with value i.
                    var type = (TintType)i;
                    var tintValue = context.tints[i];
                    // Zero or negative tints are left out of the list, though the map still draws
                    // them grey.
                    if (tintValue <= 0) {
                        continue;
                    }

                    var name = type.ToString();
                    var value = tintValue.ToString().PadLeft(5);
                    // Thresholds are checked from the top: 7 or more is red, 4 to 6 is yellow and
                    // 1 to 3 is green. The value is padded to five characters before colouring.
                    var colouredValue = tintValue switch {
                        >= 7 => config.Red(value),
                        >= 4 => config.Yellow(value),
                        _ => config.Green(value)
                    };

                    m_Output.Append(colouredValue);
                    m_Output.Append(" ");
                    m_Output.Append(name);
                    m_Output.AppendLine();
                }
            }

            return $"{m_Output.TrimEnd()}";
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
