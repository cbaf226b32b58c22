/*
 * Records automated play-throughs as a list of reigns and turns what was logged into CSV text
 * reports. The constructor opens the first reign. Every Log call and CloseCurrentReign forwards to
 * the last reign in the list, so StartNewReign must be called to begin logging into a fresh one.
 * ToStepsCsv reports only the current reign, while the stats, nodes, bearers, deeds and combats
 * reports flatten the steps of all reigns. The custom-var report and the intro-complete column
 * read live game state through Services instead of logged steps, and the text columns come from
 * LocalisationUtil at the moment a report is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLove.StateMachine;
using Fentafen.Reigns.Jalnenor.Combat;
using ReignsCore.DoD;
using Scaffold;
using Scaffold.Csv;

namespace Fentafen.Reigns.Jalnenor.Automation
{
    /// <summary>
    /// Holds one run's settings and its reigns. Reports can be built at any time without closing
    /// the current reign.
    /// </summary>
    public class AutomatedTestDataStore
    {
        private string m_ID;
        private float m_DecisionBias;
        /// <summary>
        /// Set only in the constructor and written back out as the "Seed:" row of the stats report.
        /// </summary>
        private readonly int m_Seed;
        private DateTime m_StartTime;
        private DateTime m_EndTime;
        /// <summary>
        /// Reigns in the order they were started; the last entry is the one all logging goes to.
        /// </summary>
        private List<AutomatedReignStore> m_Reigns;

        public AutomatedTestDataStore(string id, float decisionBias, int seed)
        {
           m_ID = id;
           m_DecisionBias = decisionBias;
           m_Seed = seed;
           // Opening a reign here makes sure CurrentReign has an entry before the first Log call;
           // without it m_Reigns would still be null.
           StartNewReign();
        }

        public void StartNewReign()
        {
            if(m_Reigns == null)
            {
                m_Reigns = new List<AutomatedReignStore>();
            }

            // The name is the count before adding, so reigns are named "0", "1", "2" and so on,
            // matching their list index.
            m_Reigns.Add(new AutomatedReignStore(m_Reigns.Count.ToString()));

        }

        public void CloseCurrentReign(string outcome, bool includeFinalState = true)
        {
           
            // Only finalises the current reign and does not start another, so logging keeps going
            // into the same reign until StartNewReign is called.
            CurrentReign.AddFinalContext(outcome, includeFinalState, true);
        }

        public void LogStep(DataStep step)
        {
           CurrentReign.AddStep(step);
        }

        public void LogNodeID(int id)
        {
            CurrentReign.AddNodeID(id);
        }

        public void LogNodeBearer(string id)
        {
            CurrentReign.AddNodeBearer(id);
        }

        public void LogPoolIDs(bool[] pool)
        {
            CurrentReign.AddPoolIDs(pool);
        }

        /// <summary>
        /// Builds one row per step of the current reign only. With the flag set, only Death and
        /// InterReign steps are kept.
        /// </summary>
        public string ToStepsCsv(bool onlyDeathsAndInterReigns = false)
        {
            var csv = new CsvWriter();

            csv.AddRow
            (
                "Type",
                "Node ID",
                "Bearer ID",
                "Bearer Variation",
                "Death ID",
                "Death Name",
                "Swipe",
                "Human",
                "NonHuman",
                "Sorcerer",
                "Monster",
                "Deed 1 ID",
                "Deed 1 Name",
                "Deed 1 Rating",
                "Deed 2 ID",
                "Deed 2 Name",
                "Deed 2 Rating",
                "Deed 3 ID",
                "Deed 3 Name",
                "Deed 3 Rating",
                "Days Survived",
                "Bearers Met",
                "Score",
                "Score Multiplier",
                "Multiplied Score",
                "Level",
                "Question",
                "Response",
                "Description"
            );

            // Fetched once before the loop and reused for every row.
            var localisationManager = LocalisationUtil.LocalisationManager;
            var languageIndex = LocalisationUtil.CurrentLanguageIndex;

            foreach (var step in CurrentReign.stepData)
            {
                if (onlyDeathsAndInterReigns)
                {
                    // Inside the switch, break leaves the switch and keeps the step, while
                    // continue skips straight to the next step.
                    switch (step.TypeAsEnum)
                    {
                        case DataStep.Types.Death:
                        case DataStep.Types.InterReign:
                            break;
                        default:
                            continue;
                    }
                }

                var rowData = new List<string>();
                // Steps with a negative node ID get blank Question and Response cells instead of a
                // localisation lookup; the response text depends on which side was swiped.
                var question = step.NodeIDAsInt >=0 ? localisationManager.GetNodeLoc(step.NodeIDAsInt).GetQuestion() : "";
                var response = step.NodeIDAsInt >=0 ? localisationManager.GetNodeLoc(step.NodeIDAsInt).GetResponse(step.IsLeft, languageIndex, false) : "";
                // The values must stay in the same order as the 29 header names above. For
                // example, RunLength fills "Days Survived" and the two looked-up strings fill
                // Question and Response.
                rowData.AddRange
                (
                    new[]
                    {
                        step.Type,
                        step.NodeID,
                        step.BearerID,
                        step.BearerVariation,
                        step.DeathID,
                        step.DeathName,
                        step.Swipe,
                        step.HeaderHuman,
                        step.HeaderNonHuman,
                        step.HeaderSorcerer,
                        step.HeaderMonster,
                        step.Deed1ID,
                        step.Deed1Name,
                        step.Deed1Rating,
                        step.Deed2ID,
                        step.Deed2Name,
                        step.Deed2Rating,
                        step.Deed3ID,
                        step.Deed3Name,
                        step.Deed3Rating,
                        step.RunLength,
                        step.BearersMet,
                        step.Score,
                        step.ScoreMultiplier,
                        step.MultipliedScore,
                        step.Level,
                        question,
                        response,
                        step.Description
                    }
                );

                csv.AddRow(rowData);
            }

            return csv.ToString();
        }

        /// <summary>
        /// Summarises the steps of every reign into label/value rows. Empty categories produce
        /// zeros or blank cells rather than exceptions.
        /// </summary>
        public string ToStatsCsv()
        {
            var combatManager = Services.Get<MinigameManager>(false);
           
            var csv = new CsvWriter();
            
            //Totals
            var allSteps = m_Reigns.SelectMany(reign => reign.stepData).ToArray();
            // Steps are split by type once, and each section below works from these arrays.
            var nodes = allSteps.Where(step => step.TypeAsEnum == DataStep.Types.Node).ToArray();
            var combats = allSteps.Where(step => step.TypeAsEnum == DataStep.Types.Combat).ToArray();
            // Only the death ID strings are kept, so deaths are grouped and compared by text.
            var deaths = allSteps.Where(step => step.TypeAsEnum == DataStep.Types.Death).Select(step => step.DeathID).ToArray();
            var interReigns = allSteps.Where(step => step.TypeAsEnum == DataStep.Types.InterReign).ToArray();
            
            //Reigns
            var runLengths = interReigns.Select(step => int.Parse(step.RunLength)).ToArray();
            // The guards are needed because Min, Max and Average throw on an empty sequence. With
            // run lengths 12, 30 and 21 the rows read 12, 30 and 21.00; int.Parse throws if a
            // RunLength is not numeric.
            var minRun = runLengths.Length > 0 ? runLengths.Min() : 0;
            var maxRun = runLengths.Length > 0 ? runLengths.Max() : 0;
            var averageRun = runLengths.Length > 0 ? runLengths.Average() : 0.0d;
            
            //Deaths
            var allDeaths = EnumHelper.GetValues<DeathType>(EnumHelper.SortModes.AsGroup)
                .Where(deathID => deathID != DeathType.none && deathID != DeathType.all)
                .Select(deathID => deathID.ToString())
                .OrderBy(deathID => deathID)
                .ToArray();
            
            // Sorting by descending count puts the most common death first and the least common
            // last. OrderByDescending is stable, so ties keep first-seen order: deaths A, B, A
            // give A(2) then B(1).
            var deathGroups = deaths.GroupBy(deathID => deathID)
                .OrderByDescending(group => group.Count())
                .ToArray();
            
            // The sequence is sorted by name so the list cells come out alphabetically.
            var allSeenDeaths = deathGroups.Select(group => group.Key).Distinct().OrderBy(deathID => deathID).ToArray();
            // Every DeathType except none and all, minus those seen. Because the comparison is by
            // string, a seen ID only removes an entry when its text equals the enum name.
            var allUnseenDeaths = allDeaths.Except(allSeenDeaths).ToArray();
            
            // Both are null when no deaths were logged, and the ?. and ?? "" in the rows below
            // then leave the cells blank.
            var mostCommonDeath = deathGroups.FirstOrDefault();
            var leastCommonDeath = deathGroups.LastOrDefault();
            var totalAllSeenDeaths = deathGroups.Length;
            var totalUnseenDeaths = allUnseenDeaths.Length;

            //Interreigns
            var scores = interReigns.Select(step => step.MultipliedScoreAsInt).ToArray();
            // Scores come from the multiplied score of inter-reign steps and use the same empty
            // guards as run lengths.
            var minScore = scores.Length > 0 ? scores.Min() : 0;
            var maxScore = scores.Length > 0 ? scores.Max() : 0;
            var averageScore = scores.Length > 0 ? scores.Average() : 0.0d;
            
            //Combats
            var allCombats = combatManager.AllCombats.Select(combat => combat.Id).OrderBy(combatID => combatID);
            // Combat steps are keyed by their BearerID field, the same field ToCombatsCsv matches
            // against combat IDs.
            var fightGroups = combats.GroupBy(combat => combat.BearerID)
                .OrderByDescending(group => group.Count())
                .ToArray();

            var allSeenCombats = fightGroups.Select(group => group.Key).Distinct().OrderBy(combatID => combatID).ToArray();
            // Combat IDs are turned into strings so they can be compared against the string
            // BearerID keys.
            var allUnseenCombats = allCombats.Select(combatID => combatID.ToString()).Except(allSeenCombats).OrderBy(combatID => combatID).ToArray();
            
            var mostCommonCombat = fightGroups.FirstOrDefault();
            var leastCommonCombat = fightGroups.LastOrDefault();
            var totalCombatsSeen = allSeenCombats.Length;
            var totalCombatsNotSeen = allUnseenCombats.Length;
            
            //Nodes
            var nodeIDs = nodes.Select(node => node.NodeIDAsInt).Distinct().OrderBy(nodeID => nodeID).ToArray();
            // Distinct node IDs are subtracted, not visits, so revisiting a node does not change
            // this value.
            var nodesNotSeen = 1275 - nodeIDs.Length;
            
            //Bearers
            var bearerIDs = nodes.Select(node => node.BearerIDAsEnum).Distinct().ToArray();
            var totalSeenBearers = bearerIDs.Length;
            // Counts distinct bearers taken from Node steps only; combat and other step types do
            // not count.
            var totalUnseenBearers = 132 - bearerIDs.Length;
        
            //Build
            
            csv.AddRow();
            // Every row below keeps the first column blank, puts the label in the second and the
            // value in the third. List rows carry extra cells after that.
            csv.AddRow("", "Summary");
            
            csv.AddRow();
            csv.AddRow("", "Seed:", $"{m_Seed}");
            
            csv.AddRow();
            // This value is the number of Death steps across all reigns.
            csv.AddRow("", "Number of Reigns:", $"{deaths.Length}");

            csv.AddRow();
            csv.AddRow("", "Shortest Reign Length:", $"{minRun}");
            csv.AddRow("", "Longest Reign Length:", $"{maxRun}");
            // F2 prints two decimals, so an average of 21 becomes "21.00".
            csv.AddRow("", "Average Reign Length:", $"{averageRun:F2}");
            
            csv.AddRow();
            csv.AddRow("", "Lowest Score:", $"{minScore}");
            csv.AddRow("", "Highest Score:", $"{maxScore}");
            csv.AddRow("", "Average Score:", $"{averageScore:F2}");

            csv.AddRow();
            csv.AddRow("", "Total Combats:", $"{combats.Length}");

            // The count comes before the combat key. If no combats were logged, both cells are
            // blank.
            csv.AddRow("", "Most Common Combat:", $"{mostCommonCombat?.Count()}", mostCommonCombat?.Key ?? "");
            csv.AddRow("", "Least Common Combat:", $"{leastCommonCombat?.Count()}", leastCommonCombat?.Key ?? "");
            // Concatenates the label cells with the ID list, so each seen combat ID gets its own
            // cell after the total.
            csv.AddRow
            (
                new[]
                {
                    new[] {"", "Combats Fought:", $"{totalCombatsSeen}"},
                    allSeenCombats
                }.SelectMany(x => x)
            );
            
            csv.AddRow
            (
                new[]
                {
                    new[] {"", "Combats Not Fought:", $"{totalCombatsNotSeen}"},
                    allUnseenCombats
                }
                .SelectMany(x => x)
            );
            
            csv.AddRow();
            csv.AddRow("", "Most Common Death:", $"{mostCommonDeath?.Count()}", mostCommonDeath?.Key ?? "");
            csv.AddRow("", "Least Common Death:", $"{leastCommonDeath?.Count()}", leastCommonDeath?.Key ?? "");
            csv.AddRow
            (
                new[]
                {
                    new[] {"", "Deaths Met:", $"{totalAllSeenDeaths}"},
                    allSeenDeaths
                }
                .SelectMany(x => x)
            );
            
            csv.AddRow
            (
                new[]
                {
                    new[] {"", "Deaths Not Met:", $"{totalUnseenDeaths}"},
                    allUnseenDeaths
                }
                .SelectMany(x => x)
            );

            csv.AddRow();
            // The total counts every Node step including repeats; the unique row counts distinct
            // IDs.
            csv.AddRow("", "Total Nodes Seen:", $"{nodes.Length}");
            csv.AddRow("", "Unique Nodes Seen:", $"{nodeIDs.Length}");
            csv.AddRow("", "Nodes Not Seen:", $"{nodesNotSeen}");
            
            csv.AddRow();
            csv.AddRow("", "Bearers Seen:", $"{totalSeenBearers}");
            csv.AddRow("", "Nodes Not Seen:", $"{totalUnseenBearers}");
            
            return csv.ToString();
        }

        /// <summary>
        /// Writes one row per node ID from 2 up to nodeCount - 1, whether seen or not, with counts
        /// taken from all reigns. Index and Node ID hold the same value.
        /// </summary>
        public string ToNodesCsv()
        {
            var localisationManager = LocalisationUtil.LocalisationManager;
            var languageIndex = LocalisationUtil.CurrentLanguageIndex;
            var nodeManager = Services.Get<NodeManager>(false);
            var csv = new CsvWriter();

            var nodes = m_Reigns.SelectMany(reign => reign.stepData).ToArray()
                .Where(step => step.TypeAsEnum == DataStep.Types.Node)
                .ToArray();
            
            csv.AddRow
            (
                "Index",
                "Node ID",
                "Seen",
                "Swiped Left",
                "Swiped Right",
                "Bearer ID",
                "Conditions",
                "Question"
            );

            for (var nodeID = 2; nodeID < ReignsConstants.nodeCount; nodeID++)
            {
                // The whole node array is scanned again for each ID.
                var nodeEntries = nodes.Where(step => step.NodeIDAsInt == nodeID).ToArray();
                var totalTimesNodeSeen = nodeEntries.Length;
                var swipedLeft = nodeEntries.Count(step => step.IsLeft);
                // Everything that is not a left swipe counts as right, so left plus right always
                // equals the seen count.
                var swipedRight = nodeEntries.Count(step => step.IsLeft == false);
                var bearerType = nodeManager.nodeData.bearerType[nodeID];
                // A node's conditions are joined with " && "; a node with none gives an empty
                // cell.
                var conditions = string.Join
                (
                    " && ",
                    nodeManager.nodeData.conditions[nodeID].values.Select(c => c.Stringify())
                );
                var question = localisationManager.GetNodeLoc(nodeID).GetQuestion();

                csv.AddRow
                (
                    $"{nodeID}",
                    $"{nodeID}",
                    $"{totalTimesNodeSeen}",
                    $"{swipedLeft}",
                    $"{swipedRight}",
                    $"{bearerType}",
                    $"{conditions}",
                    $"{question}"
                );
            }
            
            return csv.ToString();
        }

        /// <summary>
        /// Writes one row per bearer ID from 2 up to bearerCount - 1, with how many logged Node
        /// steps had that bearer.
        /// </summary>
        public string ToBearersCsv()
        {
            var gameModel = Services.Get<IGameModel>(false);
            var csv = new CsvWriter();
            
            var nodes = m_Reigns.SelectMany(reign => reign.stepData).ToArray()
                .Where(step => step.TypeAsEnum == DataStep.Types.Node)
                .ToArray();
            
            csv.AddRow("Index", "Bearer ID", "Met", "Intro Complete");

            for (var bearerID = 2; bearerID < ReignsConstants.bearerCount; bearerID++)
            {
                var totalTimesBearerNodeSeen = nodes.Where(step => (int)step.BearerIDAsEnum == bearerID).ToArray().Count();
                // Builds "<bearer name>_intro_complete" and parses it case-insensitively as a
                // CustomType. When a matching custom var exists, its value is read from the
                // current game context; otherwise the cell is blank.
                var isIntroComplete = Enum.TryParse($"{(BearerType)bearerID}_intro_complete", true, out CustomType customVarID)
                    ? $"{gameModel.CurrentContext.GetCustomVarValue(customVarID)}" 
                    : "";

                csv.AddRow
                (
                    $"{bearerID}",
                    $"{(BearerType)bearerID}",
                    $"{totalTimesBearerNodeSeen}",
                    $"{isIntroComplete}"
                );
            }
            
            return csv.ToString();
        }

        /// <summary>
        /// For each objective from index 2, counts the inter-reign steps that carry the deed and
        /// how many rated it 1, 2 or 3. A rating outside 1 to 3 is counted only under Selected.
        /// </summary>
        public string ToDeedsCsv()
        {
            var localisationManager = LocalisationUtil.LocalisationManager;
            var interReigns = m_Reigns.SelectMany(reign => reign.stepData).ToArray()
                .Where(step => step.TypeAsEnum == DataStep.Types.InterReign)
                .ToList();
            
            var csv = new CsvWriter();
            csv.AddRow("Deed ID", "Deed Name", "Selected", "1 Starred", "2 Starred", "3 Starred");
            for (var deedIndex = 2; deedIndex < ReignsConstants.objectiveCount; deedIndex++)
            {
                var deedID = (ObjectiveType)deedIndex;
                var selections = interReigns.Where(step => step.HasDeed(deedID)).ToArray();
                var totalSelections = selections.Count();
                var totalOneStars = selections.Count(step => step.GetDeedRating(deedID) == 1);
                var totalTwoStars = selections.Count(step => step.GetDeedRating(deedID) == 2);
                var totalThreeStars = selections.Count(step => step.GetDeedRating(deedID) == 3);
                // Deed names come from localisation at call time, so they follow the current
                // language.
                var deedName = localisationManager.GetObjectiveLoc((int)deedID).GetTitle();

                csv.AddRow
                (
                    $"{deedID}",
                    $"{deedName}",
                    $"{totalSelections}",
                    $"{totalOneStars}",
                    $"{totalTwoStars}",
                    $"{totalThreeStars}"
                );
            }
            
            return csv.ToString();
        }

        /// <summary>
        /// Writes one row per combat in MinigameManager.AllCombats, in that order, with the number
        /// of logged Combat steps for it across all reigns.
        /// </summary>
        public string ToCombatsCsv()
        {
            var combatManager = Services.Get<MinigameManager>(false);
            var allCombats = combatManager.AllCombats.Select(combat => combat.Id);

            var combats = m_Reigns.SelectMany(reign => reign.stepData).ToArray()
                .Where(step => step.TypeAsEnum == DataStep.Types.Combat)
                .ToArray();
            
            var csv = new CsvWriter();
            csv.AddRow("Index", "Combat ID", "Fought");
            foreach (var combatID in allCombats)
            {
                // Matches the step's BearerIDAsEnum to the combat ID, the same field ToStatsCsv
                // groups combats by.
                var timesFought = combats.Where(step => step.BearerIDAsEnum == combatID).ToArray().Count();

                csv.AddRow
                (
                    $"{(int)combatID}",
                    $"{combatID}",
                    $"{timesFought}"
                );
            }
            
            return csv.ToString();
        }

        /// <summary>
        /// Snapshots every custom variable from index 2 up to customCount - 1 from the live game
        /// context. It reflects the state when called, not anything logged in the reigns.
        /// </summary>
        public string ToCustomVarsCsv()
        {
            var gameModel = Services.Get<IGameModel>(false);
            var csv = new CsvWriter();
            csv.AddRow("Index", "Custom Var ID", "Value");
            for (var customVarIndex = 2; customVarIndex < ReignsConstants.customCount; customVarIndex++)
            {
                var value = gameModel.CurrentContext.GetCustomVarValue((CustomType)customVarIndex);

                csv.AddRow
                (
                    $"{customVarIndex}",
                    $"{(CustomType)customVarIndex}",
                    $"{value}"
                );
            }
            
            return csv.ToString();
        }

        /// <summary>
        /// Always the last reign added; the constructor's StartNewReign call makes sure the list is
        /// never empty when this is read.
        /// </summary>
        private AutomatedReignStore CurrentReign => m_Reigns[m_Reigns.Count - 1];
    }
}
