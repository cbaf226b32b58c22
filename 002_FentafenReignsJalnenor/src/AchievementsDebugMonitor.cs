/*
 * Lists every achievement the achievements manager reports, one id per line, with completed ones
 * passed through config.Green and the rest left plain. When that service is not found it returns a
 * red "No Context" label instead.
 */
using System.Text;
using Scaffold;
using Scaffold.Achievements;
using Scaffold.DebugMonitors;

namespace Fentafen.Reigns.Jalnenor
{
    public class AchievementsDebugMonitor : BaseDebugMonitor
    {
        public override string Id    => "achievements";
        public override string Title => "Achievements";

        /// <summary>
        /// Reused across calls to GetLabel, so it is cleared at the start of each one.
        /// </summary>
        private readonly StringBuilder m_Output = new StringBuilder();

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();

            var achievements = Services.Get<IAchievementsManager>(false);
            if (achievements == null)
            {
                return config.Red("No Context");
            }

            foreach (var achievement in achievements.AllAchievements)
            {
                var isComplete = achievements.IsComplete(achievement);
                m_Output.AppendLine($"{(!isComplete ? $"{achievement.Id}" : $"{config.Green($"{achievement.Id}")}")}");
            }

            return m_Output.TrimEnd().ToString();
        }
    }
}
