/*
 * Shows the current context's custom variables whose value is above zero, in small text. The Title
 * reports how many are above zero out of context.NumCustomVars. With ten or fewer variables, each
 * one gets its own line with the name followed by the value padded to five characters. With more,
 * entries are packed three per line as bold name=value pairs separated by commas.
 */
using System.Linq;
using System.Text;
using ReignsCore.DoD;
using Scaffold;
using Scaffold.DebugMonitors;

namespace Fentafen.Reigns.Jalnenor
{
    public class CustomVariablesDebugMonitor : BaseDebugMonitor
    {
        public override string Id    => "customvars";

        public override string Title
        {
            get
            {
                var context = Services.Get<IGameModel>(false)?.CurrentContext;
                if (context == null)
                {
                    return "Custom Vars";
                }

                int totalVars = context.NumCustomVars;
                // Counts over context.CustomVars, while the label reads values through
                // GetCustomVarValue; both use value > 0 as the test.
                int metVars = context.CustomVars.Count(o => o.value > 0);
                return $"Custom Vars [{metVars}/{totalVars}]";
            }
        }

        private readonly StringBuilder m_Output = new StringBuilder();

        protected override string GetLabel(Config config)
        {
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            if (context == null)
            {
                return config.Red("No Context");
            }

            m_Output.Clear();
            m_Output.Append(config.BeginSize(Config.Sizes.ExtraSmall));
            int count = context.NumCustomVars;
            // The threshold applies to the number of variables defined, not the number shown, so
            // 11 defined with only 2 set still uses the packed layout.
            if (count <= 10)
            {
                for (int i = 0; i < count; i++)
                {
                    var customID = (CustomType)i;
                    var customName = customID.ToString();
                    int value = context.GetCustomVarValue(customID);
                    if (value > 0)
                    {
                        // PadLeft(5) right-aligns values of up to five digits; for example, 42
                        // becomes three spaces followed by 42.
                        var valueStr = config.Green(value.ToString().PadLeft(5));
                        m_Output.Append(customName);
                        m_Output.Append(" ");
                        m_Output.Append(valueStr);
                        m_Output.AppendLine();
                    }
                }
            }
            else
            {
                int col = 0;
                for (int i = 0; i < count; i++)
                {
                    var customID = (CustomType)i;
                    var customName = customID.ToString();
                    int value = context.GetCustomVarValue(customID);
                    if (value > 0)
                    {
                        m_Output.Append(config.Bold(customName));
                        m_Output.Append("=");
                        m_Output.Append(config.Green(value.ToString()));
                        m_Output.Append(", ");
                        // Only shown variables advance col, so every third shown pair ends a row.
                        if (++col >= 3)
                        {
                            m_Output.TrimEnd().AppendLine();
                            col = 0;
                        }
                    }
                }
            }

            m_Output.TrimEnd();
            m_Output.Append(config.EndSize);

            return m_Output.ToString();
        }
    }
}
