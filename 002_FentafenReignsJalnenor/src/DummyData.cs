/*
 * Builds a list of placeholder Legacy records. Each one gets a random monster node, a random year,
 * a single random audience flag, an all-false feedback array sized to the node count and the
 * default death type.
 */
using System.Collections.Generic;
using Scaffold;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    public static class DummyData
    {
        public static List<Legacy> GenerateDummyLegacies(int count, int yearMin, int yearMax)
        {
            var nodeManager = Services.Get<NodeManager>();
            var nodes = new List<int>();
            // Only node indices whose bearer type is Monster are kept as candidates.
            for (int i = 0; i < nodeManager.nodeData.numNodes; i++)
            {
                if (nodeManager.nodeData.bearerType[i] == BearerType.Monster)//Monsters only
                {
                    nodes.Add(i);
                }
            }

            List<Legacy> dummyData = new();
            for (int loop = 0; loop < count; loop++)
            {
                var legacy = new Legacy();
                // Unity's int Random.Range excludes the maximum, so years fall from yearMin to
                // yearMax - 1.
                int year = Random.Range(yearMin, yearMax);
                var node = nodes[Random.Range(0, nodes.Count -1)];
                var audienceIndex = Random.Range(0, System.Enum.GetNames(typeof(AudienceType)).Length);
                var audience = new bool[System.Enum.GetNames(typeof(AudienceType)).Length];
                // Exactly one audience slot is set to true.
                audience[audienceIndex] = true;
                var feedback = new bool[nodeManager.nodeData.numNodes];

                // The warning is logged once for each record generated.
                Debug.LogWarning("DUMMY DATA INCOMPLETE - AUDIENCE DATA NOT IMPL PROPERLY");
                
                legacy.Populate(node, year, default(DeathType), audience, feedback);
                dummyData.Add(legacy);
            }

            return dummyData;
        }
    }
}
