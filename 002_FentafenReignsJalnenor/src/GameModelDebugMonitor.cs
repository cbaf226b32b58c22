/*
 * Prints the game model's current node index, followed by its active path with one small line per
 * node. Each node is paired with the choice stored at the same position in ActivePathChoices.
 */
using System.Linq;
using System.Text;
using Scaffold.DebugMonitors;

namespace Fentafen.Reigns.Jalnenor
{
    public class GameModelDebugMonitor : BaseDebugMonitor
    {
        private readonly StringBuilder m_Title = new StringBuilder();
        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "game_model";

        public override string Title => "Game Model";

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();
            
            var gameModel = Scaffold.Services.Get<IGameModel>(false);
            m_Output.Append(config.Bold("Node Index: "));
            m_Output.Append($"{gameModel.CurrentNodeIndex}");
            m_Output.AppendLine();
            
            m_Output.AppendLine(config.Bold($"Active Path: ({gameModel.ActivePath.Count})"));
            // ActivePathChoices is indexed with the same position as ActivePath, so it needs at
            // least as many entries. ElementAt walks the collection from the start for types that
            // offer no indexer.
            for (int i = 0; i < gameModel.ActivePath.Count; i++)
            {
                var node = gameModel.ActivePath.ElementAt(i);
                var choice = gameModel.ActivePathChoices[i];

                m_Output.AppendLine(config.Small($"  {node} => {choice}"));
            }
            
            return m_Output.ToString();
        }
    }
}
