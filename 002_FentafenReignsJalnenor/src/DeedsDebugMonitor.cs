/*
 * Shows deed progress for the running game. Title counts three-star, achieved and not-done deeds
 * and wraps each count in colour tags. GetLabel can render a grid of rating digits and a
 * comma-separated list of achieved deed names. Both read ObjectivesState, ObjectiveRatings and
 * ActiveDeedEffects, indexed per deed from index 2 upward. Title and GetLabel each clear and reuse
 * the same StringBuilder.
 */
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedsDebugMonitor : BaseDebugMonitor
    {
        [SerializeField] private bool m_ShowMap = true;
        /// <summary>
        /// Number of rating digits per grid row before a line break; the inspector minimum is 5.
        /// </summary>
        [Min(5f)][SerializeField] private int m_MapWidth = 26;
        [SerializeField] private bool m_ShowList = true;
        /// <summary>
        /// Number of deed names per list row before a line break.
        /// </summary>
        [Min(1f)] [SerializeField] private int m_ListWidth = 5;

        private readonly StringBuilder m_Output = new StringBuilder();

        public override string Id => "deeds";

        public override string Title
        {
            get
            {
                var gameModel = Scaffold.Services.Get<IGameModel>(false);

                if (gameModel?.CurrentContext == null)
                {
                    // no game running
                    return "Deeds";
                }

                int deedTotal = 51 ;
                int notDoneCount = 0;
                int achievedCount = 0;
                int threeStarCount = 0;
    
                // A state of 0 counts as not done and a state of 1 or more counts as achieved, so
                // a negative state counts as neither. The three-star count checks only the rating,
                // independently of the state. The loop stops at objectiveCount, while GetLabel
                // loops to ObjectivesState.Length.
                for (int i = 2; i < ReignsConstants.objectiveCount; i++) //2 -- 52
                {
                    notDoneCount += gameModel.CurrentGame.ObjectivesState[i] == 0 ? 1 : 0;
                    achievedCount += gameModel.CurrentGame.ObjectivesState[i] >= 1 ? 1 : 0;
                    threeStarCount += gameModel.CurrentGame.ObjectiveRatings[i] >= 3 ? 1 : 0;
                }

                m_Output.Clear();
                
                m_Output.Append("Deeds ");
                m_Output.Append("[");
                m_Output.Append($"<color=green>{threeStarCount}</color>|");
                m_Output.Append($"<color=white>{achievedCount}</color>|");
                m_Output.Append($"<color=red>{notDoneCount}</color>/");
                m_Output.Append($"{deedTotal}");
                m_Output.Append("]");
                
                return m_Output.ToString();
            }
        }

        protected override string GetLabel(Config config)
        {
            var gameModel = Scaffold.Services.Get<IGameModel>(false);
            if (gameModel?.CurrentContext == null)
            {
                // no game running
                return config.Red("No Context");
            }

            m_Output.Clear();

            if (m_ShowMap)
            {
                m_Output.Append(config.BeginSize(Config.Sizes.Small));
                int colCount = 0;
                for (int i = 2; i < gameModel.CurrentGame.ObjectivesState.Length; i++)
                {
                    // Colour priority: an active deed effect wins (light blue), then not done
                    // (grey), then a rating of exactly 3 (green), otherwise white. Every grid cell
                    // shows the rating digit itself.
                    bool isDeedEffected = gameModel.CurrentGame.ActiveDeedEffects[i];
                    int deedState = gameModel.CurrentGame.ObjectivesState[i];
                    int deedRating = gameModel.CurrentGame.ObjectiveRatings[i];

                    string colour = "white";

                    if (isDeedEffected)
                        colour = "#00C0FF";
                    else if (deedState == 0)
                        colour = "grey";
                    else if (deedRating == 3)
                        colour = "green";

                    m_Output.Append($"<color={colour}>{deedRating}</color>");

                    // Example: with m_MapWidth 26, a line break follows every 26th digit and the
                    // counter restarts.
                    if (++colCount >= m_MapWidth)
                    {
                        m_Output.AppendLine();
                        colCount = 0;
                    }
                }

                m_Output.TrimEnd().AppendLine();
                m_Output.Append(config.EndSize);
            }

            if (m_ShowList)
            {
                m_Output.Append(config.BeginSize(Config.Sizes.Small));
                int colCount = 0;
                for (int i = 2; i < gameModel.CurrentGame.ObjectivesState.Length; i++)
                {
                    // Only deeds with a state above 0 are listed, and colCount counts only those,
                    // so every list row holds m_ListWidth achieved names.
                    if (gameModel.CurrentGame.ObjectivesState[i] > 0)
                    {
                        // The name comes from casting the array index to ObjectiveType. An index
                        // with no matching enum member prints as its number.
                        ObjectiveType deedType = (ObjectiveType)i;
                        string deedName = deedType.ToString();

                        bool isDeedEffected = gameModel.CurrentGame.ActiveDeedEffects[i];
                        bool isThreeStarred = gameModel.CurrentGame.ObjectiveRatings[i] >= 3;

                        // Uses the same priority as the grid, except that three stars here means a
                        // rating of 3 or more.
                        deedName = isDeedEffected ? config.Blue(deedName) : isThreeStarred ? config.Green(deedName) : config.White(deedName);
                        m_Output.Append(deedName);

                        m_Output.Append(", ");
                        
                        if (++colCount >= m_ListWidth)
                        {
                            m_Output.TrimEnd().AppendLine();
                            colCount = 0;
                        }
                    }
                }

                m_Output.Append(config.EndSize);
            }

            return m_Output.TrimEnd().ToString();
        }
    }
}
