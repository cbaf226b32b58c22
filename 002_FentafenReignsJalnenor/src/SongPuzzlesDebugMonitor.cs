/*
 * Shows song puzzle progress from the current game's SongPuzzleState array, where each entry holds
 * a state of 0, 1 or 2, and any other value is shown in red. The title tallies those three states
 * over the whole array. GetLabel can draw a grid of coloured blocks and a list of puzzle names
 * coloured the same way, each part switched by an inspector flag. Both parts start at index 2 and
 * cast the index to SongPuzzleType for names.
 */
using System.Text;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class SongPuzzlesDebugMonitor : Scaffold.DebugMonitors.BaseDebugMonitor
    {
        public override string Id => "song_puzzles";
        public override string Title {
            get {
                var model = Services.Get<IGameModel>(false);
                var context = model?.CurrentContext;
                if (context == null) {
                    return "Song Puzzles";
                }
                // totalCount is the full array length, so states other than 0, 1 or 2 add only to
                // the total; for example states {0,2,2,5} give [2|0|1/4].
                var totalCount = model.CurrentGame.SongPuzzleState.Length;
                var zeroCount = 0;
                var oneCount = 0;
                var twoCount = 0;
                foreach (var state in model.CurrentGame.SongPuzzleState) {
                    switch (state) {
                        case 0:
                            zeroCount++;
                            continue;
                        case 1:
                            oneCount++;
                            continue;
                        case 2:
                            twoCount++;
                            continue;
                    }
                }

                m_Output.Clear();
                m_Output.Append("Song Puzzles ");
                m_Output.Append("[");
                m_Output.Append($"<color=green>{twoCount}</color>|");
                m_Output.Append($"<color=white>{oneCount}</color>|");
                m_Output.Append($"<color=red>{zeroCount}</color>/");
                m_Output.Append($"{totalCount}");
                m_Output.Append("]");

                return $"{m_Output}";
            }
        }

        /// <summary>
        /// m_MapWidth sets blocks per grid row and m_ListWidth sets names per list row; Min keeps
        /// them at least 5 and 1 in the inspector.
        /// </summary>
        [SerializeField] private bool m_ShowMap = true;
        [Min(5)]
        [SerializeField] private int m_MapWidth = 25;
        [SerializeField] private bool m_ShowList = true;
        [Min(1)]
        [SerializeField] private int m_ListWidth = 5;

        private const string ms_Block = "■";
        private const string ms_GreyBlock = "<color=grey>■</color>";
        private const string ms_WhiteBlock = "<color=white>■</color>";
        private const string ms_RedBlock = "<color=red>■</color>";
        private const string ms_GreenBlock = "<color=green>■</color>";
        private const string ms_BlueBlock = "<color=#00C0FF>■</color>";
        private const string ms_BlackBlock = "<color=black>■</color>";

        protected override string GetLabel(Scaffold.DebugMonitors.Config config)
        {
            var model = Services.Get<IGameModel>(false);
            var context = model?.CurrentContext;
            if (context == null) {
                return config.Red("No Context");
            }

            m_Output.Clear();

            if (m_ShowMap) {
                m_Output.Append(config.BeginSize(Scaffold.DebugMonitors.Config.Sizes.Tiny));
                var index = 0;
                // Starts at index 2, so the first two entries are neither drawn nor listed, while
                // the title still counts them.
                for (var i = 2 ; i < model.CurrentGame.SongPuzzleState.Length; i++) {
                    var state = model.CurrentGame.SongPuzzleState[i];
                    var color = state switch
                    {
                        0 => ms_GreyBlock,
                        1 => ms_WhiteBlock,
                        2 => ms_GreenBlock,
                        _ => ms_RedBlock
                    };
                    m_Output.Append(color);
                    // After every m_MapWidth blocks a line break starts the next row; with width
                    // 25 and 60 drawn entries that gives rows of 25, 25 and 10.
                    if (++index >= m_MapWidth) {
                        m_Output.AppendLine();
                        index = 0;
                    }
                }
                m_Output.TrimEnd().AppendLine();
                m_Output.Append(config.EndSize);
            }

            if (m_ShowList) {
                m_Output.Append(config.BeginSize(Scaffold.DebugMonitors.Config.Sizes.Tiny));
                var index = 0;
                for (var i = 2 ; i < model.CurrentGame.SongPuzzleState.Length; i++) {
                    var state = model.CurrentGame.SongPuzzleState[i];
                    // The array index is used as the SongPuzzleType value, so the printed name is
                    // the enum member at that position.
                    var type = (SongPuzzleType)i;
                    var name = type.ToString();
                    var color = state switch
                    {
                        0 => config.Grey(name),
                        1 => name,
                        2 => config.Green(name),
                        _ => config.Red(name)
                    };
                    m_Output.Append(color);
                    // Each name is followed by a comma and a space; when a row reaches m_ListWidth
                    // names, the buffer goes through TrimEnd before the line break.
                    m_Output.Append(", ");
                    if (++index >= m_ListWidth) {
                        m_Output.TrimEnd().AppendLine();
                        index = 0;
                    }
                }
                m_Output.Append(config.EndSize);
            }

            return $"{m_Output.TrimEnd()}";
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
