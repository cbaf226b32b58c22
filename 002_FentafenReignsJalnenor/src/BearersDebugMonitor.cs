/*
 * Draws the bearer debug panel from the game model's current context. The panel has a grid of
 * coloured blocks, green where a bearer's value is above zero and red otherwise, followed by a
 * comma-separated list of the bearers above zero. The Title getter counts the same condition to
 * show met/total. Bearers with no trait entry, or whose traits contain TraitType.Invalid, are left
 * out of the count, the map and the list. Inspector fields choose which sections appear and how
 * many entries go on each row.
 */
using System.Text;
using ReignsCore.DoD;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class BearersDebugMonitor : BaseDebugMonitor
    {
        [SerializeField] private bool m_ShowMap     = true;
        /// <summary>
        /// Blocks per map row before a line break; Min(5) keeps the inspector value at 5 or more.
        /// </summary>
        [SerializeField][Min(5)] private int m_MapWidth     = 25;
        [SerializeField] private bool m_ShowList    = true;
        /// <summary>
        /// Names per list row; each name is followed by ", ".
        /// </summary>
        [SerializeField][Min(1)] private int m_ListWidth    = 5;

        private readonly StringBuilder m_Output = new StringBuilder();


        const string ms_Block = "■";
        const string ms_WhiteBlock = "<color=white>■</color>";
        const string ms_RedBlock = "<color=red>■</color>";
        const string ms_GreenBlock = "<color=green>■</color>";

        public override string Id => "bearers";
        public override string Title
        {
            get
            {
                var gm = Services.Get<IGameModel>(false);
                var context = gm?.CurrentContext;
                if (context == null)
                {
                    return "Bearers";
                }

                // The total counts every slot in context.bearer, including slots the loop skips,
                // so 3 met out of 10 slots with 2 invalid still reads [3/10].
                int totalBears = context.bearer.Length;
                int metBears = 0;
                for (int i = 0; i < context.bearer.Length; i++)
                {
                    if (i < gm.BearerData.Traits.Length && gm.BearerData.Traits[i].Traits.Contains(TraitType.Invalid) == false)
                        if (context.bearer[i].value > 0)
                            metBears++;
                }

                return $"Bearers [{metBears}/{totalBears}]";
            }
        }

        protected override string GetLabel(Config config)
        {
            var gm = Services.Get<IGameModel>(false);
            var context = gm?.CurrentContext;
            if (context == null)
            {
                return config.Red("No Context");
            }

            m_Output.Clear();

            if (m_ShowMap)
            {
                m_Output.Append(config.BeginSize(Config.Sizes.ExtraSmall));
                int col = 0;
                // Starts at index 2, so slots 0 and 1 never appear in the map, although the Title
                // loop counts them.
                for (int i = 2; i < context.bearer.Length; i++)
                {
                    if (i < gm.BearerData.Traits.Length && gm.BearerData.Traits[i].Traits.Contains(TraitType.Invalid) == false)
                    {
                        m_Output.Append(context.bearer[i].value > 0 ? ms_GreenBlock : ms_RedBlock);
                        // col advances only for drawn blocks, so skipped bearers do not shift the
                        // row breaks; with a width of 25, the 25th drawn block ends the row.
                        if (++col >= m_MapWidth)
                        {
                            m_Output.AppendLine();
                            col = 0;
                        }
                    }
                }

                m_Output.TrimEnd().AppendLine();
                m_Output.Append(config.EndSize);
            }

            if (m_ShowList)
            {
                m_Output.Append(config.BeginSize(Config.Sizes.ExtraSmall));
                int col = 0;
                // Same start index and validity filter as the map; only bearers with a value above
                // zero are listed.
                for (int i = 2; i < context.bearer.Length; i++)
                {
                    if (i < gm.BearerData.Traits.Length && gm.BearerData.Traits[i].Traits.Contains(TraitType.Invalid) == false)
                    if (context.bearer[i].value > 0)
                    {
                        // The slot index is cast straight to BearerType, so the printed name is
                        // the enum member whose value equals the index.
                        var id = (BearerType)i;
                        m_Output.Append(id.ToString());
                        m_Output.Append(", ");
                        if (++col >= m_ListWidth)
                        {
                            m_Output.AppendLine();
                            col = 0;
                        }
                    }
                }

                m_Output.TrimEnd().Append(config.EndSize);
            }

            return m_Output.ToString();
        }
    }
}
