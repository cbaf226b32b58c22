/*
 * Builds the text of a "Victories" debug monitor panel from the compendium view model. It writes
 * total combat wins, and unique wins over all combats, into a reused StringBuilder that is cleared
 * on each call. When the view model is unavailable, it writes a single error line instead.
 */
using System.Linq;
using System.Text;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class VictoriesDebugMonitor : BaseDebugMonitor
    {
        public override string Title => "Victories";
        public override string Id => "victories";
        
        private readonly StringBuilder m_Output = new();
        
        private ServiceRef<CompendiumViewModel> m_CompendiumVM;
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<MinigameManager> m_MinigameManager;
        private ServiceRef<MinigameUpgradeManager> m_UpgradeManager;

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();

            CompendiumViewModel compendiumVm = m_CompendiumVM.Ref;
            if (compendiumVm == null)
            {
                m_Output.AppendLine(config.Error("No CompendiumViewModel"));
            }
            else
            {
                m_Output.AppendLine($"Total Wins: {compendiumVm.GetTotalCombatWins()}");
                // Both counts come from counting sequences with LINQ Count(). For example, 3
                // combats won out of 10 prints "Unique Wins: 3 / 10".
                m_Output.AppendLine($"Unique Wins: {compendiumVm.GetCombatsWon().Count()} / {compendiumVm.GetCombats().Count()}");
            }

            return m_Output.ToString();
        }
    }
}
