/*
 * Shows the onboarding step kept in the current context's custom variable as a run label, or a red
 * No Context when no model or context is available.
 */
using System.Text;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class OnboardingDebugMonitor : Scaffold.DebugMonitors.BaseDebugMonitor
    {
        public override string Id => "onboarding";
        public override string Title => "Onboarding";

        protected override string GetLabel(Scaffold.DebugMonitors.Config config)
        {
            m_Output.Clear();
            var game = Services.Get<IGameModel>(false);
            var context = game?.CurrentContext;
            if (context == null) {
                return config.Red("No Context");
            }
            var value = context.GetCustomVarValue(CustomType.onboarding_step);
            // Zero or negative means first run, 1 second run and 2 third run; any value of 3 or
            // more counts as complete.
            var text = value switch {
                <= 0 => "first run",
                1 => "second run",
                2 => "third run",
                _ => "complete"
            };

            m_Output.Append("Onboarding step: ");
            m_Output.Append(config.Bold($"{text}"));
            m_Output.AppendLine();

            return $"{m_Output.TrimEnd()}";
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
