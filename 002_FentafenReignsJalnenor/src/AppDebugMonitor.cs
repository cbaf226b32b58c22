/*
 * Builds a one-line debug label with the app manager's current state, or a red "No App Manager"
 * message when that service is not found.
 */
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;

namespace Fentafen.Reigns.Jalnenor
{
    public class AppDebugMonitor : BaseDebugMonitor
    {
        public override string Id    => "app";
        public override string Title => "App";

        private readonly StringBuilder m_Output = new StringBuilder();

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();

            var appManager = Services.Get<IAppManager>(false);
            if (appManager == null)
            {
                return config.Red("No App Manager");
            }

            m_Output.AppendLine($"State: {appManager.CurrentState}");

            // The trailing line break from AppendLine stays in the label, since no TrimEnd is
            // applied here.
            return m_Output.ToString();
        }
    }
}
