/*
 * Shows, for the current node, how one chosen outcome (load, yes or no) would change the game
 * state. The title names the outcome and appends the node index in green once it is above zero.
 * GetLabel reads the model, node data and localisation through Services. It prints each header's
 * current value, coloured by Colourise, next to the matching change from GetHeaderOutcome, then
 * lists every outcome element and, for yes or no, the response text. Output goes into a
 * StringBuilder field that is cleared at the start of each call and reused.
 */
using System.Collections.Generic;
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using ReignsCore.DoD;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class NodeOutcomeDebugMonitor : BaseDebugMonitor
    {
        /// <summary>
        /// Each outcome gets its own id, for example node_outcome.Yes, so monitors for different
        /// outcomes have different ids.
        /// </summary>
        public override string Id => $"node_outcome.{m_Outcome}";
        public override string Title {
            get {
                // m_Title is reused on every read, so it is cleared first; the interpolation
                // returns a new string built from its contents.
                m_Title.Clear();
                m_Title.Append($"Node Outcome: {m_Outcome}");
                // With no model service the index falls back to -1, and the bracketed index is
                // appended only for values above zero.
                var nodeIndex = Services.Get<IGameModel>(false)?.CurrentNodeIndex ?? -1;
                if (nodeIndex > 0) {
                    m_Title.Append(" [");
                    m_Title.Append($"<color=green>{nodeIndex}</color>");
                    m_Title.Append("]");
                }
                return $"{m_Title}";
            }
        }

        /// <summary>
        /// Set per instance in the inspector; it picks the id, the table read in GetLabel and
        /// whether a response is shown.
        /// </summary>
        [SerializeField] Outcomes m_Outcome;

        private enum Outcomes
        {
            Load, Yes, No,
        }

        protected override string GetLabel(Config config)
        {
            // Writes one line per element. Links show uid and extra, triggers show extra, and
            // every other element shows its type and then its op: set as =uid in blue, a negative
            // add as -uid in red and a positive add as +uid in green. An add of zero or any other
            // op prints ???.
            void OutputOutcomes(IEnumerable<DataElement> elements)
            {
                foreach (var element in elements) {
                    if (element.type == DataElementType.link) {
                        m_Output.Append(config.Bold("link: "));
                        m_Output.Append(config.Blue($"{element.uid}"));
                        m_Output.Append(" (");
                        m_Output.Append(config.Blue($"{element.extra}"));
                        m_Output.Append(")");
                        m_Output.AppendLine();
                        continue;
                    }
                    if (element.type == DataElementType.trigger) {
                        m_Output.Append(config.Bold("trigger: "));
                        m_Output.Append(config.Blue($"{element.extra}"));
                        m_Output.AppendLine();
                        continue;
                    }
                    string op;
                    switch (element.op) {
                        case ElementOp.set:
                            op = config.Blue("=" + element.UIDtoString(element.type, element.uid));
                            break;
                        case ElementOp.add when element.value < 0:
                            op = config.Red("-" + element.UIDtoString(element.type, element.uid));
                            break;
                        case ElementOp.add when element.value > 0:
                            op = config.Green("+" + element.UIDtoString(element.type, element.uid));
                            break;
                        default:
                            op = config.Error("???");
                            break;
                    }
                    m_Output.Append(config.Bold($"{element.type}"));
                    m_Output.Append(": ");
                    m_Output.Append(op);
                    m_Output.AppendLine();
                }

            }

            var model = Services.Get<IGameModel>(false);
            var context = model?.CurrentContext;
            var nodeIndex = model?.CurrentNodeIndex ?? -1;
            // A missing model also yields -1, so both cases stop here before node data is touched.
            if (nodeIndex < 0) {
                return config.Error("No Node");
            }
            var nodeData = Services.Get<NodeManager>(false)?.nodeData;
            if (nodeData == null) {
                return config.Error($"No NodeData for node #{nodeIndex}");
            }

            var nodeLoc = Services.Get<LocalisationManager>(false).GetNodeLoc(nodeIndex);

            m_Output.Clear();
            // Picks this node's element list from the load, yes or no table; the null arm covers
            // only values outside the three declared outcomes.
            var outcomeElements = m_Outcome switch {
                Outcomes.Load => nodeData.load[nodeIndex].values,
                Outcomes.Yes => nodeData.yes[nodeIndex].values,
                Outcomes.No => nodeData.no[nodeIndex].values,
                _ => null,
            };

            // Header types human to monster are the four shown; a " | " separator goes before each
            // one after the first.
            for (var i = (int)HeaderType.human; i <= (int)HeaderType.monster; i++) {
                var type = (HeaderType)i;
                var name = config.Bold($"{type}");
                var value = context.GetHeaderValue(type);
                var outcome = Colourise(config, value, false);
                // Null when no element targets this header, and null interpolates as an empty
                // string.
                var outcomeValue = GetHeaderOutcome(type, outcomeElements, config);

                m_Output.Append(i > (int)HeaderType.human ? config.Grey(" | ") : "");
                m_Output.Append($"{name} {outcome}{outcomeValue}");
            }
            m_Output.AppendLine();
            m_Output.AppendLine();

            if (outcomeElements != null) {
                OutputOutcomes(outcomeElements);
            }
            // Only Yes and No have response text: Yes passes false and No passes true as the first
            // argument. Load yields null, so nothing is appended.
            var response = m_Outcome switch {
                Outcomes.Yes => nodeLoc.GetResponse(false, LocalisationUtil.CurrentLanguageIndex, false),
                Outcomes.No => nodeLoc.GetResponse(true, LocalisationUtil.CurrentLanguageIndex, false),
                _ => null,
            };
            if (response != null) {
                m_Output.AppendLine();
                m_Output.AppendLine(config.Small(response));
            }
            return $"{m_Output.TrimEnd()}";
        }

        /// <summary>
        /// The arms are tried in order, so 95 or 5 is red, 85 or 15 falls to the second arm and is
        /// yellow, and 50 is green. With pad set, the number is right-aligned to five characters
        /// before colouring.
        /// </summary>
        private string Colourise(Config config, int value, bool pad)
        {
            var text = value.ToString();
            if (pad) {
                text = text.PadLeft(5);
            }
            text = value switch {
                > 90 or < 10 => config.Red(text),
                > 80 or < 20 => config.Yellow(text),
                _ => config.Green(text)
            };
            return text;
        }

        /// <summary>
        /// Returns the change for the first header element whose uid equals the header's enum
        /// value, or null if none matches. Set shows the absolute value, so a set of -5 prints as
        /// [=5]. An add of zero prints [???].
        /// </summary>
        private string GetHeaderOutcome(HeaderType header, IEnumerable<DataElement> elements, Config config)
        {
            foreach (var element in elements) {
                var data = element;
                if (data.type != DataElementType.header || data.uid != (int)header) {
                    continue;
                }
                return data.op switch {
                    ElementOp.set => " [" + config.Blue("=" + Mathf.Abs(data.value)) + "]",
                    ElementOp.add when data.value < 0 => " [" + config.Red("-" + Mathf.Abs(data.value)) + "]",
                    ElementOp.add when data.value > 0 => " [" + config.Green("+" + data.value) + "]",
                    _ => " [" + config.Error("???") + "]"
                };
            }
            return null;
        }

        private readonly StringBuilder m_Title = new StringBuilder();
        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
