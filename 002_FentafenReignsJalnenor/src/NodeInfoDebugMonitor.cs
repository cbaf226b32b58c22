/*
 * Shows details of the current node: bearer, region, any conditions, and its localised question
 * word-wrapped to 60 characters. The index comes from the game model and the arrays from the node
 * manager's nodeData, indexed by that node. Title appends the index only when it is above 0, while
 * GetLabel accepts 0, so node 0 gets a full label but a plain title.
 */
using System.Collections.Generic;
using System.Text;
using Scaffold.DebugMonitors;
using ReignsCore.DoD;
using UnityEngine;
using Context = ReignsCore.DoD.Context;
using NodeData = ReignsCore.DoD.NodeData;

namespace Fentafen.Reigns.Jalnenor
{
    public class NodeInfoDebugMonitor : BaseDebugMonitor
    {
        private readonly StringBuilder m_Title = new StringBuilder();
        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "node_info";

        public override string Title
        {
            get
            {
                m_Title.Clear();
                m_Title.Append("Node Info");

                // A missing game model falls back to -1, which the check below treats as no node.
                int nodeIndex = Scaffold.Services.Get<IGameModel>(false)?.CurrentNodeIndex ?? -1;
                if (nodeIndex > 0)
                {
                    m_Title.Append(": [");
                    m_Title.Append($"<color=green>{nodeIndex}</color>");
                    m_Title.Append("]");
                }

                return m_Title.ToString();
            }
        }

        protected override string GetLabel(Config config)
        {
            var nodeIndex = Scaffold.Services.Get<IGameModel>(false)?.CurrentNodeIndex ?? -1;
            if (nodeIndex < 0)
                return config.Error("No Node");

            var nodeData = Scaffold.Services.Get<NodeManager>(false)?.nodeData;
            if (nodeData == null)
                return config.Error($"No NodeData for node #{nodeIndex}");

            var nodeLoc = Scaffold.Services.Get<LocalisationManager>(false).GetNodeLoc(nodeIndex);

            m_Output.Clear();
            
            m_Output.Append(config.Bold("Bearer: "));
            m_Output.AppendLine($"{nodeData.bearerType[nodeIndex]}");
            m_Output.Append(config.Bold("Region: "));
            m_Output.AppendLine($"{nodeData.region[nodeIndex]}");

            // The conditions block, including its blank line and heading, is left out entirely
            // when the node has no conditions.
            var conditions = nodeData.conditions[nodeIndex].values;
            if (conditions.Length > 0)
            {
                m_Output.AppendLine();
                m_Output.AppendLine(config.Bold("Conditions:"));
                foreach (var condition in conditions)
                {
                    m_Output.AppendLine(condition.ToString());
                }
            }
            
            m_Output.AppendLine();
            
            var lines = WordWrap(nodeLoc.GetQuestion(), 60);
            foreach (var line in lines)
            {
                m_Output.AppendLine(config.Small(line));
            }
            
            return m_Output.ToString();
        }

        /// <summary>
        /// Splits text into lines of roughly maxLineLength characters. Each line is broken just
        /// after the last wrap character at or before cursor + maxLineLength, and each piece is
        /// trimmed. Because the search includes position cursor + maxLineLength itself, a line
        /// ending in punctuation can be maxLineLength + 1 characters long. Empty text yields one
        /// empty line.
        /// </summary>
        private static List<string> WordWrap(string text, int maxLineLength)
        {
            var list = new List<string>();
            int cursor = 0;
            int next;
            
            char[] trimChars = new char[] { ' ', '\r', '\n', '\t' };
            char[] wrapChars = new char[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' };

            do
            {
                // Example with max 60 and text length 100: from cursor 0 the search starts at
                // index 60. A space found at 55 gives next 56 and a first line of text[0..56). The
                // rest, 44 characters, fits, so next becomes 100.
                next = cursor + maxLineLength > text.Length ? text.Length : text.LastIndexOfAny(wrapChars, Mathf.Min(text.Length - 1, cursor + maxLineLength)) + 1;

                // When no wrap character lies after the cursor (the search returned -1 or a
                // position in the previous line), the line is hard-cut at maxLineLength so the
                // loop still moves forward.
                if (next <= cursor)
                    next = Mathf.Min(cursor + maxLineLength, text.Length);

                list.Add(text.Substring(cursor, next - cursor).Trim(trimChars));
                cursor = next;

            } while (next < text.Length);

            return list;
        }
    }
}
