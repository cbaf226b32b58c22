/*
 * Reports the narrative input service's state, resolved through a ServiceRef: the current
 * selection zone and raw card position, the fallback position, the selected zone, and the time
 * since the last interaction. When the reference is empty it returns an error label early;
 * otherwise it builds the lines in a reused StringBuilder.
 */
using System.Text;
using Scaffold.DebugMonitors;

namespace Fentafen.Reigns.Jalnenor
{
    public class NarrativeInputsDebugMonitor : BaseDebugMonitor
    {
        private Scaffold.ServiceRef<INarrativeInputs> m_NarrativeInputs;
        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "narrative_inputs";

        public override string Title => "Narrative Inputs";

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();

            if (m_NarrativeInputs.Ref == null)
                return config.Red("No Game Inputs");
            
            var zone = m_NarrativeInputs.Ref.Zone;
            // Only the Left and Right zones count as active. Any other zone, and its position, are
            // shown in grey.
            bool active = zone == CardSelectionZones.Left || zone == CardSelectionZones.Right;

            var rawPosition = m_NarrativeInputs.Ref.Position;
            m_Output.Append("Card Position: ");
            m_Output.Append(active ? config.Green($"{zone}") : config.Grey($"{zone}"));
            m_Output.Append(" | ");
            // F2 rounds to two decimals, for example 0.4567 prints as "0.46".
            m_Output.Append(active ? config.Green($"{rawPosition:F2}") : config.Grey($"{rawPosition:F2}"));
            m_Output.AppendLine();
            
            m_Output.Append(config.Bold("Fallback: "));
            m_Output.Append($"{m_NarrativeInputs.Ref.FallbackPosition:F2}");
            m_Output.AppendLine();

            // The selected zone is printed even when there is no selection, but in grey, so a
            // stale value is not mistaken for a live one.
            bool selected = m_NarrativeInputs.Ref.HasSelection;
            var selectedZone = m_NarrativeInputs.Ref.SelectedZone;
            m_Output.Append(config.Bold("Selected: "));
            m_Output.Append(selected ? config.Green($"{selectedZone}") : config.Grey($"{selectedZone}"));
            m_Output.AppendLine();

            m_Output.Append(config.Bold("Last Interaction: "));
            m_Output.Append($"{m_NarrativeInputs.Ref.TimeSinceInteraction:F2} seconds ago");
            m_Output.AppendLine();
            
            return m_Output.ToString();
        }
    }
}
