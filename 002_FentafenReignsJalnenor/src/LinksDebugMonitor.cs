/*
 * Shows the current context's pending links. Title appends the link count when there are any
 * links. GetLabel lists each link as "In ticks Go To target", reading linkTarget and linkTicks at
 * the same index. A negative target is shown together with the node ids stored under that alias in
 * the node manager's aliasValues.
 */
using System.Text;
using Scaffold.DebugMonitors;
using ReignsCore.DoD;
using Context = ReignsCore.DoD.Context;
using NodeData = ReignsCore.DoD.NodeData;

namespace Fentafen.Reigns.Jalnenor
{
    public class LinksDebugMonitor : BaseDebugMonitor
    {
        private readonly StringBuilder m_Title = new StringBuilder();
        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "links";

        public override string Title
        {
            get
            {
                m_Title.Clear();
                m_Title.Append("Links");

                // With no game model the lifted int? is null, and null > 0 is false. In that case,
                // or when the count is 0, the title stays plain "Links".
                var linkCount = Scaffold.Services.Get<IGameModel>(false)?.CurrentContext.linkTarget.Count;
                if (linkCount > 0)
                {
                    m_Title.Append(": [");
                    m_Title.Append($"<color=green>{linkCount}</color>");
                    m_Title.Append("]");
                }

                return m_Title.ToString();
            }
        }

        protected override string GetLabel(Config config)
        {
            var gameModel = Scaffold.Services.Get<IGameModel>(false);
            if (gameModel == null)
                return config.Error("No GameModel");
            
            var nodeData = Scaffold.Services.Get<NodeManager>(false).nodeData;

            m_Output.Clear();

            // linkTicks is read at every index of linkTarget, so it must be at least as long.
            int linkCount = gameModel.CurrentContext.linkTarget.Count;
            if (linkCount == 0)
            {
                m_Output.AppendLine("No Links");
            }
            else
            {
                for (int i = 0; i < linkCount; i++)
                {
                    int link = gameModel.CurrentContext.linkTarget[i];
                    int ticks = gameModel.CurrentContext.linkTicks[i];

                    m_Output.Append("In ");
                    m_Output.Append(config.Green($"{ticks}"));
                    m_Output.Append(" Go To ");
                    m_Output.Append(config.Green($"{link}"));

                    if (link < 0)
                    {
                        // A negative target refers to an alias by its magnitude. Example: a target
                        // of -3 reads aliasValues[3] and lists its values.
                        int alias = link * -1;
                        var ids = nodeData.aliasValues[alias];
                        m_Output.Append(" (aliases:");
                        foreach (var id in ids.values)
                        {
                            m_Output.Append($" {id}");
                        }

                        m_Output.Append(")");
                    }

                    m_Output.AppendLine();
                }
            }
            
            return m_Output.ToString();
        }
    }
}
