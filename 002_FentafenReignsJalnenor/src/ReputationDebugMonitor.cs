/*
 * Shows the current context's level and reputation custom variables in bold, one per line, or a
 * red No Context when no model or context is available.
 */
using System.Text;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class ReputationDebugMonitor : Scaffold.DebugMonitors.BaseDebugMonitor
    {
        public override string Id => "reputation";
        public override string Title => "Reputation";

        protected override string GetLabel(Scaffold.DebugMonitors.Config config)
        {
            m_Output.Clear();
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            if (context == null) {
                return config.Red("No Context");
            }
            m_Output.Append("Level: ");
            // Both values are read fresh on every call, so the label follows the context as it
            // changes.
            m_Output.Append(config.Bold($"{context.GetCustomVarValue(CustomType.level)}"));
            m_Output.AppendLine();

            m_Output.Append("Reputation: ");
            m_Output.Append(config.Bold($"{context.GetCustomVarValue(CustomType.reputation)}"));
            m_Output.AppendLine();

            return $"{m_Output.TrimEnd()}";
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
