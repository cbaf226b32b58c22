/*
 * Accumulates statistics for one automated reign run and turns them into summary fields and
 * strings. The constructor records the start time. During the run, AddStep, AddNodeID,
 * AddNodeBearer and AddPoolIDs feed the step list, the per-node and per-bearer counters and the
 * pool flags. AddFinalContext then reads the game model, node manager and localisation services,
 * along with those counters, to fill the public results: durations, death and objective summaries,
 * visit and lock percentages, and decisions-per-death statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Automation
{
    /// <summary>
    /// The results live in public fields, while the two counting dictionaries stay private and are
    /// exposed only through the formatted "key : count" lists built at the end.
    /// </summary>
    [Serializable]
    public class AutomatedReignStore
    {
        public string id;
        public string outcome;
        /// <summary>
        /// Time.time values in seconds; testLength is their difference, set in AddFinalContext.
        /// </summary>
        private float timeStart;
        private float timeEnd;
        public float testLength;

        public int nodeStepsCompleted;
        public int deathCount;
        public int combatCount;

        public int decisionPerDeathMin;
        public int decisionPerDeathMax;
        public double decisionPerDeathAvg;
        public double decisionPerDeathVariance;
        public double decisionPerDeathStdDev;

        // units
        private Dictionary<string, int> unitsMetDict = new Dictionary<string, int>();

        // nodes
        private Dictionary<int, int> allNodesVisited = new Dictionary<int, int>();
        public float percentNodesVisited;

        // progress counters
        public string objectiveSummary;
        public string deathTypeSummary;
        public string bearersSummary;
        public List<int> decisionsPerDeathList = new List<int>();
        public List<string> objectivesCompleted = new List<string>();
        public List<string> deathTypeCount = new List<string>();
        public List<string> bearersMetCount = new List<string>();
        public List<string> nodesVisitedCount = new List<string>();
        public List<string> lockedNodes = new List<string>();


        public float percentNodesLocked;

        /// <summary>
        /// One flag per node, set once a node has ever appeared in a pool and never cleared.
        /// </summary>
        public bool[] poolIDs = new bool[ReignsConstants.nodeCount];
        public List<int> poolIDNumbers = new List<int>(ReignsConstants.nodeCount);
        public int poolIDsTotal;
        public float poolIDsPercent;
        public List<int> IDsNeverInPool = new List<int>();
        public int IDsNeverInPoolTotal;
        public float IDsNeverInPoolPercent;

        public List<DataStep> stepData = new List<DataStep>();

        public AutomatedReignStore(string id)
        {
            timeStart = Time.time;
            this.id = id;
        }

        public void AddStep(DataStep step)
        {
            stepData.Add(step);
        }

        public void AddNodeID(int id)
        {
            // Each call counts one more visit, so the dictionary maps node ID to visit count and
            // its key count is the number of distinct nodes visited.
            if (allNodesVisited.ContainsKey(id))
                allNodesVisited[id] += 1;
            else
                allNodesVisited.Add(id, 1);
        }

        public void AddPoolIDs(bool[] pool)
        {
            // Only the first poolIDs.Length entries of pool are read, so a shorter array would
            // throw.
            for (int nodeID = 0; nodeID < poolIDs.Length; nodeID++)
            {
                // OR keeps a flag true once any earlier pool contained the node.
                poolIDs[nodeID] |= pool[nodeID];
            }
        }

        public void AddNodeBearer(string type)
        {
            if (unitsMetDict.ContainsKey(type))
                unitsMetDict[type] += 1;
            else
                unitsMetDict.Add(type, 1);
        }

        public void AddFinalContext(string outcome, bool includeFinalState, bool includeReadableFinalState)
        {
            IGameModel gameModel = Scaffold.Services.Get<IGameModel>();
            NodeManager nodeManager = Scaffold.Services.Get<NodeManager>();
            LocalisationManager locMan = Scaffold.Services.Get<LocalisationManager>();

            timeEnd = Time.time;
            testLength = timeEnd - timeStart;

            // Deaths are grouped by DeathID text; IDs 3, 3, 5 give "3 : 2" then "5 : 1", ordered
            // by descending count.
            List<DataStep> deaths = stepData.FindAll((step) => step.TypeAsEnum == DataStep.Types.Death);
            Dictionary<string, int> deathsByID = new Dictionary<string, int>();
            foreach (string deathID in deaths.Select((ele) => ele.DeathID.ToString()))
            {
                if (!deathsByID.TryAdd(deathID, 1))
                    deathsByID[deathID]++;
            }
            deathTypeCount.Clear();
            foreach (KeyValuePair<string, int> deathGroup in deathsByID.OrderByDescending((ele) => ele.Value).ToList<KeyValuePair<string, int>>())
            {
                deathTypeCount.Add($"{deathGroup.Key} : {deathGroup.Value}");
            }
            List<string> allBearers = new List<string>();
            // The denominator is the number of distinct bearerVariation values among nodes whose
            // bearer type is anyone, so 4 death IDs against 10 variations give "4 / 10".
            for (int nodeID = 0; nodeID < Scaffold.Constants.Node.MAX_NODES; nodeID++)
            {
                if (nodeManager.nodeData.bearerType[nodeID] == BearerType.anyone)
                    allBearers.Add(nodeManager.nodeData.bearerVariation[nodeID]);
            }
            deathTypeSummary = $"{deathTypeCount.Count} / {allBearers.Distinct().ToList().Count}";

            
            objectivesCompleted.Clear();
            int[] objectiveStates = gameModel.CurrentGame.ObjectivesState;
            for (int objectiveIndex = 0; objectiveIndex < objectiveStates.Length; objectiveIndex++)
            {
                if (objectiveStates[objectiveIndex] == Types.Objectives.State.Complete)
                    objectivesCompleted.Add(locMan.GetObjectiveLoc(objectiveIndex).GetTitle());
            }
            objectiveSummary = $"{objectivesCompleted.Count} / {gameModel.ObjectiveData.ObjectiveCount}";

            // Valid nodes form the base for both percentages; if none are valid, the float
            // divisions give NaN or Infinity rather than throwing.
            int totalNodesNotLocked = nodeManager.nodeData.valid.Count(ele => ele);
            var visitedKeys = allNodesVisited.Keys.ToList();
            percentNodesVisited = (float)visitedKeys.Count / (float)totalNodesNotLocked;

            nodesVisitedCount.Clear();
            foreach (KeyValuePair<int, int> nodeGroup in allNodesVisited.OrderByDescending((d) => d.Value).ToList())
            {
                nodesVisitedCount.Add($"{nodeGroup.Key} : {nodeGroup.Value}");
            }

            bearersMetCount.Clear();
            foreach (KeyValuePair<string, int> bearerGroup in unitsMetDict.OrderByDescending((d) => d.Value).ToList())
            {
                bearersMetCount.Add($"{bearerGroup.Key} : {bearerGroup.Value}");
            }
            // Bearers met are compared against the count of bearers carrying the DIURNAL trait.
            bearersSummary = $"{bearersMetCount.Count} / {gameModel.BearerData.GetBearersByTrait(TraitType.DIURNAL).Count()}";

            this.outcome = outcome;
            // poolIDNumbers and lockedNodes are appended to here without being cleared first.
            for (int nodeID = 0; nodeID < poolIDs.Length; nodeID++)
            {
                if (poolIDs[nodeID])
                    poolIDNumbers.Add(nodeID);
            }

            int[] locks = gameModel.CurrentGame.NodeLocks;
            for (int nodeID = 0; nodeID < locks.Length; nodeID++)
            {
                // Invalid nodes and nodes with a lock value of 0 are skipped, so only real locks
                // on valid nodes count.
                if (nodeManager.nodeData.valid[nodeID] == false || locks[nodeID] == 0) continue;
                lockedNodes.Add($"{nodeID} : {locks[nodeID]}");
            }
            percentNodesLocked = (float)lockedNodes.Count / (float)totalNodesNotLocked;

            // Only Node and Death steps are kept, in order, so counting can split node steps at
            // each death.
            List<DataStep> nodeSteps = stepData.Where((step) => step.TypeAsEnum switch
            {
                DataStep.Types.Death or DataStep.Types.Node => true,
                _ => false
            }).ToList();
            nodeStepsCompleted = nodeSteps.Count((step) => step.TypeAsEnum == DataStep.Types.Node);
            decisionsPerDeathList = new List<int>();
            int count = 0;
            // Node steps are counted between deaths: Node, Node, Death, Node, Death, Node gives
            // [2, 1]. The trailing node after the last death is not recorded, even though
            // nodeStepsCompleted counts all four.
            foreach (DataStep step in nodeSteps)
            {
                if (step.TypeAsEnum == DataStep.Types.Death)
                {
                    decisionsPerDeathList.Add(count);
                    count = 0;
                    continue;
                }
                count++;
            }
            deathCount = decisionsPerDeathList.Count;

            // Min, Max and Average throw on an empty list, so with no deaths these statistics keep
            // their previous values.
            if (deathCount > 0)
            {
                decisionPerDeathMin = decisionsPerDeathList.Min();
                decisionPerDeathMax = decisionsPerDeathList.Max();
                decisionPerDeathAvg = decisionsPerDeathList.Average();
                List<double> squaredDeviations = new List<double>();
                foreach (int decisions in decisionsPerDeathList)
                {
                    double deviation = (decisions - decisionPerDeathAvg);
                    squaredDeviations.Add(deviation * deviation);
                }
                // This is population variance (it divides by n): for [2, 1] the average is 1.5,
                // each squared deviation is 0.25, so the variance is 0.25 and the deviation is
                // 0.5.
                decisionPerDeathVariance = squaredDeviations.Average();
                // Mathf.Sqrt takes a float, so the double variance loses precision before being
                // widened back.
                decisionPerDeathStdDev = Mathf.Sqrt((float)decisionPerDeathVariance);
            }

            // Combat steps are counted over every recorded step, not just the filtered node and
            // death steps.
            combatCount = stepData.Count((step) => step.TypeAsEnum == DataStep.Types.Combat);
        }
    }
}
