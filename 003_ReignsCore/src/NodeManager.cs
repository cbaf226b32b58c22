/*
 * Picks the next node for play by filtering every node slot and then making a weighted random
 * draw. Select builds a per-node bearer/location filter and has ResolveAvailableNodes combine it
 * with link timers, locks, validity, loss and node conditions, retrying when nothing matches. It
 * then weights the surviving nodes by their tints and draws one through
 * GetRandomWeightedNodeIndex. The link timers in context.linkTicks are shared state: passes with
 * no due link count them down, and a due timer forces its target to be the only candidate before
 * conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scaffold;
using ReignsCore.DoD;

public class NodeManager : MonoBehaviour
{
    public NodeData nodeData;
    public LocationData locationData;
    public BearerData bearerData;

    /// <summary>
    /// Raised when five resolution passes in a row find no available node. Select then returns the
    /// result with selectedNode still -1.
    /// </summary>
    public Action<SelectionResult> OnNoNodes;

    //Selection test variables
    private SelectionResult selectionResults = new SelectionResult();
    public SelectionResult PreviousSelectionResults => previousSelectionResults;
    public SelectionResult SelectionResults => selectionResults;
    private SelectionResult previousSelectionResults = new SelectionResult();
    /// <summary>
    /// Per-node draw weights from the latest Select, reused between calls. A weight of zero means
    /// the node cannot be drawn.
    /// </summary>
    private int[] selectionWeightResults = new int[ReignsConstants.nodeCount];
    /// <summary>
    /// When false, the context's location never narrows the candidate nodes.
    /// </summary>
    public bool useBearerLocationFilter = true;

    private void Awake()
    {
        // Registers this instance with Services on Awake; OnDestroy removes it again.
        Services.Register<NodeManager>(this);
    }
    private void OnDestroy()
    {
        Services.Unregister<NodeManager>(this);
    }

    /// <summary>
    /// Returns the shared selectionResults object with selectedNode set to the drawn index, or -1
    /// when no node could be drawn. Nodes of currentBearer are left out of the first draw and only
    /// allowed back if that draw fails. Changes the context's tints and link timers.
    /// </summary>
    public SelectionResult Select(Context context, int[] nodeLocks, BearerType currentBearer = BearerType.none)
    {
        // Copies the last outcome aside before Reset clears the flags of the reused result object.
        previousSelectionResults.Override(selectionResults);

        int conditionalMatchAttempts = 0;

        selectionResults.Reset();

        while(true)
        {
            //resolve node links
            context.Cleanup();

            //check availability
            selectionResults.incrementTime = true;

            int currentLocationIndex = context.GetCustomVarValue(CustomType.location);
            bool[] bearerFilterArray = new bool[ReignsConstants.nodeCount];

            // With location index 0 or the filter turned off, every node passes. Index 1 also lets
            // every node through; only higher indices look at bearers.
            if (currentLocationIndex > 0 && useBearerLocationFilter)
            {
                for(int i = 0; i < ReignsConstants.nodeCount; i++)
                {
                    if(currentLocationIndex < 2 /*generic logic*/)
                    {
                        bearerFilterArray[i] = true;
                    }
                    else
                    {
                        // A node tied to a bearer type uses the location's allow table. A node
                        // with no bearer type passes when any bearer holding its trait has context
                        // value 1.
                        int bearerType = (int)nodeData.bearerType[i];
                        if (bearerType == (int)BearerType.none)
                        {
                            int bearerTrait = (int)nodeData.bearerTrait[i];
                            foreach (BearerType type in bearerData.GetBearersByTrait((TraitType)bearerTrait))
                            {
                                if (context.bearer[(int)type].value == 1)
                                {
                                    bearerFilterArray[i] = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bearerFilterArray[i] = locationData.bearerFilter[currentLocationIndex].bearers[bearerType];
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < ReignsConstants.nodeCount; i++)
                {
                    bearerFilterArray[i] = true;
                }
            }

            // ResolveAvailableNodes writes into the object it is given and returns it, so this
            // assignment keeps the same reference.
            selectionResults = ResolveAvailableNodes(context, selectionResults, nodeLocks, bearerFilterArray);

            //If weird no nodes error
            if (selectionResults.noConditionalMatches)
            {
                // The counter starts at zero and gives up only above 3, so the loop resolves five
                // times in all: failures one to four raise it to 4, and the fifth fires OnNoNodes.
                // Each retry runs Cleanup again and may advance the link timers again.
                if (conditionalMatchAttempts > 3)
                {
                    OnNoNodes?.Invoke(selectionResults);
                    return selectionResults;
                }
                else
                {
                    conditionalMatchAttempts++;
                    selectionResults.Reset();
                    continue;
                }
            }
            else
            {
                break;
            }

        }

        //Weighted random grab logic
        for (int i = 0; i < ReignsConstants.nodeCount; i++)
        {
            // Each tint the node lists doubles its weight once per level of that tint in the
            // context. For example, two listed tints at levels 1 and 2 give 2 × 4 = 8 times the
            // base weight.
            var tintMultiplier = 1;
            for (int j = 0; j < context.tints.Length; j++)
            {
                if (context.tints[j] > 0 && nodeData.tint[i] != null && nodeData.tint[i].values.Contains(j))
                {
                    for (int k = 0; k < context.tints[j]; k++)
                    {
                        tintMultiplier *= 2;
                    }
                }
            }

            // Unavailable nodes get weight 0, which the weighted draw skips.
            selectionWeightResults[i] = selectionResults.availableNodes[i] ? nodeData.weight[i] * tintMultiplier : 0;
        }

        // The first draw leaves out the current bearer's nodes. If it returns -1, the second draw
        // uses the untouched weights with no exclusion.
        int index = GetRandomWeightedNodeIndex((int[])selectionWeightResults.Clone(), nodeData.bearerType, currentBearer);
        if(index == -1)
        {
            index = GetRandomWeightedNodeIndex(selectionWeightResults, nodeData.bearerType, BearerType.none);
        }

        if (index == -1)
            Log.Warning("[PickNewNode] Returned node is blank!", this);

        selectionResults.selectedNode = index;

        //now we've selected a node,remove our tint types
        if(index >= 0 && nodeData.tint[index] != null)
        {
            // Drawing a tinted node uses up its tints. Each of its tint types that is active in
            // the context resets to 0, so the boost does not carry into the next Select.
            foreach (int tintIndex in nodeData.tint[index].values)
            {
                if(context.tints[tintIndex] > 0)
                    context.tints[tintIndex] = 0;
            }
        }

        return selectionResults;
    }

    /// <summary>
    /// Fills availableNodes for one pass and sets noConditionalMatches when the pass ends empty. A
    /// due link timer takes priority: it makes its target available, sets incrementTime to false,
    /// and skips both timer ticking and the basic checks, so only link targets go on to condition
    /// matching.
    /// </summary>
    SelectionResult ResolveAvailableNodes(Context context, SelectionResult selectionResult, int[] nodeLocks, bool[] availableByBearer)
    {
        //first update linkticks
        if (!CheckForLinkedNode(context.linkTicks, out int targetIndex))
        {
            //override the rest of the availability checks
            selectionResult.incrementTime = false;

            //now set the availability
            int targetNode = context.linkTarget[targetIndex];

            // A positive target is a single node, admitted only if it is unlocked. Zero or a
            // negative value names an alias group by its negation, e.g. -5 reads aliasValues[5],
            // and every node in that group is admitted without a lock check.
            if (targetNode > 0)
            {
                if (nodeLocks[targetNode] == 0)
                {
                    selectionResult.availableNodes[targetNode] = true;
                }
            }
            else
            {
                int targetAlias = targetNode * -1;
                DataGroup<int> aliasGroup = nodeData.aliasValues[targetAlias];

                for (int j = 0; j < aliasGroup.values.Length; j++)
                {
                    int value = aliasGroup.values[j];
                    selectionResult.availableNodes[value] = true;
                }
            }
        }

        // Runs only when no link fired: the other timers count down, then availability is
        // overwritten by the bearer filter, validity, hidden and lock checks.
        if (selectionResult.incrementTime)
        {
            TickLinkElements(context.linkTicks);
        }

        //do all the other checks as well!
        if (selectionResult.incrementTime)
        {
            for (int i = 0; i < selectionResult.availableNodes.Length; i++)
            {
                //basic checks
                selectionResult.availableNodes[i] = availableByBearer[i] && nodeData.valid[i] && !nodeData.hidden[i] && nodeLocks[i] == 0;
            }

            // Sets isDead when the loss check holds, but selection still carries on.
            if (context.CheckLossCondition())
            {
                selectionResult.isDead = true;
            }
        }

        // Node conditions run last on both the link path and the normal path, and can only remove
        // nodes.
        for (int i = 0; i < ReignsConstants.nodeCount; i++)
        {
            if (selectionResult.availableNodes[i])
            {
                (bool, string) matchResults = context.MatchContext(i, nodeData.conditions[i].values);
                selectionResult.availableNodes[i] &= matchResults.Item1;
            }
        }

        selectionResult.availableNodes[1] = false; //always false
        // Starts true and is cleared by the first available node found below.
        selectionResult.noConditionalMatches = true;

        for (int i = 0; i < ReignsConstants.nodeCount; i++)
        {
            if (selectionResult.availableNodes[i])
            {
                selectionResult.noConditionalMatches = false;
                break;
            }
        }

        return selectionResult;
    }


    /// <summary>
    /// Returns false, not true, when a timer is due. Scanning from the end, the last entry at zero
    /// or below is reported through linkIndex and set to -1. Returns true with linkIndex -1 when no
    /// timer is due.
    /// </summary>
    bool CheckForLinkedNode(List<int> linkTicks, out int linkIndex)
    {
        linkIndex = -1;

        for (int i = linkTicks.Count - 1; i >= 0; i--)
        {
            if (linkTicks[i] <= 0)
            {
                linkIndex = i;
                linkTicks[i] = -1;

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts each positive timer down by one and leaves entries at 0 or below alone. For example,
    /// [3, 1, -1] becomes [2, 0, -1], and the 0 fires on the next pass.
    /// </summary>
    void TickLinkElements(List<int> linkTicks)
    {
        //Increment link tick weight
        for (int i = 0; i < linkTicks.Count; i++)
        {
            if(linkTicks[i] > 0)
                linkTicks[i] -= 1;
        }
    }

    /// <summary>
    /// Returns the drawn index, or -1 when nothing can be drawn. A weight of -1 marks a special
    /// node that wins outright, with the first such index taking priority. Otherwise each positive
    /// weight wins with probability weight / total.
    /// </summary>
    int GetRandomWeightedNodeIndex(int[] nodeWeights, BearerType[] nodeBearers, BearerType bearerToRemove = BearerType.none)
    {
        // The in-place zeroing changes the caller's array, which is why Select passes a copy to
        // the first draw so the fallback draw can bring removed nodes back.
        if (bearerToRemove != BearerType.none)
        {
            // count tallies positive weights only for the warning text. dynCount counts every
            // entry whose bearer differs, whatever its weight, so this branch returns -1 only when
            // every entry carries bearerToRemove.
            int count = 0;
            int dynCount = 0;
            for (int i = 0; i < nodeWeights.Length; i++)
            {
                if (nodeWeights[i] > 0)
                {
                    count++;
                }

                if (nodeBearers[i] == bearerToRemove)
                {
                    nodeWeights[i] = 0;
                    continue;
                }

                dynCount++;
            }

            if(dynCount == 0)
            {
                Log.Warning($"[GetRandomWeightedNode] availableNodesCount == 0 after removing bearer: {bearerToRemove} (Count before: {count})", this);
                return -1;
            }
        }

        //special nodes
        for (int i = 0; i < nodeWeights.Length; i++)
        {
            if (nodeWeights[i] == -1)
            {
                return i;
            }
        }

        //regular nodes
        float totalWeight = 0;
        for (int i = 0; i < nodeWeights.Length; i++)
        {
            totalWeight += nodeWeights[i];
        }

        // Choose a random value between 0 and totalWeight

        float value = UnityEngine.Random.value * totalWeight;

        // Find the item that corresponds to the random value
        totalWeight = 0;
        // Walks the running sum. With weights [0, 3, 5] the total is 8; value 4.2 passes index 1
        // (sum 3) and lands on index 2 because 3 + 5 > 4.2. All-zero weights give a total of 0 and
        // fall through to -1.
        for (int i = 0; i < nodeWeights.Length; i++)
        {
            if (nodeWeights[i] != 0)
            {
                if (totalWeight + nodeWeights[i] > value)
                { 
                    return i;
                }
                totalWeight += nodeWeights[i];
            }
        }

        return -1;
    }

    /// <summary>
    /// Inspector context-menu check that draws 10051 times from weights 10000, 50 and 1. Passing
    /// null bearers works because the default bearerToRemove skips the only code that reads them.
    /// </summary>
    [ContextMenu("TestWeightRandom")]
    public void TestWeightRandom()
    {
        int[] testWeightArray = new int[3] { 10000, 50, 1 };
        int drawCount = 10000 + 50 + 1;
        int[] histogram = new int[drawCount];

        for (int i = 0; i < drawCount; i++)
        {
            histogram[i] = GetRandomWeightedNodeIndex(testWeightArray, null);
        }
    }
}

/// <summary>
/// Outcome of one Select call. NodeManager reuses a single instance, resetting or overwriting it
/// field by field rather than allocating a new one.
/// </summary>
public class SelectionResult
{
    /// <summary>
    /// False when a link timer decided the last pass; in that case the timers were not counted
    /// down.
    /// </summary>
    public bool incrementTime;
    public bool isDead;
    public bool isEnding;
    public bool noConditionalMatches;
    public bool unlockAndRedo;
    public bool[] availableNodes;
    /// <summary>
    /// -1 means no node was drawn.
    /// </summary>
    public int selectedNode;

    public SelectionResult()
    {
        incrementTime = true;
        isDead = false;
        isEnding = false;
        noConditionalMatches = false;
        unlockAndRedo = false;
        availableNodes = new bool[ReignsConstants.nodeCount];
        selectedNode = -1;
    }

    /// <summary>
    /// Copies every field from the given result. availableNodes takes the same array reference
    /// rather than a copy of its values.
    /// </summary>
    public void Override(SelectionResult selectionResult)
    {
        incrementTime = selectionResult.incrementTime;
        isDead = selectionResult.isDead;
        isEnding = selectionResult.isEnding;
        noConditionalMatches = selectionResult.noConditionalMatches;
        unlockAndRedo = selectionResult.unlockAndRedo;
        availableNodes = selectionResult.availableNodes;
        selectedNode = selectionResult.selectedNode;
    }

    /// <summary>
    /// Restores the constructor's defaults, clearing availability in place in the existing array.
    /// </summary>
    public void Reset()
    {
        incrementTime = true;
        isDead = false;
        isEnding = false;
        noConditionalMatches = false;
        unlockAndRedo = false;

        for (int i = 0; i < ReignsConstants.nodeCount; i++)
        {
            availableNodes[i] = false;
        }

        selectedNode = -1;
    }

    public string Print()
    {
        string log =  $"[SelectionResult] SelectedNode:{selectedNode} ({availableNodes.Length})  \n ";
        log += $"IncrementTime: {incrementTime} \n ";
        log += $"IsDead: {isDead} \n ";
        log += $"No Conditional Matches: {noConditionalMatches} \n ";
        log += $"Unlock And Redo:{unlockAndRedo}";

        return log;
    }

    /// <summary>
    /// Lists only the flags that are set, unlike Print, which lists every one.
    /// </summary>
    public string PrintIssue()
    {
        string log = "[SelectionResult] " +
            ((availableNodes == null || availableNodes.Length == 0) ? "No Available Nodes - " : "") + " " +
            (isDead ? $"IsDead: {isDead} \n" : "") + " " +
            (noConditionalMatches ? $"No Conditional Matches: {noConditionalMatches} \n" : "") + " " +
            (unlockAndRedo ? $"Unlock And Redo:{unlockAndRedo} \n" : "");

        return log;
    }
}
