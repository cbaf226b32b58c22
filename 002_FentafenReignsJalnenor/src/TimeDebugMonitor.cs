/*
 * Shows every TimeType value of the current context except none and all, in alphabetical order of
 * the enum names. Compact mode packs m_Width entries per row, separated by grey bars. Otherwise
 * each value is right-aligned to five characters on its own line, followed by its name.
 */
using System.Text;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class TimeDebugMonitor : Scaffold.DebugMonitors.BaseDebugMonitor
    {
        public override string Id => "times";
        public override string Title => "Time";

        [SerializeField] private bool m_Compact = true;
        [Min(1)]
        [SerializeField] private int m_Width = 5;


        protected override string GetLabel(Scaffold.DebugMonitors.Config config)
        {
            m_Output.Clear();
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            if (context == null) {
                return config.Red("No Context");
            }
            if (m_Compact) {
                var count = 0;
                foreach (var timeType in EnumHelper.GetValues<TimeType>(EnumHelper.SortModes.Alphabetical)) {
                    if (timeType == TimeType.none || timeType == TimeType.all) {
                        continue;
                    }
                    var value = context.GetTimeValue(timeType);
                    var valueStr = config.Green($"{value}");
                    m_Output.Append(count > 0 ? config.Grey(" | ") : "");
                    m_Output.Append($"{timeType} {valueStr}");
                    // count resets after each row break, so the first entry of a row gets no
                    // separator; with width 5 and 12 types the rows hold 5, 5 and 2.
                    if (++count >= m_Width) {
                        m_Output.AppendLine();
                        count = 0;
                    }
                }
            } else {
                foreach (var timeType in EnumHelper.GetValues<TimeType>(EnumHelper.SortModes.Alphabetical)) {
                    if (timeType == TimeType.none || timeType == TimeType.all) {
                        continue;
                    }

                    var name = timeType.ToString();
                    var value = context.GetTimeValue(timeType);
                    // Padding happens before colouring, so the markup does not count toward the
                    // width; 12 becomes three spaces followed by 12.
                    var valueStr = config.Green($"{value}".PadLeft(5));
                    m_Output.AppendLine($"{valueStr} {name}");
                }
            }

            return $"{m_Output.TrimEnd()}";
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
